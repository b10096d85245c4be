/*
 * Drives the sign-up pages by validating the form the presenter holds, marking bad fields on the
 * presenter's Fields and scrolling to the first one. When the form passes, it sends a
 * RegisterCompany request and routes to the e-mail confirmation page on success. Presenter and
 * Router are set from outside before Setup runs, and every public entry point reads the form and
 * fields through Presenter, returning early when either is missing. Country names chosen by the
 * user become ISO codes through CountryCodes, which each instance builds once. VerifyEmail carries
 * the confirmed address to the confirmation page, which uses it to re-send the e-mail.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.Utility;
using Core.Utility.Exceptions;
using Core.Utility.Properties;
using Core.Utility.Services;
using SharedCode.UI.SyncTasks;
using SmartRock.Utility;

namespace Core.UI.Scene.RegisterAccount
{
    /// <summary>
    /// Interactor of the sign-up pages: checks the form, registers the company with the cloud,
    /// and re-sends the confirmation e-mail.
    /// </summary>
    public class RegisterAccountInteractor : RegisterAccountBusinessLogic, RegisterAccountDataStore
    {
        /// <summary>
        /// Passwords shorter than this fail: "abc1234" (7 characters) is an error and "abc12345"
        /// (8) passes, while a null password counts as empty.
        /// </summary>
        private const int MinimumPasswordLength = 8;

        public RegisterAccountDisplayLogic Presenter { get; set; }
        public RegisterAccountRoutingLogic Router { get; set; }

        /// <summary>
        /// Country names (as offered to the user) and their ISO codes.
        /// </summary>
        public Dictionary<string, string> CountryCodes { get; set; } = LoadCountryCodes();

        /// <summary>
        /// The address the confirmation e-mail went to, set after a successful registration and
        /// copied onto the presenter's fields by Setup so the confirmation page can show and
        /// re-send it.
        /// </summary>
        public string VerifyEmail { get; set; }

        /// <summary>
        /// The countries the runtime knows, by English name; a short list when it knows none.
        /// </summary>
        private static Dictionary<string, string> LoadCountryCodes()
        {
            // Keys are sorted and compared without case while collecting, so names that differ
            // only in case count once. The copy returned at the end uses the default comparer, so
            // later lookups by name are case-sensitive.
            var codes = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                // Many specific cultures share one region (several languages in one country), so
                // the same English name comes up more than once and the ContainsKey test keeps the
                // first.
                foreach (var culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
                {
                    var region = new RegionInfo(culture.Name);
                    // Region codes that are not two characters long, numeric area codes for
                    // instance, are left out.
                    if (region.TwoLetterISORegionName.Length == 2 && !codes.ContainsKey(region.EnglishName))
                    {
                        codes[region.EnglishName] = region.TwoLetterISORegionName;
                    }
                }
            }
            catch (Exception e)
            {
                // If any culture name cannot make a RegionInfo, the loop stops there and the names
                // gathered so far stay. Only an empty result falls back to the fixed list below.
                Logger.Debug(e.Message);
            }
            if (codes.Count == 0)
            {
                codes["Canada"] = "CA";
                codes["United States"] = "US";
                codes["United Kingdom"] = "GB";
                codes["Norway"] = "NO";
                codes["Germany"] = "DE";
                codes["France"] = "FR";
                codes["Australia"] = "AU";
            }
            return new Dictionary<string, string>(codes);
        }

        public void Setup()
        {
            if (Presenter == null)
            {
                return;
            }
            // The title and the bottom button show the same localized text.
            Presenter.DisplayTitle(StringService.GetLocalizedString("login_create_new_company"));
            Presenter.DisplayButtonText(StringService.GetLocalizedString("login_create_new_company"));
            Presenter.SetButtomButtonEnable(true);
            // Fields and form are created only when absent, so values a presenter already holds
            // are kept.
            if (Presenter.Fields == null)
            {
                Presenter.Fields = new RegisterAccountFields();
            }
            if (Presenter.AccountForm == null)
            {
                Presenter.AccountForm = new RegisterAccountForm();
            }
            // VerifyEmail may have been set by a successful registration or by the router on the
            // data store, and copying it lets the confirmation page's fields carry the address.
            Presenter.Fields.VerifyEmail = VerifyEmail;
        }

        #region Checks
        public Task CheckEmailAlreadyExist()
        {
            var form = Presenter?.AccountForm;
            var fields = Presenter?.Fields;
            if (form == null || fields == null)
            {
                return Task.CompletedTask;
            }
            // The helper takes the address through a static property, so the property is set just
            // before validateEmail reads it.
            EmailValidityHelper.Email = form.Email;
            fields.IsEmailError = !EmailValidityHelper.validateEmail(true);
            fields.EmailErrorText = fields.IsEmailError ? StringService.GetLocalizedString("error_invalid_email") : null;
            return Task.CompletedTask;
        }

        public Task CheckCompanyAlreadyExist()
        {
            var form = Presenter?.AccountForm;
            var fields = Presenter?.Fields;
            if (form == null || fields == null)
            {
                return Task.CompletedTask;
            }
            // This is an error only when both are blank, because a company name (for a new
            // company) or a company id (for joining one) is enough.
            fields.IsCompanyError = string.IsNullOrWhiteSpace(form.Company) && string.IsNullOrWhiteSpace(form.CompanyId);
            fields.CompanyErrorText = fields.IsCompanyError ? StringService.GetLocalizedString("register_account_company_required") : null;
            return Task.CompletedTask;
        }

        public Task CheckUsernameAlreadyExist()
        {
            var form = Presenter?.AccountForm;
            var fields = Presenter?.Fields;
            if (form == null || fields == null)
            {
                return Task.CompletedTask;
            }
            // The username is required only while the new-user fields are shown, since otherwise
            // RegisterAccount sends the e-mail as the username.
            fields.IsUsernameError = fields.IsNewUserFieldsVisible && string.IsNullOrWhiteSpace(form.Username);
            fields.UsernameErrorText = fields.IsUsernameError ? StringService.GetLocalizedString("register_account_username_required") : null;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Marks every invalid field; returns the value of the first one, or null when all are
        /// valid.
        /// </summary>
        private string Validate(RegisterAccountForm form, RegisterAccountFields fields)
        {
            // These three checks set their flags and texts on the presenter's fields, which are
            // the same objects RegisterAccount passes in. All six flags must be set before
            // InvalidValue reads them.
            CheckEmailAlreadyExist();
            CheckCompanyAlreadyExist();
            CheckUsernameAlreadyExist();

            // The trimmed name must be a key of CountryCodes so that RegisterAccount can look up
            // its code without failing, which makes an unknown or differently cased name an error.
            fields.IsCountryError = string.IsNullOrWhiteSpace(form.Country) || !CountryCodes.ContainsKey(form.Country.Trim());
            fields.CountryErrorText = fields.IsCountryError ? StringService.GetLocalizedString("register_account_country_required") : null;

            fields.IsPasswordError = (form.Password1 ?? string.Empty).Length < MinimumPasswordLength;
            fields.PasswordErrorText = fields.IsPasswordError ? StringService.GetLocalizedString("change_password_length_error") : null;

            // Matching is checked only when the confirmation field is shown, because when it is
            // hidden RegisterAccount sends Password1 twice.
            fields.IsConfirmPasswordError = fields.IsNewUserFieldsVisible && form.Password1 != form.Password2;
            fields.ConfirmPasswordErrorText = fields.IsConfirmPasswordError ? StringService.GetLocalizedString("change_password_match_error") : null;
            return InvalidValue(form, fields);
        }

        /// <summary>
        /// The value of the first field marked invalid, or null.
        /// </summary>
        private static string InvalidValue(RegisterAccountForm form, RegisterAccountFields fields)
        {
            // The order here, not the order of the checks, decides which field is scrolled to,
            // since the page finds the field by this value. For example, a valid e-mail with a
            // null country returns an empty string for the country.
            if (fields.IsEmailError) return form.Email ?? string.Empty;
            if (fields.IsCountryError) return form.Country ?? string.Empty;
            if (fields.IsCompanyError) return form.Company ?? string.Empty;
            if (fields.IsUsernameError) return form.Username ?? string.Empty;
            if (fields.IsPasswordError) return form.Password1 ?? string.Empty;
            if (fields.IsConfirmPasswordError) return form.Password2 ?? string.Empty;
            return null;
        }
        #endregion

        #region Actions
        /// <summary>
        /// Registers the company; on success the confirmation page names the address the e-mail
        /// went to.
        /// </summary>
        public async void RegisterAccount()
        {
            var form = Presenter?.AccountForm;
            var fields = Presenter?.Fields;
            if (form == null || fields == null)
            {
                return;
            }

            // Validation comes before the terms check, so the terms alert appears only once every
            // field passes.
            var invalidValue = Validate(form, fields);
            if (invalidValue != null)
            {
                (Presenter as RegisterAccountPresenter)?.ScrollToInvalidField(invalidValue);
                return;
            }

            if (!form.IsTermAndConditionAccepted)
            {
                Presenter.DisplayAlert(null, StringService.GetLocalizedString("register_account_accept_terms"));
                return;
            }

            // When the new-user fields are hidden, the e-mail doubles as the username and
            // Password1 as its own confirmation, so the two always match.
            var company = new RegisterCompany
            {
                Email = form.Email.Trim(),
                UserName = fields.IsNewUserFieldsVisible ? form.Username?.Trim() : form.Email.Trim(),
                Password = form.Password1,
                ConfirmPassword = fields.IsNewUserFieldsVisible ? form.Password2 : form.Password1,
                FirstName = form.FirstName?.Trim(),
                LastName = form.LastName?.Trim(),
                Phone = form.Phone?.Trim(),
                CompanyName = form.Company?.Trim(),
                CompanyID = form.CompanyId?.Trim(),
                Country = CountryCodes[form.Country.Trim()],
                IsOwner = form.IsOwner
            };

            try
            {
                // The reply is read as a string code, and anything else becomes null. Null and
                // every code other than the two success codes go to ShowRefusal.
                var result = await RegisterCompanyTaskManager.RegisterCompany(company) as string;
                if (result != GTConstant.companyCreated && result != GTConstant.companyCreatedConfirmEmail)
                {
                    ShowRefusal(result, form, fields);
                    return;
                }
                // The address is stored on both the interactor and the fields before routing, so
                // the confirmation page can re-send to the same address.
                VerifyEmail = company.Email;
                fields.VerifyEmail = company.Email;
                Router?.RouteToVerifyEmail(company.Email);
            }
            catch (BadRequestException e)
            {
                // A bad request shows the server's message, or the generic failure text when the
                // message is empty.
                Presenter.DisplayAlert(null, string.IsNullOrEmpty(e.Message) ? StringService.GetLocalizedString("register_account_fail") : e.Message);
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                Presenter.DisplayFailure(StringService.GetLocalizedString("register_account_fail"));
            }
        }

        /// <summary>
        /// Marks the field that a refused sign-up names (GTConstant's company codes); any other
        /// reply is a plain failure.
        /// </summary>
        private void ShowRefusal(string result, RegisterAccountForm form, RegisterAccountFields fields)
        {
            // Validate passed before the request, so the field marked here is normally the only
            // one flagged and InvalidValue below returns its value.
            switch (result)
            {
                case GTConstant.companyEmailAlreadyExists:
                    fields.IsEmailError = true;
                    fields.EmailErrorText = StringService.GetLocalizedString("register_account_email_in_use");
                    break;
                case GTConstant.companyUsernameAlreadyExists:
                    fields.IsUsernameError = true;
                    fields.UsernameErrorText = StringService.GetLocalizedString("register_account_username_in_use");
                    break;
                case GTConstant.companyAlreadyExists:
                case GTConstant.companyDoesNotExists:
                    fields.IsCompanyError = true;
                    fields.CompanyErrorText = StringService.GetLocalizedString(result == GTConstant.companyAlreadyExists ? "register_account_company_in_use" : "register_account_company_not_found");
                    break;
                case GTConstant.companyUserPasswordNotMatched:
                    fields.IsConfirmPasswordError = true;
                    fields.ConfirmPasswordErrorText = StringService.GetLocalizedString("change_password_match_error");
                    break;
                // Unknown codes, null included, show the generic failure and skip the scroll.
                default:
                    Presenter.DisplayFailure(StringService.GetLocalizedString("register_account_fail"));
                    return;
            }
            (Presenter as RegisterAccountPresenter)?.ScrollToInvalidField(InvalidValue(form, fields));
        }

        public void OpenTermsAndCondition()
        {
            Router?.RouteToTermAndConditionWeb();
        }

        public async void ResendEmailConfirmation(string email)
        {
            // A blank address does nothing and shows nothing.
            if (string.IsNullOrWhiteSpace(email))
            {
                return;
            }
            try
            {
                var result = await RegisterCompanyTaskManager.ResendInvite(new RegisterCompany { Email = email.Trim() });
                // Only the confirm-email code counts as success, and any other reply or an
                // exception falls through to the failure message below.
                if (result as string == GTConstant.companyCreatedConfirmEmail)
                {
                    Presenter?.DisplaySuccess(StringService.GetLocalizedString("register_account_invite_success"));
                    return;
                }
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }
            Presenter?.DisplayFailure(StringService.GetLocalizedString("register_account_fail"));
        }

        /// <summary>
        /// A guest just goes back; anyone else is signed out and continues as a guest.
        /// </summary>
        public void ContinueAsGuest()
        {
            // When Router or its page is missing, the lifted comparison is false and the sign-out
            // path runs instead of going back.
            if (Account.Current.IsAnonymous && Router?.ScenePage?.Navigation.NavigationStack.Count > 1)
            {
                Router.RouteBack();
                return;
            }
            // Signs out everywhere and hides the login. It then makes the sensor type page the
            // root when no sensor type is stored, or the main page otherwise.
            ServiceLocator.GetService<ICloudAuthenticationServiceManager>().LogoutEverythingAsync();
            AppProperties.Instance().IsLoginShow = false;
            var next = (SensorType)AppProperties.Instance().SensorType == SensorType.Invalid ? "SelectSensorTypePage" : "Main";
            ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot(next);
        }
        #endregion
    }
}
