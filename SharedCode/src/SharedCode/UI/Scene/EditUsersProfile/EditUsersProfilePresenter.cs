using Core.UI.Scene.EditUsersProfile;
using Core.Utility.Services;
using SharedCode.UI.Models;
using Xamarin.Forms;
using Core.Utility;

namespace SharedCode.UI.Scene.EditUsersProfile
{
    /// <summary>
    /// Presenter for editing a company user; it owns the form fields and forwards taps to the
    /// interactor it finds through the router's data store.
    /// </summary>
    public class EditUsersProfilePresenter : PresenterBase, EditUsersProfileDisplayLogic
    {
        private EditUsersProfileFormFields _formFields;
        private bool _isTextFloated;
        private bool _newUserNewCompanyUser = true;

        public EditUsersProfileDataPassing DataPassing { get; set; }
        public EditUsersProfileRoutingLogic Router { get; set; }
        public EditUsersProfileBusinessLogic Interactor { get; set; }

        public EditUsersProfilePresenter(EditUsersProfileDataPassing dataPassing)
        {
            FormFields = new EditUsersProfileFormFields();
            DataPassing = dataPassing;
            Router = DataPassing as EditUsersProfileRoutingLogic;
            Interactor = DataPassing.DataStore as EditUsersProfileBusinessLogic;
            Interactor.Router = Router;
            Interactor.Presenter = this;

            Interactor.UpdateTitle();
            Interactor.UpdateSubtitle();
            Interactor.UpdateBottomButton();
            Interactor.LoadProfile();
        }

        public EditUsersProfileFormFields FormFields
        {
            get => _formFields;
            set
            {
                if (_formFields != null)
                {
                    _formFields.PropertyChanged -= FormFields_PropertyChanged;
                }
                _formFields = value;
                if (_formFields != null)
                {
                    _formFields.PropertyChanged += FormFields_PropertyChanged;
                }
                OnPropertyChanged(nameof(FormFields));
            }
        }

        private void FormFields_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(EditUsersProfileFormFields.RoleSelected))
            {
                FormatHintText();
            }
        }

        /// <summary>
        /// Keeps the role hint above the entry once a role is shown.
        /// </summary>
        public bool isTextFloated
        {
            get => _isTextFloated;
            set => SetProperty(ref _isTextFloated, value);
        }

        /// <summary>
        /// The project access choices are shown for company users.
        /// </summary>
        public bool NewUser_NewCompanyUser
        {
            get => _newUserNewCompanyUser;
            set => SetProperty(ref _newUserNewCompanyUser, value);
        }

        /// <summary>
        /// Replaces the form; the page re-watches the new one on its next appearance, so the
        /// watch is moved here as well.
        /// </summary>
        public void DisplayUserProfileInForm(EditUsersProfileFormFields form)
        {
            Interactor.UnWatchFormUpdate();
            FormFields = form;
            Interactor.WatchFormUpdate();
            FormatHintText();
            SetSelectedProjectsLabel();
        }

        public void FormatHintText()
        {
            isTextFloated = !string.IsNullOrEmpty(FormFields?.RoleSelected);
        }

        /// <summary>
        /// "3 projects", or nothing while all projects are chosen.
        /// </summary>
        public void SetSelectedProjectsLabel()
        {
            if (FormFields == null)
            {
                return;
            }

            FormFields.SelectedProjectsValue = FormFields.AllCompanyProjects
                ? string.Empty
                : string.Format(StringService.GetLocalizedString("selected_projects_count"), FormFields.ProjectUUIDList.Count);
        }

        public Command DeleteUser => new Command(async () => await Interactor.DeleteUser());

        public Command IsActiveTapped => new Command(() => Toggle(() => FormFields.IsActive = !FormFields.IsActive));

        public Command IsWebAccessTapped => new Command(() => Toggle(() => FormFields.IsWebAccess = !FormFields.IsWebAccess));

        public Command IsAddToNewProjectsTapped => new Command(() => Toggle(() => FormFields.IsAddToNewProjects = !FormFields.IsAddToNewProjects));

        public Command AllCompanyProjectsRadioButtonTapped => new Command(() => Toggle(() =>
        {
            FormFields.AllCompanyProjects = true;
            SetSelectedProjectsLabel();
        }));

        public Command SelectProjectsRadioButtonTapped => new Command(() => Interactor.NavigateToSelectProjects());

        /// <summary>
        /// Switches change only when the user may be edited.
        /// </summary>
        private void Toggle(System.Action change)
        {
            if (Interactor.IsUserEditable())
            {
                change();
            }
        }

        protected override void ExecuteBottomButtonCommand()
        {
            Interactor.Update();
        }
    }
}
