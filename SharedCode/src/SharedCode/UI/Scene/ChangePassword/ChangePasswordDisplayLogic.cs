/*
 * Presenter contract for the password change, adding its bound form fields.
 */
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.ChangePassword
{
    public interface ChangePasswordDisplayLogic : IPresenter
    {
        ChangePasswordFormFields FormFields { get; set; }

    }

}
