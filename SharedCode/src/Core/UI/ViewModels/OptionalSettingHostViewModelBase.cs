/*
 * Base view model for pages with a collapsible optional-settings area. The OpenOptionalSettings
 * command flips IsOptionalSettingsVisible, and that setter swaps the arrow icon to match. The
 * constructor sets visibility to false, so the panel starts collapsed and the down-arrow icon is
 * set before the page binds.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    public class OptionalSettingHostViewModelBase : AuthorizedViewModelBase
    {
        private ImageSource _optionalSettingsIcon;
        private ICommand _openOptionalSettings;
        private bool _isOptionalSettingsVisible;

        public OptionalSettingHostViewModelBase(Page page) : base(page)
        {
            IsOptionalSettingsVisible = false;
            
            // Bound by the page to the expand/collapse control; it has no can-execute test, so it
            // is always enabled.
            OpenOptionalSettings = new Command(() =>
            {
                ToggleOptionalSettings();
            });
        }

        private void ToggleOptionalSettings()
        {
            IsOptionalSettingsVisible = !IsOptionalSettingsVisible;
        }

        public ImageSource OptionalSettingsIcon
        {
            get => _optionalSettingsIcon;
            set
            {
                _optionalSettingsIcon = value;
                OnPropertyChanged(nameof(OptionalSettingsIcon));
            }
        }
        private void OpenCloseOptionSetting(object obj)
        {
            IsOptionalSettingsVisible = !IsOptionalSettingsVisible;
        }
        public ICommand OpenOptionalSettings
        {
            get => _openOptionalSettings;
            set
            {
                _openOptionalSettings = value;
                OnPropertyChanged(nameof(OpenOptionalSettings));
            }
        }

        /// <summary>
        /// The icon is updated before the visibility change is announced, so bindings see a
        /// matching icon: an up arrow while open, a down arrow while closed.
        /// </summary>
        public bool IsOptionalSettingsVisible
        {
            get => _isOptionalSettingsVisible;
            set
            {
                _isOptionalSettingsVisible = value;

                if (value)
                    OptionalSettingsIcon = ImageSource.FromFile("all_arrowdropupgreenicon");
                else
                    OptionalSettingsIcon = ImageSource.FromFile("all_arrowdropdowngreenicon");

                OnPropertyChanged(nameof(IsOptionalSettingsVisible));
            }
        }
    }
}
