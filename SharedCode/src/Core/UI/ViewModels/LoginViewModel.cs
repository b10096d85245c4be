/*
 * Runs the login screen. Typing in Username or Password calls CheckLoginEnabled, which sets
 * IsLoginEnabled, and that setter refreshes whether LoginCommand can run. ExecuteLogin sends the
 * trimmed credentials to LoginTaskManager and judges success by the logged-in flag for the current
 * app type. On success it records the login in AppProperties, starts the sync tasks and calls
 * RouteToNextPage. On failure it picks one localized message from the account's grant, activity
 * and permission fields. RouteToNextPage is shared with SkipTutorial and chooses migration,
 * sensor-type selection or the main page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.SyncTasks;
using Core.Utility;
using Core.Utility.Exceptions;
using Core.Utility.Messages;
using Core.Utility.Properties;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    /// <summary>
    /// Login screen logic. It checks the credentials and the product access for the current app
    /// type, shows the reason for a failure, and routes to migration, sensor selection or the main
    /// page.
    /// </summary>
    public class LoginViewModel : AuthorizedViewModelBase
    {
        /// <summary>
        /// Read only in RouteToNextPage, where it supplies the projects that are still waiting to
        /// be transferred.
        /// </summary>
        protected DALServiceManager DalServiceManager { get; private set; } = DALServiceManager.UISingleton();

        private bool _isLoginEnabled;
        private string _userName;
        private string _password;
        private bool _failureMessageVisible;
        private string _failureMessage;
        private ICommand _loginCommand;
        private ICommand _openSignUpPageCommand;
        private ICommand _forgotPasswordPageCommand;

        public LoginViewModel(ContentPage page) : base(page)
        {
            // SyncProjects is called while the message is being built, so the sync has already
            // started by the time any receiver gets the message that carries its task.
            ContextPage.Appearing += (object sender, EventArgs e) =>
            {
                // Every time the page appears, a project sync is started and handed over as a
                // foreground-service message.
                MessagingCenter.Send<object, Message>(this, "message", new Message() { Type = MessageType.ForegroundService, Text = StringService.GetLocalizedString("foreground_sync"), TaskDuringLoading = SyncCloudTaskManager.SyncProjects(true) });
            };

            ImageSource = "icon.png";
            // Only three app types are handled. For any other value DescripitionText stays null,
            // and HeaderText copies that null value.
            switch (GlobalValues.App)
            {
                case AppType.EvraVel:
                    DescripitionText = StringService.GetLocalizedString("all_app_name_evravel");
                    break;
                case AppType.SmartRock:
                    DescripitionText = StringService.GetLocalizedString("all_app_name_smartrock");
                    break;
                case AppType.SmartConcrete:
                    DescripitionText = StringService.GetLocalizedString("all_app_name_smartconcrete");
                    break;
            }

            HeaderText = DescripitionText;
            BackgroundColor = GTColor.getLannelorBaseColor();
            TextColor = GTColor.getButtonTextColor();
            // The screen starts with no failure text shown and login disabled. It stays that way
            // until both fields hold usable text.
            FailureMessageVisible = false;
            FailureMessage = "";
            // This runs before LoginCommand is assigned, which is why
            // ReEvaluateExecutionOfCommands checks the command for null.
            IsLoginEnabled = false;
            // The login command can run only while IsLoginEnabled is set, and the IsLoginEnabled
            // setter refreshes CanExecute.
            LoginCommand = new Command(async () => await ExecuteLogin(), () => IsLoginEnabled);
            OpenSignUpPageCommand = new Command(() => { Signup(); });
            ForgotPasswordPageCommand = new Command(() => { ForgotPassword(); });
        }
        
        /// <summary>
        /// Called only through LoginCommand, which can run only while CheckLoginEnabled has found
        /// both fields non-empty.
        /// </summary>
        private async Task ExecuteLogin()
        {
            // Only the user name is trimmed; the password is sent exactly as it was typed.
            Account account = new Account(AccountType.SmartRockCloud) { UserName = Username.Trim(), Password = Password };
            Account currentAccount = null;
            bool isLoginSuccessfull = false;

            // Only InvalidTokenException and BadRequestException are handled in this method. Any
            // other exception type is not caught here.
            try
            {
                // The result is cast with as, so a result that is not an Account becomes null and
                // is treated as a failed login.
                currentAccount = await LoginTaskManager.Login(account, true) as Account;

                // If GlobalValues.App matches none of these cases, isLoginSuccessfull stays false
                // and the failure branch runs.
                switch (GlobalValues.App)
                {
                    case AppType.SmartRock:
                        // A null account, or a flag that is false for the current app type, counts
                        // as a failed login.
                        isLoginSuccessfull = currentAccount?.SmartRockLoggedIn ?? false;
                        break;
                    case AppType.EvraVel:
                        isLoginSuccessfull = currentAccount?.EvraVelLoggedIn ?? false;
                        break;
                    case AppType.SmartConcrete:
                        isLoginSuccessfull = currentAccount?.SmartConcreteLoggedIn ?? false;
                        break;
                }

                if (isLoginSuccessfull == true)
                {
                    // The logged-out and login-shown flags are cleared before routing.
                    // RouteToNextPage also clears IsLoginShow when it starts.
                    AppProperties.Instance().IsLoggedOut = false;
                    AppProperties.Instance().IsLoginShow = false;
                    SyncCloudTaskManager.SyncProjects(false);
                    // A single non-periodic sync is started and periodic sync is then stopped;
                    // neither call is awaited.
                    SyncCloudTaskManager.StopPeriodicSync();
                    // Device information is synced only outside mockup mode.
                    if (GlobalValues.IsMockup == false)
                        SyncDeviceInfoTaskManager.SyncDeviceInformation();

                    // Navigation starts before the success message is sent.
                    RouteToNextPage();

                    MessagingCenter.Send<object, Message>(this, "message", new Message() { Type = MessageType.Success, Text = StringService.GetLocalizedString("login_success") });
                }
                else
                {
                    FailureMessageVisible = true;
                    // A null account gives the generic failure text, and none of the grant or
                    // permission checks run.
                    if (currentAccount == null)
                    {
                        FailureMessage = StringService.GetLocalizedString("login_fail");
                    }
                    else
                    {
                        // Checks run in order and the first match sets the message. Company grant
                        // and inactive account are checked before user grant, and the check for
                        // missing permissions comes last.
                        if (GlobalValues.App == AppType.EvraVel && currentAccount.CompanySmartRockGranted == false)
                        {
                            // For this app type the company and user grant checks read the
                            // SmartRock grant flags, the same flags the SmartRock branches below
                            // use.
                            FailureMessage = StringService.GetLocalizedString("login_company_evravel_not_granted");
                        }
                        else if (GlobalValues.App == AppType.EvraVel && currentAccount.UserSmartRockGranted == false)
                        {
                            FailureMessage = StringService.GetLocalizedString("login_user_evravel_not_granted");
                        }
                        else if (GlobalValues.App == AppType.SmartRock &&
                                 (currentAccount.CompanySmartRockGranted == false || currentAccount.IsActive == false))
                        {
                            // For this app type and the next one, an inactive account gets the
                            // company-not-granted message. For the first app type an inactive
                            // account goes on to the later checks.
                            FailureMessage = StringService.GetLocalizedString("login_company_smartrock_not_granted");
                        }

                        else if (GlobalValues.App == AppType.SmartRock && currentAccount.UserSmartRockGranted == false)
                        {
                            FailureMessage = StringService.GetLocalizedString("login_user_smartrock_not_granted");
                        }
                        else if (GlobalValues.App == AppType.SmartConcrete &&
                                 (currentAccount.CompanySmartConcreteGranted == false ||
                                  currentAccount.IsActive == false))
                        {
                            FailureMessage = StringService.GetLocalizedString("login_company_smartconcrete_not_granted");
                        }

                        else if (currentAccount.Permissions == null || currentAccount.Permissions.Count == 0)
                        {
                            // An account that reaches this point with a null or empty permission
                            // list gets the no-permission text, whatever its active state.
                            FailureMessage = StringService.GetLocalizedString("login_no_permission");
                        }
                        else if (currentAccount.IsActive == false)
                        {
                            // Example: app type EvraVel, both grants true, permissions non-empty
                            // and IsActive false. No earlier branch matches, so the account gets
                            // the same no-permission text as the branch above.
                            FailureMessage = StringService.GetLocalizedString("login_no_permission");
                        }
                        else
                        {
                            // Reached when every check passes but the login flag for this app type
                            // was still false.
                            FailureMessage = StringService.GetLocalizedString("login_fail");
                        }
                    }
                }
            }
            catch (InvalidTokenException e)
            {
                // A rejected token is shown to the user as an incorrect password.
                FailureMessageVisible = true;
                FailureMessage = StringService.GetLocalizedString("login_password_incorrect");
            }
            catch (BadRequestException e)
            {
                FailureMessageVisible = true;
                // A bad request shows the same generic text as a null account.
                FailureMessage = StringService.GetLocalizedString("login_fail");
            }
        }

        private void Signup()
        {
            // The other app types have no signup link, so this does nothing for them.
            switch (GlobalValues.App)
            {
                case AppType.SmartRock:
                    ServiceLocator.GetService<INavigationService>().NavigateAsync("LoginWebLinks", "https://signup.example/cloud-signup/?utm_source=Direct-Contact&utm_medium=organic&utm_campaign=SmartRock-360&utm_content=CTA");
                    break;
                case AppType.SmartConcrete:
                    ServiceLocator.GetService<INavigationService>().NavigateAsync("LoginWebLinks", "https://signup.example/cloud-signup/?utm_source=Direct-Contact&utm_medium=organic&utm_campaign=SmartRock-Plus-360&utm_content=CTA");
                    break;
            }
        }

        private void ForgotPassword()
        {
            // The link is read from AppProperties each time the command runs, so a change to it
            // takes effect on the next tap.
            ServiceLocator.GetService<INavigationService>().NavigateAsync("LoginWebLinks", AppProperties.Instance().ForgotPasswordLink);
        }

        public void ReEvaluateExecutionOfCommands()
        {
            // The cast assumes LoginCommand holds a Command. The constructor assigns a Command,
            // but the public setter accepts any ICommand.
            if (LoginCommand != null)
            {
                ((Command) LoginCommand).ChangeCanExecute();
            }
        }

        public bool IsLoginEnabled
        {
            get => _isLoginEnabled;
            set
            {
                _isLoginEnabled = value;
                OnPropertyChanged(nameof(IsLoginEnabled));
                // This runs on every assignment, even when the value has not changed, so each
                // keystroke raises a CanExecute refresh.
                ReEvaluateExecutionOfCommands();
            }
        }

        public string ImageSource { get; set; }

        public string DescripitionText { get; set; }

        public string Username
        {
            get => _userName;
            set
            {
                _userName = value;
                OnPropertyChanged(nameof(Username));
                // Each change to this field re-checks whether login is allowed.
                CheckLoginEnabled();
            }
        }
        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
                CheckLoginEnabled();
            }
        }

        private void CheckLoginEnabled()
        {
            // Enabled only when both fields are non-null and the trimmed user name and the
            // password are both non-empty.
            if (Username != null && Password != null)
            {
                // Example: a Username of two spaces trims to length 0, so login is disabled. A
                // Password of one space has length 1 and counts as filled in.
                if (Username.Trim().Length > 0 && Password.Length > 0)
                    IsLoginEnabled = true;
                else
                    IsLoginEnabled = false;
            }
            else
                IsLoginEnabled = false;
        }

        public bool FailureMessageVisible
        {
            get => _failureMessageVisible;
            set
            {
                _failureMessageVisible = value;
                OnPropertyChanged(nameof(FailureMessageVisible));
            }
        }
        public string FailureMessage
        {
            get => _failureMessage;
            set
            {
                _failureMessage = value;
                OnPropertyChanged(nameof(FailureMessage));
            }
        }
        public ICommand LoginCommand
        {
            get => _loginCommand;
            set
            {
                _loginCommand = value;
                OnPropertyChanged(nameof(LoginCommand));
            }
        }
        public ICommand OpenSignUpPageCommand
        {
            get => _openSignUpPageCommand;
            set
            {
                _openSignUpPageCommand = value;
                OnPropertyChanged(nameof(OpenSignUpPageCommand));
            }
        }

        public ICommand ForgotPasswordPageCommand
        {
            get => _forgotPasswordPageCommand;
            set
            {
                _forgotPasswordPageCommand = value;
                OnPropertyChanged(nameof(ForgotPasswordPageCommand));
            }
        }

        public Command SkipTapCommand
        {
            // A new command is created each time this property is read.
            get => new Command(() => SkipTutorial());
        }
        /// <summary>
        /// Close tutorial.
        /// </summary>
        public void SkipTutorial()
        {
            RouteToNextPage();
        }


        /// <summary>
        /// This method is the single routing step, reached both after a successful login and from
        /// SkipTutorial.
        /// </summary>
        public void RouteToNextPage()
        {
            AppProperties.Instance().IsLoginShow = false;
            Account account = Account.Current;
            // The result is tested with Any twice below, so it may be enumerated more than once.
            var allProjects = DalServiceManager.GetTransferProjectsResult();
            // A NewUser with no projects to transfer is marked as already transferred, so the
            // migration step is skipped.
            if (!allProjects.Any() && account != null && account.AccountType == AccountType.NewUser)
            {
                AppProperties.Instance().IsLoginTransferred = true;
            }
            // Migration is shown only to a signed-in, non-anonymous company admin owner who still
            // has projects to transfer and has not been transferred yet.
            if (AppProperties.Instance().IsLoginTransferred == false && account != null && account.IsAnonymous == false && account.AreCompaniesAdminOwner && allProjects.Any())
            {
                AppProperties.Instance().IsLoginShow = false;
                // Migration is pushed as the new root page. The sensor-type and main-page routes
                // below are also pushed as root.
                ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Migration");
            }
            else
            {
                // An uninitialized sensor type sends the user to select one before the main page
                // is reached.
                if (AppProperties.Instance().SensorType == (int)SensorType.Uninitialized)
                    ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("SelectSensorTypePage");
                else
                    ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Main");
            }
        }

    }
}
