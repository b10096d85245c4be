/*
 * Interactor contract for changing a password. It holds a presenter and a router, with validate
 * and reset-error pairs for the current, new and confirmation password fields, and an awaitable
 * Update.
 */
using Core.Authentication.Model;
using SharedCode.UI.Models;
using System.Threading.Tasks;

namespace SharedCode.UI.Scene.ChangePassword
{
    public interface ChangePasswordBusinessLogic:IDetailInteractor
    {
        ChangePasswordDisplayLogic Presenter { get; set; }

        ChangePasswordRoutingLogic Router { get; set; }

        void ValidatePassword();

        void ValidateConfirmPassword();

        void ResetPasswordError();

        void ResetConfirmPasswordError();

        Task Update();

        void ValidateCurrentPassword();

        void ResetCurrentPasswordError();
    }
}
