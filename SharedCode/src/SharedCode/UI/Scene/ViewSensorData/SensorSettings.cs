/*
 * Bindable display settings for one sensor entry: each property setter stores its value, then
 * raises a change notification named after that property so bound views refresh.
 */
using System;
using Core.Utility.Custom;

namespace SharedCode.UI.Scene.ViewSensorData
{
    public class SensorSettings : ObservableObject
    {
        /// <summary>
        /// A title spans one row by default; the other fields start at null or zero.
        /// </summary>
        private int _titleRowSpan = 1;
        private string _titleText;
        private string _valueText;
        private int _index;

        public string TitleText
        {
            get => _titleText;
            // The notification fires on every assignment, even when the value has not changed.
            set
            {
                _titleText = value;
                OnPropertyChanged(nameof(TitleText));
            }
        }

        public string ValueText
        {
            get => _valueText;
            set
            {
                _valueText = value;
                OnPropertyChanged(nameof(ValueText));
            }
        }
        public int Index
        {
            get => _index;
            set
            {
                _index = value;
                OnPropertyChanged(nameof(Index));
            }
        }
        public int TitleRowSpan
        {
            get => _titleRowSpan;
            set
            {
                _titleRowSpan = value;
                OnPropertyChanged(nameof(TitleRowSpan));
            }
        }
    }



}
