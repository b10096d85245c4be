/*
 * Connects the project form page to its interactor. The constructor takes the data store from the
 * routing data and uses it as the interactor when it implements the business logic. It then has
 * the interactor load the project, title and bottom button. The interactor calls back through the
 * display methods to replace FormFields or the options icon, while the page's bindings, commands
 * and direct calls pass work the other way. If no interactor is found, every command and page call
 * does nothing, because each one goes through a null check.
 */
using System.Collections.Generic;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace Core.UI.Scene.NewProject
{
    /// <summary>
    /// Presenter of the project form; the page binds to FormFields and the bottom button.
    /// </summary>
    public class NewProjectPresenter : PresenterBase, NewProjectDisplayLogic
    {
        /// <summary>
        /// Starts as an empty form so that bindings have an object before the interactor loads the
        /// project.
        /// </summary>
        private ProjectFormFields _formFields = new ProjectFormFields();
        private bool _isOptionalSettingsVisible;
        private ImageSource _optionalSettingsIcon;
        private List<AddressHelper> _addressSearchResults = new List<AddressHelper>();

        public NewProjectBusinessLogic Interactor { get; private set; }
        public NewProjectDataStore DataStore { get; private set; }

        public NewProjectPresenter(NewProjectDataPassing dataPassing)
        {
            DataStore = dataPassing?.DataStore;
            // The data store and the interactor are one object. If that object doesn't implement
            // the business logic, Interactor stays null.
            Interactor = DataStore as NewProjectBusinessLogic;
            if (Interactor != null)
            {
                // Presenter and Router are set before the load calls so that the interactor can
                // report back to this presenter during them.
                Interactor.Presenter = this;
                Interactor.Router = dataPassing as NewProjectRoutingLogic;
                // The project is loaded first, then the title and bottom button are updated.
                Interactor.LoadProject();
                Interactor.UpdateTitle();
                Interactor.UpdateBottomButton();
            }
        }

        #region DisplayLogic
        public ProjectFormFields FormFields
        {
            get { return _formFields; }
            set
            {
                _formFields = value;
                OnPropertyChanged(nameof(FormFields));
                // IsSaveButtonEnabled is computed from FormFields, so it is raised whenever the
                // form object is replaced. Edits inside the same object don't raise it here.
                OnPropertyChanged(nameof(IsSaveButtonEnabled));
            }
        }

        public void DisplayProjectInForm(ProjectFormFields formFields)
        {
            // Goes through the FormFields setter so that both change notifications are raised.
            FormFields = formFields;
        }

        public void DisplayOptionalSettingsIcon(ImageSource settingsVisibleIcon)
        {
            OptionalSettingsIcon = settingsVisibleIcon;
        }

        public bool IsOptionalSettingsVisible
        {
            get { return _isOptionalSettingsVisible; }
            // Only stores the flag and notifies bindings; nothing else in this presenter reads it.
            set { SetProperty(ref _isOptionalSettingsVisible, value); }
        }
        #endregion

        #region Bindings
        public ImageSource OptionalSettingsIcon
        {
            get { return _optionalSettingsIcon; }
            set { SetProperty(ref _optionalSettingsIcon, value); }
        }

        public List<AddressHelper> AddressSearchResults
        {
            get { return _addressSearchResults; }
            // A List raises no change events of its own, so the page sees new results only when a
            // new list is assigned here.
            set { SetProperty(ref _addressSearchResults, value); }
        }

        /// <summary>
        /// The Done button needs an editable form; the bottom command adds the name and change
        /// checks.
        /// </summary>
        public bool IsSaveButtonEnabled => FormFields?.IsEditable ?? false;

        public Command CancelCommand => new Command(async () =>
        {
            // Cancel does nothing without an interactor.
            if (Interactor != null)
            {
                await Interactor.CancelAsync();
            }
        });

        protected override void ExecuteBottomButtonCommand()
        {
            // The Save button is handed to the interactor; without one, the tap does nothing.
            Interactor?.Save();
        }
        #endregion

        #region Page calls
        public void SetPlacesID(string placesID)
        {
            // Only passes the value on to the interactor; the form is not updated here.
            Interactor?.SetPlacesID(placesID);
        }

        public void SetLatLong(double latitude, double longitude)
        {
            Interactor?.SetLatLong(latitude, longitude);
        }

        /// <summary>
        /// Shows the address and position picked on the map page.
        /// </summary>
        public void UpdateLatLong()
        {
            Interactor?.UpdateAddressFromDataStore();
        }

        public void SelectOnMap()
        {
            // The interactor decides the route to the location page.
            Interactor?.RouteToProjectLocationPage();
        }
        #endregion
    }
}
