using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// One entry of an action menu: an icon, a title and the command run when it is picked.
    /// Code identifies the entry so a menu can be searched for it.
    /// </summary>
    public class ImageMenuItem : ObservableObject
    {
        int _code;
        string _image;
        string _title;
        Command _command;
        bool _isBorderVisible;

        public int Code
        {
            get => _code;
            set => SetProperty(ref _code, value);
        }

        public string Image
        {
            get => _image;
            set => SetProperty(ref _image, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public Command Command
        {
            get => _command;
            set => SetProperty(ref _command, value);
        }

        public bool IsBorderVisible
        {
            get => _isBorderVisible;
            set => SetProperty(ref _isBorderVisible, value);
        }
    }
}
