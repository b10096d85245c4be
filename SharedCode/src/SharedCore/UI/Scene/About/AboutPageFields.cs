/*
 * Holds the About screen's logo and four texts as bindable properties with no logic of their own.
 * Each setter goes through SetProperty, so a bound view updates whenever whoever builds the screen
 * replaces a value, and fields never set stay null.
 */
using Core.Utility.Custom;
using Xamarin.Forms;

namespace SharedCore.UI.Scene.About
{
    /// <summary>
    /// Texts and logo of the About screen.
    /// </summary>
    public class AboutPageFields : ObservableObject
    {
        private ImageSource _logoImageSource;
        private string _descriptionText;
        private string _appVersionTitle;
        private string _appVersionDescription;
        private string _copyRightText;

        public ImageSource LogoImageSource
        {
            get { return _logoImageSource; }
            set { SetProperty(ref _logoImageSource, value); }
        }

        public string DescriptionText
        {
            get { return _descriptionText; }
            set { SetProperty(ref _descriptionText, value); }
        }

        public string AppVersionTitle
        {
            get { return _appVersionTitle; }
            set { SetProperty(ref _appVersionTitle, value); }
        }

        public string AppVersionDescription
        {
            get { return _appVersionDescription; }
            set { SetProperty(ref _appVersionDescription, value); }
        }

        public string CopyRightText
        {
            get { return _copyRightText; }
            set { SetProperty(ref _copyRightText, value); }
        }
    }
}
