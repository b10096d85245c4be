/*
 * Binds the sign-up and confirmation pages to the interactor. It holds the Fields and AccountForm
 * that the interactor reads and marks, turns page buttons into calls on the interactor or router,
 * and forwards scroll requests to the sign-up page. The constructor wires itself into the
 * interactor before calling Setup.
 */
using SharedCode.UI.Models;
using Xamarin.Forms;
using RegisterAccountPage = SharedCode.UI.Scene.RegisterAccount.RegisterAccountPage;

namespace Core.UI.Scene.RegisterAccount
{
    /// <summary>
    /// Presenter of the sign-up page and of its e-mail confirmation page.
    /// </summary>
    public class RegisterAccountPresenter : PresenterBase, RegisterAccountDisplayLogic
    {
        private RegisterAccountFields _fields = new RegisterAccountFields();
        private RegisterAccountForm _accountForm = new RegisterAccountForm();

        public RegisterAccountBusinessLogic Interactor { get; private set; }
        public RegisterAccountRoutingLogic Router { get; private set; }

        public RegisterAccountPresenter(RegisterAccountDataPassing dataPassing)
        {
            Router = dataPassing as RegisterAccountRoutingLogic;
            // A data store that is also business logic, such as a RegisterAccountInteractor, is
            // reused so both pages share its state, and otherwise a new interactor is made.
            Interactor = dataPassing?.DataStore as RegisterAccountBusinessLogic ?? new RegisterAccountInteractor();
            // Setup reads Presenter and Router, so both are set first, and it keeps the non-null
            // Fields and AccountForm created above.
            Interactor.Presenter = this;
            Interactor.Router = Router;
            Interactor.Setup();
        }

        public RegisterAccountFields Fields
        {
            get { return _fields; }
            set { SetProperty(ref _fields, value); }
        }

        public RegisterAccountForm AccountForm
        {
            get { return _accountForm; }
            set { SetProperty(ref _accountForm, value); }
        }

        /// <summary>
        /// Each get returns a new Command.
        /// </summary>
        public Command TermAndConditionCommand => new Command(() => Interactor?.OpenTermsAndCondition());

        public Command ContinueAsGuestCommand => new Command(() => Interactor?.ContinueAsGuest());

        /// <summary>
        /// Re-sends to the address that Setup or a successful registration put into Fields.
        /// </summary>
        public Command ResendEmailCommand => new Command(() => Interactor?.ResendEmailConfirmation(Fields?.VerifyEmail));

        /// <summary>
        /// Done on the confirmation page: back to the page the sign-up started from.
        /// </summary>
        public Command DoneCommand => new Command(() => (Router as RegisterAccountRouter)?.RouteBackFromVerifyEmail());

        protected override void ExecuteBottomButtonCommand()
        {
            Interactor?.RegisterAccount();
        }

        /// <summary>
        /// Brings the field holding that value into view on the sign-up page.
        /// </summary>
        public void ScrollToInvalidField(string invalidValue)
        {
            (Router?.ScenePage as RegisterAccountPage)?.ScrollToInvalidField(invalidValue);
        }
    }
}
