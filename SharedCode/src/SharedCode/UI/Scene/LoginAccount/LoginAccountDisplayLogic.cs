/*
 * Declares the login presenter's login form, recovery form and account field.
 */
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.LoginAccount
{
    public interface LoginAccountDisplayLogic : IPresenter
    {
        LoginAccountForm AccountForm { get; set; }
        RecoverAccountPasswordForm RecoverAccountForm { get; set; }
        LoginAccountField AccountField { get; set; }
    }
}
