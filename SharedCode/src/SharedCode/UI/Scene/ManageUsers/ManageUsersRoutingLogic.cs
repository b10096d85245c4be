/*
 * Declares routes from manage users to editing a user's profile and to the invitation page, each
 * given its store.
 */
using SharedCode.UI.Models;
using SharedCode.UI.Scene.EditUsersProfile;
using SharedCode.UI.Scene.InviteUser;

namespace SharedCode.UI.Scene.ManageUsers
{
    public interface ManageUsersRoutingLogic : IRouter
    {
        void RouteToEditUsersProfile(EditUsersProfileDataStore nextDataStore);
        void RouteToUserInvitationPage(InviteUserDataStore nextDataStore);
    }
}
