using SharedCode.UI.Scene.MyProfile;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.Settings
{
    /// <summary>
    /// Routing logic of the settings page; it also carries the interactor to the presenter.
    /// </summary>
    public class SettingsPageRouter : SettingsPageRoutingLogic, SettingsPageDataPassing
    {
        public SettingsPageDataStore DataStore { get; set; }
        public Page ScenePage { get; set; }

        public void RouteBack()
        {
            ScenePage.Navigation.PopAsync();
        }

        public void RouteToMyProfilePage()
        {
            MyProfileDataPassing router = new MyProfileRouter
            {
                DataStore = new MyProfileInteractor()
            };
            ScenePage.Navigation.PushAsync(new MyProfile.MyProfile(router));
        }
    }
}
