/*
 * Connects the edit-profile screen to its interactor and router. The constructor derives the
 * router, data store and interactor from the data-passing object and points the interactor back at
 * this presenter. It then loads the profile into FormFields and sets the title and button text.
 * The bottom button runs the interactor's update and then navigates back.
 */
using Core.Utility.Services;
using SharedCode.UI.Models;
using Xamarin.Forms.Xaml;

namespace SharedCode.UI.Scene.EditProfile
{
    public class EditProfilePresenter : PresenterBase, EditProfileDisplayLogic
    {
       

        public bool IsRequestProjectAccess { get; set; }

        public EditProfileDataPassing DataPassing { get; set; }

        public EditProfileRoutingLogic Router { get; set; }

        public EditProfileBusinessLogic Interactor { get; set; }

        public EditProfileDataStore DataStore { get; set; }

        private void Setup()
        {
            // The data-passing object doubles as the router; the cast yields null if it lacks
            // routing logic.
            Router = DataPassing as EditProfileRoutingLogic;
            DataStore = DataPassing.DataStore;

            Interactor = DataStore as EditProfileBusinessLogic;
            Interactor.Router = Router;
            Interactor.Presenter = this;

            // Must come after Presenter is assigned, because LoadProfile writes into this
            // presenter's FormFields.
            Interactor.LoadProfile();
        }

        /// <summary>
        /// Initialized with the declaration, so it already exists when the constructor's Setup call
        /// reaches LoadProfile.
        /// </summary>
        private EditProfileFormFields _formFields = new EditProfileFormFields();

        public EditProfilePresenter(EditProfileDataPassing dataPassing)
        {
            DataPassing = dataPassing;
            Setup();
            InitUI();
        }


        private void InitUI()
        {
            Interactor.UpdateTitle();
            Interactor.UpdateSubtitle();
            Interactor.UpdateBottomButton();
        }

        public EditProfileFormFields FormFields
        {
            get
            {
                return _formFields;
            }
            set
            {
                _formFields = value;
                // Notifies bindings of a replaced form; handlers added by WatchFormUpdate stay on
                // the previous instance.
                OnPropertyChanged("FormFields");
            }
        }

        public void CheckEmailValidity()
        {
            Interactor?.CheckEmailValidity();
        }

        protected override void ExecuteBottomButtonCommand()
        {
            // Update is async void, so RouteBack runs without waiting for the save or request to
            // finish.
            Interactor?.Update();
            Router?.RouteBack();
        }
    }
}
