/*
 * Holds the invitation form and the visual state that the interactor drives: whether the role
 * section shows, and the banner's text, colour and visibility. The constructor attaches itself to
 * the interactor and seeds the form's project list from the data store before the title, subtitle
 * and button are set. Tap commands flip form flags or hand work to the interactor.
 * SelectProjectsCheck and SetSelectedProjectsLabel keep the project choices and their label
 * consistent.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Utility.Services;
using SharedCode.UI.Models;
using Xamarin.Forms;
using Core.Utility;

namespace SharedCode.UI.Scene.InviteUser
{
    /// <summary>
    /// Presenter for the invitation form: the role and access sections open once the address is
    /// known to be new, and a banner tells the result of the address check.
    /// </summary>
    public class InviteUserPresenter : PresenterBase, InviteUserDisplayLogic
    {
        private InviteUserFormFields _formFields = new InviteUserFormFields();
        private bool _newUser;
        private bool _isTextFloated;
        private string _notificationText;
        private bool _isNotificationLabelVisible;
        /// <summary>
        /// The banner starts out in the blue that is also used for info notices.
        /// </summary>
        private string _notificationTextColor = "#1589FF";

        public InviteUserDataPassing DataPassing { get; set; }
        public InviteUserRoutingLogic Router { get; set; }
        public InviteUserBusinessLogic Interactor { get; set; }
        public InviteUserDataStore DataStore { get; set; }

        /// <summary>
        /// Role names offered by the role picker, loaded once.
        /// </summary>
        public List<string> Roles { get; private set; } = new List<string>();

        public InviteUserPresenter(InviteUserDataPassing dataPassing)
        {
            DataPassing = dataPassing;
            Router = DataPassing as InviteUserRoutingLogic;
            DataStore = DataPassing.DataStore;
            Interactor = DataStore as InviteUserBusinessLogic;
            Interactor.Router = Router;
            Interactor.Presenter = this;

            // A null list from the data store becomes an empty one, because the interactor counts
            // and copies this list without a null check.
            FormFields.ProjectUUIDList = DataStore.ProjectUUIDList ?? new List<string>();
            Interactor.UpdateTitle();
            Interactor.UpdateSubtitle();
            Interactor.UpdateBottomButton();
        }

        public InviteUserFormFields FormFields
        {
            get => _formFields;
            set
            {
                _formFields = value;
                OnPropertyChanged(nameof(FormFields));
            }
        }

        /// <summary>
        /// True once the address belongs to someone new to the company.
        /// </summary>
        public bool NewUser
        {
            get => _newUser;
            set
            {
                SetProperty(ref _newUser, value);
                // The two derived flags read NewUser, so their bindings are refreshed on every
                // change of it.
                OnPropertyChanged(nameof(NewUser_NewProjectUser));
                OnPropertyChanged(nameof(NewUser_NewCompanyUser));
            }
        }

        /// <summary>
        /// Project choices when inviting from a project.
        /// </summary>
        public bool NewUser_NewProjectUser => NewUser && DataStore.Project != null;

        /// <summary>
        /// Company choices when inviting from the user list of the company.
        /// </summary>
        public bool NewUser_NewCompanyUser => NewUser && DataStore.Project == null;

        public bool isTextFloated
        {
            get => _isTextFloated;
            set => SetProperty(ref _isTextFloated, value);
        }

        public string NotificationText
        {
            get => _notificationText;
            set => SetProperty(ref _notificationText, value);
        }

        public bool IsNotificationLabelVisible
        {
            get => _isNotificationLabelVisible;
            set => SetProperty(ref _isNotificationLabelVisible, value);
        }

        /// <summary>
        /// Hex colour of the banner: red for errors, green for success, blue otherwise.
        /// </summary>
        public string NotificationTextColor
        {
            get => _notificationTextColor;
            set => SetProperty(ref _notificationTextColor, value);
        }

        public void CheckForExistingEmail()
        {
            // The task is not awaited, so the command returns before the cloud answers.
            _ = Interactor.CheckForExistingEmail();
        }

        public void ShowRoleSection(bool isRoleVisible)
        {
            // The role section is visible exactly when NewUser is true, and ValidateFields relies
            // on that.
            NewUser = isRoleVisible;
        }

        public bool IsRoleVisible()
        {
            return NewUser;
        }

        public void SetNotificationText(string text, string type)
        {
            NotificationText = text;
            switch (type)
            {
                case "error":
                    // Any type other than "error" or "success", including "info", gets the default
                    // blue.
                    NotificationTextColor = "#D32F2F";
                    break;
                case "success":
                    NotificationTextColor = "#388E3C";
                    break;
                default:
                    NotificationTextColor = "#1589FF";
                    break;
            }
        }

        public void SetNotificationVisibility(bool isVisible)
        {
            IsNotificationLabelVisible = isVisible;
        }

        public async Task LoadRoles()
        {
            // An empty result leaves Roles empty, so the next call asks again. This includes the
            // empty list the interactor returns on failure.
            if (Roles.Count == 0)
            {
                Roles = await Interactor.GetRolesList();
            }
        }

        public void FormatHintText()
        {
            // The hint floats above the field whenever a role is chosen.
            isTextFloated = !string.IsNullOrEmpty(FormFields.RoleSelected);
        }

        /// <summary>
        /// Keeps the project options consistent after a pick: "select projects" with nothing
        /// picked falls back to all projects; the label shows the count.
        /// </summary>
        public void SelectProjectsCheck()
        {
            // For example, if the picker returns with nothing picked, "select projects" becomes
            // "all company projects". The interactor then sends the flag instead of an empty list.
            if (FormFields.SelectProjects && FormFields.ProjectUUIDList.Count == 0)
            {
                FormFields.SelectProjects = false;
                FormFields.AllCompanyProjects = true;
            }
            SetSelectedProjectsLabel();
        }

        public void SetSelectedProjectsLabel()
        {
            // With 3 picked projects the label is the localized count format filled with 3.
            // Otherwise it is empty.
            FormFields.SelectedProjectsValue = FormFields.SelectProjects && FormFields.ProjectUUIDList.Count > 0
                ? string.Format(StringService.GetLocalizedString("selected_projects_count"), FormFields.ProjectUUIDList.Count)
                : string.Empty;
        }

        /// <summary>
        /// Choosing all projects forgets the picked ones.
        /// </summary>
        public void SelectProjectClearSetLabel()
        {
            // A new list replaces the picked one, so the picker's copy is not touched.
            FormFields.ProjectUUIDList = new List<string>();
            FormFields.SelectProjects = false;
            FormFields.AllCompanyProjects = true;
            SetSelectedProjectsLabel();
        }

        public Command CancelCommand => new Command(async () => await Interactor.CancelAsync());

        public Command ThisProjectOnlyRadioButtonTapped => new Command(() =>
        {
            // The two project-scope options are kept mutually exclusive by setting both flags on
            // each tap.
            FormFields.ThisProjectOnly = true;
            FormFields.ThisAndCurrentProjects = false;
        });

        public Command ThisAndCurrentProjectsRadioButtonTapped => new Command(() =>
        {
            FormFields.ThisProjectOnly = false;
            FormFields.ThisAndCurrentProjects = true;
        });

        public Command AllCompanyProjectsRadioButtonTapped => new Command(() => SelectProjectClearSetLabel());

        public Command SelectProjectsRadioButtonTapped => new Command(() =>
        {
            FormFields.AllCompanyProjects = false;
            FormFields.SelectProjects = true;
            // The picker opens after the flags are set, so SelectProjectsCheck sees "select
            // projects" on return.
            Interactor.NavigateToSelectProjects();
        });

        public Command AutomaticallyAddToNewProjectsTapped => new Command(() => FormFields.AutomaticallyAddToNewProjects = !FormFields.AutomaticallyAddToNewProjects);

        public Command WebAccessTapped => new Command(() => FormFields.WebAccess = !FormFields.WebAccess);

        protected override async void ExecuteBottomButtonCommand()
        {
            await Interactor.SaveAsync();
        }
    }
}
