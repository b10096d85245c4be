using System.Collections.Generic;
using System.ComponentModel;
using Core.Authentication.Model;
using Core.Utility;
using Core.Utility.Properties;
using Core.Utility.Services;

namespace SharedCode.UI.Scene.Settings
{
    /// <summary>
    /// Business logic and data store of the settings page. A change in the form is stored at once;
    /// there is no save button.
    /// </summary>
    public class SettingsPageInteractor : SettingsPageBusinessLogic, SettingsPageDataStore
    {
        public SettingsPageDisplayLogic Presenter { get; set; }
        public SettingsPageRoutingLogic Router { get; set; }
        public string NavigatedFrom { get; set; }

        /// <summary>
        /// Fills the form from the account and the stored settings, then starts watching it.
        /// </summary>
        public void Setup()
        {
            var fields = Presenter?.Fields;
            if (fields == null)
            {
                return;
            }

            fields.PropertyChanged -= Fields_PropertyChanged;

            var account = Account.Current;
            fields.IsUserSettingsVisible = !AppProperties.Instance().IsLoggedOut && !account.IsAnonymous;
            fields.UserName = string.Join(" ", new[] { account.FirstName, account.LastName }).Trim();
            if (string.IsNullOrEmpty(fields.UserName))
            {
                fields.UserName = account.UserName;
            }
            fields.CompanyName = account.CompanyName;

            fields.UnitOptions = new List<string>
            {
                StringService.GetLocalizedString("settings_unit_metric"),
                StringService.GetLocalizedString("settings_unit_imperial")
            };
            fields.SelectedUnitIndex = AppSettingValues.GetUnit() == UnitType.Imperial ? 1 : 0;
            fields.IsGradientEnabled = AppProperties.Instance().IsGradientEnabled;

            fields.PropertyChanged += Fields_PropertyChanged;

            Presenter.DisplayTitle(StringService.GetLocalizedString("all_settings"), false);
        }

        public void OnTappedUserSettings()
        {
            // The profile belongs to a signed-in user; a guest has none to open.
            if (AppProperties.Instance().IsLoggedOut || Account.Current.IsAnonymous)
            {
                return;
            }

            Router?.RouteToMyProfilePage();
        }

        private void Fields_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var fields = Presenter?.Fields;
            if (fields == null)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case nameof(SettingsPageFields.SelectedUnitIndex):
                    // An index outside the list (the picker clears to -1) keeps the stored unit.
                    if (fields.SelectedUnitIndex == 0)
                    {
                        AppSettingValues.SetUnit(UnitType.Metric);
                    }
                    else if (fields.SelectedUnitIndex == 1)
                    {
                        AppSettingValues.SetUnit(UnitType.Imperial);
                    }
                    break;
                case nameof(SettingsPageFields.IsGradientEnabled):
                    AppProperties.Instance().IsGradientEnabled = fields.IsGradientEnabled;
                    // The side menu lists Gradient analysis by this flag.
                    Core.UI.Views.MainPage.mainPage?.masterPage?.vm?.LoadSideMenuItems();
                    break;
            }
        }
    }
}
