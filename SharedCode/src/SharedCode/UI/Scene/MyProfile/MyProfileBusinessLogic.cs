/*
 * Declares the my profile logic: loading, photo setting, cancel and user deletion, with its
 * presenter and router.
 */
using Core.Authentication.Model;
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.MyProfile
{
    public interface MyProfileBusinessLogic : IDetailInteractor
    {
        MyProfileDisplayLogic Presenter { get; set; }
        MyProfileRoutingLogic Router { get; set; }
        void LoadProfile();
        void SetPhoto();
        void Cancel();
        void DeleteUser();
    }
}
