/*
 * Checks the change-password form and sends the change to the server. It writes error flags and
 * texts back into the presenter's FormFields. The form is reached through Presenter on every
 * access, so Presenter must be set before any Validate, Reset or Update call. Those methods
 * dereference the form without a null check. WatchFormUpdate ties form edits to CheckAbleToSave,
 * which enables the save button once all three fields hold text. Update re-runs the full rules and
 * maps the server's reply to closing the screen, marking a field, or showing a failure.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Exceptions;
using Core.Utility.Services;
using SharedCode.UI.SyncTasks;

namespace SharedCode.UI.Scene.ChangePassword
{
    /// <summary>
    /// Interactor for changing the signed-in user's password; it is also the scene's data store.
    /// </summary>
    public class ChangePasswordInteractor : ObservableObject, ChangePasswordBusinessLogic, ChangePasswordDataStore
    {
        /// <summary>
        /// Shortest new password accepted before it is sent to the server.
        /// </summary>
        public const int MinimumPasswordLength = 8;

        public ChangePasswordDisplayLogic Presenter { get; set; }

        public ChangePasswordRoutingLogic Router { get; set; }

        public Account account { get; set; }

        /// <summary>
        /// This is evaluated on each use, so it always reflects the presenter's current FormFields.
        /// It is null while Presenter is null.
        /// </summary>
        private ChangePasswordFormFields form => Presenter?.FormFields;

        #region Validation

        /// <summary>
        /// This only raises the error and never clears it. An earlier error stays until
        /// ResetCurrentPasswordError runs.
        /// </summary>
        public void ValidateCurrentPassword()
        {
            if (string.IsNullOrEmpty(form.CurrentPassword))
            {
                form.CurrentPasswordErrorText = StringService.GetLocalizedString("error_fields_cannot_be_empty");
                form.IsCurrentPasswordError = true;
            }
        }

        public void ResetCurrentPasswordError()
        {
            form.CurrentPasswordErrorText = string.Empty;
            form.IsCurrentPasswordError = false;
        }

        public void ValidatePassword()
        {
            // Null counts as empty. For example, 7 characters sets the error and 8 clears it.
            form.IsPasswordLengthError = (form.Password ?? string.Empty).Length < MinimumPasswordLength;
        }

        public void ResetPasswordError()
        {
            form.IsPasswordLengthError = false;
        }

        public void ValidateConfirmPassword()
        {
            // string.Equals here is an ordinal, case-sensitive comparison. A null and an empty
            // field count as matching.
            form.IsPasswordMatchError = !string.Equals(form.Password ?? string.Empty, form.ConfirmedPassword ?? string.Empty);
        }

        public void ResetConfirmPasswordError()
        {
            form.IsPasswordMatchError = false;
        }

        /// <summary>
        /// The button is enabled once all three entries hold text; the length and match rules are
        /// checked again on save.
        /// </summary>
        private bool ValidateFields()
        {
            return !string.IsNullOrEmpty(form?.CurrentPassword)
                && !string.IsNullOrEmpty(form?.Password)
                && !string.IsNullOrEmpty(form?.ConfirmedPassword);
        }

        #endregion

        /// <summary>
        /// Sends the change when every rule holds. The server answers with one of
        /// GTConstant.ChangePasswordResponse; only "updated" closes the screen.
        /// </summary>
        public async Task Update()
        {
            // All three checks run before the flags are tested, so every faulty field shows its
            // error at the same time.
            ValidateCurrentPassword();
            ValidatePassword();
            ValidateConfirmPassword();
            if (form.IsCurrentPasswordError || form.IsPasswordLengthError || form.IsPasswordMatchError)
            {
                return;
            }

            var request = new ChangePasswordRequest
            {
                CurrentPassword = form.CurrentPassword,
                Password = form.Password,
                ConfirmedPassword = form.ConfirmedPassword
            };

            string response;
            try
            {
                // Any exception from the request is logged and shown as the generic error. The
                // form and the stored account are left untouched.
                response = await UpdateUserProfileTaskManager.UpdatePassword(request);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                Presenter?.DisplayFailure(StringService.GetLocalizedString("all_generic_errormsg"));
                return;
            }

            // Double quotes are stripped so a JSON-quoted string reply compares equal to the
            // constants. A null reply becomes empty and falls to the default branch.
            switch ((response ?? string.Empty).Replace("\"", string.Empty))
            {
                case GTConstant.ChangePasswordResponse.PasswordUpdateSuccessful:
                    // The stored password follows the server, so a later silent sign-in uses the
                    // new one.
                    if (account != null)
                    {
                        account.Password = form.Password;
                        account.Save();
                    }
                    Presenter?.DisplaySuccess(StringService.GetLocalizedString("change_password_success"));
                    Router?.RouteBack();
                    break;
                case GTConstant.ChangePasswordResponse.IncorrectCurrentPassword:
                    // A wrong current password is reported on that field itself rather than in a
                    // failure message.
                    form.CurrentPasswordErrorText = StringService.GetLocalizedString("change_password_current_incorrect");
                    form.IsCurrentPasswordError = true;
                    break;
                case GTConstant.ChangePasswordResponse.CurrentNewPasswordError:
                    Presenter?.DisplayFailure(StringService.GetLocalizedString("change_password_same_as_current"));
                    break;
                default:
                    Presenter?.DisplayFailure(StringService.GetLocalizedString("all_generic_errormsg"));
                    break;
            }
        }

        #region IDetailInteractor

        public void WatchFormUpdate()
        {
            Presenter.FormFields.PropertyChanged += CheckAbleToSave;
        }

        public void UnWatchFormUpdate()
        {
            Presenter.FormFields.PropertyChanged -= CheckAbleToSave;
        }

        /// <summary>
        /// Any property change on the form recomputes the button state. This includes changes to
        /// the error flags as well as the entries.
        /// </summary>
        public void CheckAbleToSave(object sender, PropertyChangedEventArgs e)
        {
            Presenter?.SetButtomButtonEnable(ValidateFields());
        }

        public void ChangeOptionalSettingsVisible()
        {
        }

        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(StringService.GetLocalizedString("change_password_title"), false);
        }

        public void UpdateSubtitle()
        {
        }

        public void UpdateBottomButton()
        {
            Presenter?.DisplayButtonText(StringService.GetLocalizedString("save_text"));
            // The button starts disabled. Only CheckAbleToSave, driven by form edits, enables it.
            Presenter?.SetButtomButtonEnable(false);
        }

        #endregion
    }
}
