/*
 * Builds the display values for one parameter threshold in a picker: its name, a colored
 * temperature range and a strength limit, each followed by the unit label chosen from the app's
 * unit setting. The constructor first resolves the unit labels through SetUnit and then composes
 * the texts from the threshold's local limit strings, so those two steps must stay in that order.
 * Every property raises a change notification when set, so bound views refresh.
 */
using System;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    public class ThresholdPickerViewModel : ObservableObject
    {
        private string _thresholdName;
        private FormattedString _thresholdTemperatureLimits;
        private string _thresholdStrengthLimit;

        
        private string _temperatureUnit;
        private string _strengthUnit;

        public ThresholdPickerViewModel(ParameterThreshold threshold)
        {
            // With a null threshold the constructor returns before anything is set, so all five
            // properties keep their null defaults.
            if (threshold == null)
                return;
            
            SetUnit();
            ThresholdName = threshold.Name;
            // The range is four spans: the lower limit in blue, " - ", the upper limit in red,
            // then the unit label with no space before it. A lower string of 5 and an upper string
            // of 30 therefore render as 5 - 30 followed directly by the unit text.
            var thresholdTemperatureLimits = new FormattedString();
            thresholdTemperatureLimits.Spans.Add(new Span
            {
                Text = threshold.LocalTempLimitLowerString,
                ForegroundColor = Color.Blue
            });
            thresholdTemperatureLimits.Spans.Add( new Span
            {
                Text = " - "
            });
            thresholdTemperatureLimits.Spans.Add(new Span
            {
                Text = threshold.LocalTempLimitUpperString,
                ForegroundColor = Color.Red
            });
            thresholdTemperatureLimits.Spans.Add(new Span
            {
                Text = TemperatureUnit
            });            
            ThresholdTemperatureLimits = thresholdTemperatureLimits;
            ThresholdStrengthLimit = threshold.LocalStrengthLimitString + StrengthUnit;
        }
        
        void SetUnit()
        {
            
            // Any value other than UnitType.Metric falls to the else branch and gets the
            // non-metric labels. The labels are looked up by key each time a view model is built.
            var calculationUnitType = AppSettingValues.GetUnit();
            if (calculationUnitType == UnitType.Metric)
            {
                TemperatureUnit = StringService.GetLocalizedString("all_c_uppercase");
                StrengthUnit = StringService.GetLocalizedString("all_mpa_uppercase");
            }
            else
            {
                TemperatureUnit = StringService.GetLocalizedString("all_f_uppercase");
                StrengthUnit = StringService.GetLocalizedString("all_psi_uppercase");
            }
        }
        
        public string ThresholdName
        {
            get => _thresholdName;
            set
            {
                _thresholdName = value;
                OnPropertyChanged(nameof(ThresholdName));
            }
        }
        public FormattedString ThresholdTemperatureLimits
        {
            get => _thresholdTemperatureLimits;
            set
            {
                _thresholdTemperatureLimits = value;
                OnPropertyChanged(nameof(ThresholdTemperatureLimits));
            }
        }
        public string ThresholdStrengthLimit
        {
            get => _thresholdStrengthLimit;
            set
            {
                _thresholdStrengthLimit = value;
                OnPropertyChanged(nameof(ThresholdStrengthLimit));
            }
        }
        
        public string TemperatureUnit
        {
            get => _temperatureUnit;
            set
            {
                _temperatureUnit = value;
                OnPropertyChanged(nameof(TemperatureUnit));
            }
        }
        
        public string StrengthUnit
        {
            get => _strengthUnit;
            set
            {
                _strengthUnit = value;
                OnPropertyChanged(nameof(StrengthUnit));
            }
        }
    }
}
