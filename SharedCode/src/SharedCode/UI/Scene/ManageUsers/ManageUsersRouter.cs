/*
 * Navigation for the user management scene. It holds the page it belongs to and either pops back
 * or pushes the edit-profile or invitation page, each wrapped in its own router holding the given
 * data store. ScenePage must be set before any route is called, and the pushes and pops are not
 * awaited.
 */
using SharedCode.UI.Scene.EditUsersProfile;
using SharedCode.UI.Scene.InviteUser;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ManageUsers
{
    /// <summary>
    /// Routing logic of user management; it also carries the interactor to the presenter.
    /// </summary>
    public class ManageUsersRouter : ManageUsersRoutingLogic, ManageUsersDataPassing
    {
        public ManageUsersRouter()
        {
        }

        public ManageUsersDataStore DataStore { get; set; }
        public Page ScenePage { get; set; }

        public void RouteBack()
        {
            ScenePage.Navigation.PopAsync();
        }

        public void RouteToEditUsersProfile(EditUsersProfileDataStore nextDataStore)
        {
            var page = new EditUsersProfilePage(new EditUsersProfileRouter
            {
                DataStore = nextDataStore
            });
            ScenePage.Navigation.PushAsync(page, true);
        }

        public void RouteToUserInvitationPage(InviteUserDataStore nextDataStore)
        {
            var page = new InviteUserPage(new InviteUserRouter
            {
                DataStore = nextDataStore
            });
            ScenePage.Navigation.PushAsync(page, true);
        }
    }
}
