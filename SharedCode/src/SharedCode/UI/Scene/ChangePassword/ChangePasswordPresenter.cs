using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ChangePassword
{
    /// <summary>
    /// Presenter for the change-password scene; it owns the form fields and finds the interactor
    /// through the router's data store.
    /// </summary>
    public class ChangePasswordPresenter : PresenterBase, ChangePasswordDisplayLogic
    {
        private ChangePasswordFormFields _formFields = new ChangePasswordFormFields();

        public ChangePasswordDataPassing DataPassing { get; set; }

        public ChangePasswordRoutingLogic Router { get; set; }

        public ChangePasswordBusinessLogic Interactor { get; set; }

        public ChangePasswordDataStore DataStore { get; set; }

        public ChangePasswordPresenter(ChangePasswordDataPassing dataPassing)
        {
            DataPassing = dataPassing;
            Setup();
            InitUI();
        }

        /// <summary>
        /// The router is also the data passing, and its data store must be the interactor.
        /// </summary>
        private void Setup()
        {
            Router = DataPassing as ChangePasswordRoutingLogic;
            DataStore = DataPassing.DataStore;
            Interactor = DataStore as ChangePasswordBusinessLogic;
            Interactor.Router = Router;
            Interactor.Presenter = this;
        }

        private void InitUI()
        {
            Interactor.UpdateTitle();
            Interactor.UpdateSubtitle();
            Interactor.UpdateBottomButton();
        }

        public ChangePasswordFormFields FormFields
        {
            get => _formFields;
            set
            {
                _formFields = value;
                OnPropertyChanged(nameof(FormFields));
            }
        }

        /// <summary>
        /// Focus clears a field's error; leaving the field checks it again.
        /// </summary>
        public Command CurrentPasswordFocusedCommand => new Command(() => Interactor?.ResetCurrentPasswordError());
        public Command CurrentPasswordUnfocusedCommand => new Command(() => Interactor?.ValidateCurrentPassword());
        public Command PasswordFocusedCommand => new Command(() => Interactor?.ResetPasswordError());
        public Command PasswordUnfocusedCommand => new Command(() => Interactor?.ValidatePassword());
        public Command ConfirmPasswordFocusedCommand => new Command(() => Interactor?.ResetConfirmPasswordError());
        public Command ConfirmPasswordUnfocusedCommand => new Command(() => Interactor?.ValidateConfirmPassword());

        protected override async void ExecuteBottomButtonCommand()
        {
            await Interactor.Update();
        }
    }
}
