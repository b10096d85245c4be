/*
 * Holds the bindable state of one tutorial item: a button command, a visibility flag, description
 * text and a background image, each stored through SetProperty. It also exposes three colors taken
 * from GTColor.
 */
using Core.Utility;
using Core.Utility.Custom;
using Xamarin.Forms;

namespace SharedCode.UI.ViewModels.Tutorials
{
    public class TutorialItemViewModel : ObservableObject
    {
        /// <summary>
        /// The three colors have no backing field and raise no notification. They return whatever
        /// GTColor gives at the moment a view reads them.
        /// </summary>
        public Color BtnTextColor
        {
            get
            {
                return GTColor.getButtonTextColor();
            }
        }
        public Color BackgroundColor
        {
            get
            {
                return GTColor.getTutorialBackgroundColor();
            }
        }
        public Color BtnBackgroundColor
        {
            get
            {
                return GTColor.getLannelorBaseColor();
            }
        }

        Command _bottomButtonCommand;
        /// <summary>
        /// Supplied by whoever builds the item, and null until it is set.
        /// </summary>
        public Command BottomButtonCommand
        {
            get { return _bottomButtonCommand; }
            set
            {
                this.SetProperty(ref _bottomButtonCommand, value);
            }
        }

        bool _isVisible;
        public bool isVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                this.SetProperty(ref _isVisible, value);
            }
        }


        string _description;
        public string description
        {
            get
            {
                return _description;
            }
            set
            {
                this.SetProperty(ref _description, value);
            }
        }

        ImageSource _backgroundImage;
        public ImageSource backgroundImage
        {
            get
            {
                return _backgroundImage;
            }
            set
            {
                this.SetProperty(ref _backgroundImage, value);
            }
        }
    }
}
