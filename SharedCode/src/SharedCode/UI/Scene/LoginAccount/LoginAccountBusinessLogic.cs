/*
 * Declares the login scene's logic, which extends no base interface: setup, asynchronous login, a
 * password reset returning Task<bool>, company creation and guest access, with its presenter and
 * router.
 */
using Xamarin.Forms;
using System.Threading.Tasks;

namespace SharedCode.UI.Scene.LoginAccount
{
    public interface LoginAccountBusinessLogic
    {
        LoginAccountDisplayLogic Presenter { get; set; }
        LoginAccountRoutingLogic Router { get; set; }
        void Setup();
        Task LoginAccount(LoginAccountForm form);
        Task<bool> ResetPassword(RecoverAccountPasswordForm form);
        void CreateNewCompany();
        void ContinueAsGuest();
    }
}
