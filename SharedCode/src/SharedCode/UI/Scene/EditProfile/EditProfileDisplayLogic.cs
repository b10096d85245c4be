/*
 * Declares the edit profile presenter's form fields, its request-access flag and its own email
 * check, which returns nothing.
 */
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.EditProfile
{
    public interface EditProfileDisplayLogic : IPresenter
    {
        EditProfileFormFields FormFields { get; set; }
        void CheckEmailValidity();
        bool IsRequestProjectAccess { get; set; }
    }
}
