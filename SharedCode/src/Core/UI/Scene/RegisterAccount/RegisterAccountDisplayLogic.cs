/*
 * Presenter contract for registration, holding two bound models: the field set and the account
 * form.
 */
using SharedCode.UI.Models;

namespace Core.UI.Scene.RegisterAccount
{
    public interface RegisterAccountDisplayLogic : IPresenter
    {
        RegisterAccountFields Fields { get; set; }
        RegisterAccountForm AccountForm { get; set; }
    }
}
