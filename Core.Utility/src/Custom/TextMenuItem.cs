/*
 * A bindable menu entry whose setters all go through SetProperty, so PropertyChanged fires only
 * when a value actually changes and TextMenuCell's bindings refresh just then.
 */
using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// One text entry of a side or list menu, with an optional value shown beside the title and an
    /// optional image.
    /// </summary>
    public class TextMenuItem : ObservableObject
    {
        string _title;
        string _value;
        Command _command;
        bool _isBorderVisible;
        bool _isImageVisible;
        string _menuImageSource;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public Command Command
        {
            get => _command;
            set => SetProperty(ref _command, value);
        }

        /// <summary>
        /// Drives the 1-unit line TextMenuCell draws under the row.
        /// </summary>
        public bool IsBorderVisible
        {
            get => _isBorderVisible;
            set => SetProperty(ref _isBorderVisible, value);
        }

        /// <summary>
        /// Shows or hides the image in TextMenuCell independently of MenuImageSource, so setting a
        /// source alone does not make the image visible.
        /// </summary>
        public bool IsImageVisible
        {
            get => _isImageVisible;
            set => SetProperty(ref _isImageVisible, value);
        }

        public string MenuImageSource
        {
            get => _menuImageSource;
            set => SetProperty(ref _menuImageSource, value);
        }
    }
}
