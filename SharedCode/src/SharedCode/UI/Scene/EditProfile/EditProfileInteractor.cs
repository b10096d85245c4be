/*
 * Drives an edit-profile screen in one of two modes, chosen by IsRequestProjectAccess. In one mode
 * it saves the account's first and last name locally and then syncs them to the server. In the
 * other it sends an anonymous access request for Project. It reads the presenter's FormFields, so
 * Presenter must be set before LoadProfile, Update or validation run. WatchFormUpdate hooks form
 * changes to CheckAbleToSave so the bottom button follows field validity, and UnWatchFormUpdate
 * removes that hook.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.DAL.SmartRock;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Services;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.EditProfile;
using SharedCode.UI.SyncTasks;
using SmartRock.SyncTasks;
using SmartRock.Utility;

namespace SharedCode.UI.Scene.EditProfile
{
    public class EditProfileInteractor : ObservableObject, EditProfileBusinessLogic, EditProfileDataStore
    {
        public EditProfileInteractor()
        {
        }

        public EditProfileDisplayLogic Presenter { get; set; }

        public EditProfileRoutingLogic Router { get; set; }

        public Account account { get; set; }

        public bool IsRequestProjectAccess { get; set; }

        public Core.DAL.DBModel.Project Project { get; set; }

        private EditProfileFormFields form { get; set; }

        public void ChangeOptionalSettingsVisible()
        {
        }

        public void UnWatchFormUpdate()
        {
            // Must pair with WatchFormUpdate on the same FormFields instance; if the presenter
            // replaced FormFields in between, the handler stays attached to the old object.
            Presenter.FormFields.PropertyChanged -= CheckAbleToSave;
        }


        /// <summary>
        /// Declared async void, so the caller cannot await it and carries on at once; the presenter
        /// routes back right after calling it.
        /// </summary>
        public async void Update()
        {
            // Re-reads the form so the values current on screen are the ones sent or saved.
            form = Presenter?.FormFields;

            if (IsRequestProjectAccess)
            {
                if (await SendRequest())
                {
                    // In access-request mode the names are never written to the account; success
                    // is shown after a 1.5 second pause, and nothing is shown on failure.
                    await Task.Delay(1500);
                    Presenter?.DisplaySuccess(StringService.GetLocalizedString("send_request_successful"));
                }

                return;
            }

            account.LastName = form.LastName;
            account.FirstName = form.FirstName;

            // Saved locally before the server sync, so the new names persist even when
            // SyncProfileInfo returns false.
            account.Save();


            if (await SyncProfileInfo())
            {
                Presenter?.DisplaySuccess(StringService.GetLocalizedString("profile_update_success"));
            }
        }

        private async Task<bool> SendRequest()
        {
            AnonymousProjectAccess anonymous = new AnonymousProjectAccess
            {
                Email = form.Email,
                FirstName = form.FirstName,
                LastName = form.LastName,
                ProjectUUID = Project.UUID
            };

            try
            {
                string response = await SmartRock.SyncTasks.RequestAnonymousAccessTaskManager.RequestAnonymousProjectAccess(anonymous);
                // Surrounding quotes are stripped first, so a JSON string body "\"Access
                // requested\"" matches; any other text counts as failure.
                bool success = (response.Replace("\"", string.Empty)).Equals("Access requested");
                if (success)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                // Errors are logged and turned into false, so Update shows no success message.
                Logger.Debug(ex);
            }

            return false;
        }

        public void LoadProfile()
        {
            // Falls back to Account.Current when no account was supplied.
            account = account ?? Account.Current;
            form = Presenter.FormFields;
            // Null or empty names become empty strings, so the form fields never start as null.
            form.FirstName = !string.IsNullOrEmpty(account.FirstName) ? account.FirstName : "";
            form.LastName = !string.IsNullOrEmpty(account.LastName) ? account.LastName : "";
            Presenter.IsRequestProjectAccess = IsRequestProjectAccess;
        }

        public bool CheckEmailValidity()
        {
            // The helper is static, so Email is set on it before each validation.
            EmailValidityHelper.Email = form.Email;
            if (EmailValidityHelper.validateEmail(true))
            {
                return true;
            }
            return false;
        }

        async Task<bool> SyncProfileInfo()
        {
            // The sync sends a new account object carrying only the two names, not the stored
            // account itself.
            Account ationsaccount = new Account(AccountType.FrontanaUser)
            {
                FirstName = account.FirstName,
                LastName = account.LastName
            };

            try
            {
                return await UpdateUserProfileTaskManager.SyncProfileInfo(ationsaccount);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                return false;
            }
        }

        public void CheckAbleToSave(object sender, PropertyChangedEventArgs e)
        {
            // Runs on every property change of the form, so the button enables or disables as the
            // user types.
            Presenter?.SetButtomButtonEnable(ValidateFields());
        }

        private bool ValidateFields()
        {
            form = Presenter?.FormFields;

            if (IsRequestProjectAccess)
            {
                return CheckEmailValidity();
            }

            // At least one name needs non-whitespace text: FirstName "  " with LastName "Li"
            // passes, while both blank or null fails.
            return ((form.FirstName != null && form.FirstName.Trim().Length > 0) ||
                    (form.LastName != null && form.LastName.Trim().Length > 0));
        }

        public void UpdateBottomButton()
        {
            string button = "";

            if (IsRequestProjectAccess)
            {
                button = StringService.GetLocalizedString("all_send_request");
            }
            else
            {
                button = StringService.GetLocalizedString("save_text");
            }

            Presenter?.DisplayButtonText(button);

            // The button starts disabled until CheckAbleToSave sees valid input.
            Presenter?.SetButtomButtonEnable(false);
        }

        public void UpdateSubtitle()
        {
        }

        public void UpdateTitle()
        {
            string title = string.Empty;
            if (IsRequestProjectAccess)
            {
                title = StringService.GetLocalizedString("all_request_access");
            }
            else
            {
                title = StringService.GetLocalizedString("my_profile_title");
            }

            // The title is shown only when the localization lookup returned text.
            if (!string.IsNullOrEmpty(title))
            {
                Presenter?.DisplayTitle(title, false);
            }
        }

        public void WatchFormUpdate()
        {
            Presenter.FormFields.PropertyChanged += CheckAbleToSave;
        }
    }
}
