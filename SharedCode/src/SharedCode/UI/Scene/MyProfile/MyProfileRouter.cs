/*
 * Navigation for the profile scene. It keeps the page it serves and either pops back or pushes the
 * edit profile or change password page, each built with a new router that holds the next data
 * store. ScenePage must be set before routing, and the navigation tasks are not awaited.
 */
using SharedCode.UI.Scene.ChangePassword;
using SharedCode.UI.Scene.EditProfile;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.MyProfile
{
    /// <summary>
    /// Routing logic of the profile scene; it also carries the interactor to the presenter.
    /// </summary>
    public class MyProfileRouter : MyProfileRoutingLogic, MyProfileDataPassing
    {
        public MyProfileRouter()
        {
        }

        public MyProfileDataStore DataStore { get; set; }
        public Page ScenePage { get; set; }

        public void RouteBack()
        {
            ScenePage.Navigation.PopAsync();
        }

        public void RouteToEditProfile(EditProfileDataStore nextDataStore)
        {
            var page = new EditProfilePage(new EditProfileRouter
            {
                DataStore = nextDataStore
            });
            ScenePage.Navigation.PushAsync(page, true);
        }

        public void RouteToChangePassword(ChangePasswordDataStore nextDataStore)
        {
            var page = new ChangePasswordPage(new ChangePasswordRouter
            {
                DataStore = nextDataStore
            });
            ScenePage.Navigation.PushAsync(page, true);
        }
    }
}
