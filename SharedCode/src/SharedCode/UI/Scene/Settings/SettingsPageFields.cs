using System.Collections.Generic;
using Core.Utility.Custom;

namespace SharedCode.UI.Scene.Settings
{
    /// <summary>
    /// Everything the settings page shows: the signed-in user row and the app settings. Each
    /// setter raises a change only when the value differs.
    /// </summary>
    public class SettingsPageFields : ObservableObject
    {
        private string _userName;
        private string _companyName;
        private bool _isUserSettingsVisible;
        private List<string> _unitOptions = new List<string>();
        private int _selectedUnitIndex;
        private bool _isGradientEnabled;

        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public string CompanyName
        {
            get => _companyName;
            set => SetProperty(ref _companyName, value);
        }

        /// <summary>
        /// The user row is shown only for a signed-in user.
        /// </summary>
        public bool IsUserSettingsVisible
        {
            get => _isUserSettingsVisible;
            set => SetProperty(ref _isUserSettingsVisible, value);
        }

        /// <summary>
        /// Unit names in UnitType order: metric first, then imperial.
        /// </summary>
        public List<string> UnitOptions
        {
            get => _unitOptions;
            set => SetProperty(ref _unitOptions, value);
        }

        public int SelectedUnitIndex
        {
            get => _selectedUnitIndex;
            set => SetProperty(ref _selectedUnitIndex, value);
        }

        public bool IsGradientEnabled
        {
            get => _isGradientEnabled;
            set => SetProperty(ref _isGradientEnabled, value);
        }
    }
}
