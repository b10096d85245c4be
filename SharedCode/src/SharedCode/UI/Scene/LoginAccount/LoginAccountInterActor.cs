/*
 * Business logic behind the login screen, driven by presenter commands, that reports results by
 * writing into the bound LoginAccountForm and by asking the router to navigate. Signing in sends
 * an Extended account to LoginTaskManager, decides success from the logged-in flag of the running
 * app type, and on success starts project and device sync before routing on. On failure it picks a
 * localized message from an ordered chain of checks, marks every field as in error, and logs out
 * of all cloud services. Password recovery and guest access are thin wrappers over the task
 * manager and the router.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.UI.SyncTasks;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.DialogUtil;
using Core.Utility.Exceptions;
using Core.Utility.Extentions;
using Core.Utility.Messages;
using Core.Utility.Properties;
using Core.Utility.Services;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.LoginAccount
{
    public class LoginAccountInterActor : ObservableObject, LoginAccountBusinessLogic,	LoginAccountDataStore
    {
        /// <summary>
        /// Both are assigned by LoginAccountPresenter.Setup before Setup here is called, and Router
        /// must be set before any routing method runs.
        /// </summary>
        public LoginAccountDisplayLogic Presenter { get; set; }
        public LoginAccountRoutingLogic Router { get; set; }

        public void Setup()
        {

        }

        /// <summary>
        /// Error state is cleared first so a new attempt never shows the messages from the previous
        /// one.
        /// </summary>
        public async Task LoginAccount(LoginAccountForm form)
        {
            form.UserNameErrorText = "";
            form.PasswordErrorText = "";
            form.LoginErrorText = "";
            form.UserNameHasError = false;
            form.PasswordHasError = false;
            form.LoginHasError = false;
            // Empty credentials end the attempt without setting any error text or flag.
            if (string.IsNullOrEmpty(form.UserName) || string.IsNullOrEmpty(form.Password))
            {
                return;
            }

            var account = new Account(AccountType.Extended)
            {
                UserName = form.UserName.Trim(),
                Password = form.Password,
            };
            Account current = null;
            var isLoginSuccessfull = false;

            try
            {

                // The result is cast with as, so a result that is not an Account ends up as null
                // and takes the login_fail branch.
                current = await LoginTaskManager.Login(account, true) as Account;
                // Any AppType other than these three leaves isLoginSuccessfull false, so the
                // attempt is handled as a failure.
                switch (GlobalValues.App)
                {
                    case AppType.SmartRock:
                        isLoginSuccessfull = (current?.SmartRockLoggedIn ?? false);
                        break;
                    case AppType.EvraVel:
                        isLoginSuccessfull = (current?.EvraVelLoggedIn ?? false);
                        break;
                    case AppType.SmartConcrete:
                        isLoginSuccessfull = (current?.SmartConcreteLoggedIn ?? false);
                        break;
                }

				if (isLoginSuccessfull)
				{
					AppProperties.Instance().IsLoggedOut = false;
					AppProperties.Instance().IsLoginShow = false;

					// The sync task is discarded rather than awaited, so routing goes ahead
					// without waiting for projects to sync.
					_ = SyncCloudTaskManager.SyncProjects(byUser: false);
					SyncCloudTaskManager.StopPeriodicSync();
                    if (!GlobalValues.IsMockup)
					{
						SyncDeviceInfoTaskManager.SyncDeviceInformation();
					}
					Router.RouteToNextPage();
					MessagingCenter.Send<object, Message>(this, "message", new Message { Type = MessageType.SuccessAPI, Text = StringService.GetLocalizedString("login_success") });
                    return;

				}

				// The first matching condition below sets the message, so the order of the
				// branches decides which reason is shown.
				var failureMessage = "";
                if (current == null)
                {
                    failureMessage = StringService.GetLocalizedString("login_fail");
                }
                else if (GlobalValues.App == AppType.EvraVel && current.CompanySmartRockGranted != true)
                {
                    failureMessage = StringService.GetLocalizedString("login_company_evravel_not_granted");
                }
                else if (GlobalValues.App == AppType.EvraVel && current.UserSmartRockGranted != true)
                {
                    failureMessage = StringService.GetLocalizedString("login_user_evravel_not_granted");
                }
                else if ((GlobalValues.App == AppType.SmartRock && current.CompanySmartRockGranted != true) || current.IsActive != true)
                {
                    failureMessage = StringService.GetLocalizedString("login_company_smartrock_not_granted");
                }
                else if (GlobalValues.App == AppType.SmartRock && current.UserSmartRockGranted != true)
                {
                    failureMessage = StringService.GetLocalizedString("login_user_smartrock_not_granted");
                }
                else if (GlobalValues.App == AppType.SmartConcrete
                                             && current.CompanySmartConcreteGranted != true
                                             && current.Type == PlatformCompanyType.Producer)
				{
					// A SmartConcrete producer without company access continues as a guest.
					// failureMessage stays empty here, so DisplayFailure below still runs with an
					// empty message.
					ContinueAsGuest();
					Dialog.AlertAsync(StringService.GetLocalizedString("srp_producer_login_title_text"), StringService.GetLocalizedString("srp_producer_login_message_text"), StringService.GetLocalizedString("all_ok_uppercase"));

				}
				else if ((GlobalValues.App == AppType.SmartConcrete && current.CompanySmartConcreteGranted != true) || current.IsActive != true)
                {
                    failureMessage = StringService.GetLocalizedString("login_company_smartconcrete_not_granted");
                }
                else if (current.Permissions == null || current.Permissions.Count == 0)
                {
                    failureMessage = StringService.GetLocalizedString("login_no_permission");
                }
                else if (current.IsActive != true)
                {
                    failureMessage = StringService.GetLocalizedString("login_no_permission");
                }
                else
                {
                    failureMessage = StringService.GetLocalizedString("login_fail");
                }

                DisplayFailure(failureMessage);
            }
            catch (InvalidTokenException)
            {
                DisplayFailure(StringService.GetLocalizedString("login_password_incorrect"));
            }
            catch (BadRequestException)
            {
                DisplayFailure(StringService.GetLocalizedString("login_fail"));
            }

            // Puts the same text on the user name, password and overall error, then starts a
            // logout that is not awaited.
            void DisplayFailure(string failureMessage)
            {
                form.UserNameErrorText = failureMessage;
                form.PasswordErrorText = failureMessage;
                form.LoginErrorText = failureMessage;
                form.UserNameHasError = true;
                form.PasswordHasError = true;
                form.LoginHasError = true;
                ServiceLocator.GetService<ICloudAuthenticationServiceManager>().LogoutEverythingAsync();
            }
        }

        public void CreateNewCompany()
        {
            Router.RouteToCreateNewCompany();
        }

        /// <summary>
        /// Sends form.Email exactly as stored. The presenter trims only its own local copy for
        /// validation. A null response or a non-success status code both give false.
        /// </summary>
        public async Task<bool> ResetPassword(RecoverAccountPasswordForm form)
        {

            var response = await LoginTaskManager.RecoverPassword(form.Email);
            return response != null && response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Starts logging out of all cloud services without awaiting it, then routes to the next
        /// page.
        /// </summary>
        public void ContinueAsGuest()
        {
            ServiceLocator.GetService<ICloudAuthenticationServiceManager>().LogoutEverythingAsync();
            Router.RouteToNextPage();
        }
    }
}
