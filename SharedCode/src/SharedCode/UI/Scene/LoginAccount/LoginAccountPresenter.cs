/*
 * Presenter for the login screen that exposes the bindable forms and the commands the view calls.
 * Its constructor takes the router, which doubles as data passing, and from it gets the data
 * store, which doubles as the interactor. It creates the forms, chooses the logo and colours for
 * the app, and then wires the interactor back to the router and to itself. Commands hand work to
 * the interactor; the recover-password command also validates input here and shows the outcome.
 */
using System.Windows.Input;
using Core.Utility;
using Core.Utility.Extentions;
using Core.Utility.Services;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.LoginAccount
{
    public class LoginAccountPresenter : PresenterBase, LoginAccountDisplayLogic
    {
        public LoginAccountRoutingLogic Router { get; set; }
        public LoginAccountBusinessLogic InterActor { get; set; }

        public LoginAccountDataPassing DataPassing { get; set; }
        public LoginAccountDataStore DataStore { get; set; }

        public LoginAccountForm AccountForm { get; set; }
        public RecoverAccountPasswordForm RecoverAccountForm { get; set; }
        public LoginAccountField AccountField { get; set; }

        public LoginAccountPresenter(LoginAccountDataPassing dataPassing)
        {
            DataPassing = dataPassing;
            Setup();
        }

        /// <summary>
        /// Router is obtained with an as cast, so a data-passing object that is not a
        /// LoginAccountRouter leaves Router null.
        /// </summary>
        private void Setup()
        {
            Router = DataPassing as LoginAccountRouter;
            DataStore = DataPassing.DataStore;
            InterActor = DataStore as LoginAccountBusinessLogic;

            AccountForm = new LoginAccountForm();
            RecoverAccountForm = new RecoverAccountPasswordForm();
            AccountField = new LoginAccountField();

            // Only SmartRock and SmartConcrete get a logo; any other app type leaves
            // LoginLogoImage null.
            switch(GlobalValues.App)
            {
                case AppType.SmartRock:
                    AccountField.LoginLogoImage = ImageSource.FromFile("logo_smartrock_with_lannelor.png");
                    break;
                case AppType.SmartConcrete:
					AccountField.LoginLogoImage = GlobalValues.HasSplashScreenLogo() ? (ImageSource)ImageSource.FromStream(() => new System.IO.MemoryStream(GlobalValues.SplashScreenLogoBytes)) : ImageSource.FromFile("logo_smartconcrete_with_lannelor.png");
                    break;
            }

			// With a splash-screen logo the theme background is used, and the text colour is
			// generated from it; otherwise the PrimaryColor resource is used with white text.
			AccountField.LoginBackgroundColor = GlobalValues.HasSplashScreenLogo() ? ThemeManager.Current.LoginBackgroundColor : (Color)Application.Current.Resources["PrimaryColor"];
			AccountField.LoginTextColor = GlobalValues.HasSplashScreenLogo() ? ThemeManager.GenerateColorBasedOnBackground(ThemeManager.Current.LoginBackgroundColor) : Color.White;

			// Router and Presenter are assigned before InterActor.Setup, so Setup can already use
			// them.
			InterActor.Router = Router;
            InterActor.Presenter = this;
            InterActor.Setup();
        }

        /// <summary>
        /// Each read of these properties builds a new Command instance.
        /// </summary>
        public ICommand SignInCommand => new Command(async () => await InterActor.LoginAccount(AccountForm));
        public ICommand CreateNewCompanyCommand => new Command(() => InterActor.CreateNewCompany());
        public ICommand ContinueAsGuestCommand => new Command(() => InterActor.ContinueAsGuest());
        public ICommand RecoverPasswordCommand => new Command(async () =>
        {
            // Validation runs in order, and each check stops the ones after it: an empty or
            // whitespace address, then an invalid format, then the server call.
            var email = RecoverAccountForm.Email?.Trim();
            RecoverAccountForm.EmailErrorText = "";
            RecoverAccountForm.EmailHasError = false;
            RecoverAccountForm.ErrorText = "";
            RecoverAccountForm.HasError = false;
            if (string.IsNullOrEmpty(email) || string.IsNullOrWhiteSpace(email))
            {
                RecoverAccountForm.EmailErrorText = StringService.GetLocalizedString("error_fields_cannot_be_empty");
                RecoverAccountForm.EmailHasError = true;
            }
            else if (!email.IsValidEmail())
            {
                RecoverAccountForm.EmailErrorText = StringService.GetLocalizedString("error_invalid_email");
                RecoverAccountForm.EmailHasError = true;
            }
            else if (await InterActor.ResetPassword(RecoverAccountForm))
            {
                // On success the toggle clears the recover form and switches back to the login
                // panel before the success message is shown.
                ToogleLoginRecoverViewVisibility.Execute(null);
                DisplaySuccess(StringService.GetLocalizedString("login_recover_password_success"));
            }
            else
            {
                RecoverAccountForm.ErrorText = StringService.GetLocalizedString("login_recover_password_failure");
                RecoverAccountForm.HasError = true;
            }
        });
        /// <summary>
        /// Clears all recover-form input and errors, then swaps the panels; for example login shown
        /// and recover hidden becomes recover shown and login hidden.
        /// </summary>
        public ICommand ToogleLoginRecoverViewVisibility => new Command(() =>
        {
            RecoverAccountForm.Email = "";
            RecoverAccountForm.EmailErrorText = "";
            RecoverAccountForm.EmailHasError = false;
            RecoverAccountForm.ErrorText = "";
            RecoverAccountForm.HasError = false;
            AccountField.IsRecoverViewVisible = AccountField.IsLoginViewVisible;
            AccountField.IsLoginViewVisible = !AccountField.IsLoginViewVisible;
        });
    }
}
