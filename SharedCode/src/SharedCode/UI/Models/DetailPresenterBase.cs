/*
 * Adds two bindable values to the shared presenter state for the optional settings control in the
 * navigation bar: whether it is shown, and which image it uses. Both setters store their values
 * through the inherited SetProperty helper.
 */
using Xamarin.Forms;

namespace SharedCode.UI.Models
{
    public abstract class DetailPresenterBase : PresenterBase
    {
        #region Variable Initilization
        private bool _isOptionalSettingsVisible;
        private ImageSource _optionalSettingsIcon;
        #endregion

        #region handling the optional settings (Edit, delete) button place code in the ekt when (delete) is improved
        public bool IsOptionalSettingsVisible
        {
            get
            {
                // Optional settings dot icon in the nav Bar (5500.0009)
                return _isOptionalSettingsVisible;
            }
            set
            {
                this.SetProperty(ref _isOptionalSettingsVisible, value);
            }
        }

        public ImageSource OptionalSettingsIcon
        {
            get
            {
                return _optionalSettingsIcon;
            }
            set
            {
                this.SetProperty(ref _optionalSettingsIcon, value);
            }
        }
        /// <summary>
        /// Sets only the image. Visibility stays as it was and is controlled separately through
        /// IsOptionalSettingsVisible.
        /// </summary>
        public void DisplayOptionalSettingsIcon(ImageSource settingsVisibleIcon)
        {
            OptionalSettingsIcon = settingsVisibleIcon;
        }
        #endregion
        
    }
}
