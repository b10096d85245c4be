/*
 * Declares routes from my profile to the edit profile and change password scenes, each given its
 * store.
 */
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ChangePassword;
using SharedCode.UI.Scene.EditProfile;

namespace SharedCode.UI.Scene.MyProfile
{
    public interface MyProfileRoutingLogic : IRouter
    {
        void RouteToEditProfile(EditProfileDataStore nextDataStore);
        void RouteToChangePassword(ChangePasswordDataStore nextDataStore);
    }
}
