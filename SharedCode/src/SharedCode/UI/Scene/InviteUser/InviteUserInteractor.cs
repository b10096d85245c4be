/*
 * Invites an email address in two rounds. CheckForExistingEmail first sends the address with role
 * 0, and the cloud's reply code decides whether the role and access section opens or a notice is
 * shown. SaveAsync then sends the address with the chosen role and projects. It only proceeds when
 * ValidateFields passes, and that needs the role section to be open, so the check must run first.
 * _checkedEmail holds the last address that was checked. It stops repeated checks, and any edit
 * away from it resets the section. Handlers wired into the role and project pickers write their
 * choices back into the presenter's form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.Authentication.Utility.UserRole;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Extentions;
using Core.Utility.Services;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ManageUsers;
using SharedCode.UI.Scene.RoleDefinitions;
using SharedCode.UI.Scene.SelectProjects;
using SharedCode.UI.SyncTasks;

namespace SharedCode.UI.Scene.InviteUser
{
    /// <summary>
    /// Interactor for inviting a user to the company or to a project; it is also the scene's data
    /// store. The cloud answers every invitation with one of the quoted codes of GTConstant.
    /// </summary>
    public class InviteUserInteractor : ObservableObject, InviteUserBusinessLogic, InviteUserDataStore
    {
        private readonly DALServiceManager _dbwork = DALServiceManager.UISingleton();
        private PropertyChangedEventHandler _rolePickedHandler;
        private PropertyChangedEventHandler _projectsPickedHandler;
        private string _checkedEmail;

        public InviteUserDisplayLogic Presenter { get; set; }
        public InviteUserRoutingLogic Router { get; set; }

        public Project Project { get; set; }
        public string NavigatedFrom { get; set; }
        /// <summary>
        /// The presenter copies this list into its form fields when it is constructed.
        /// </summary>
        public List<string> ProjectUUIDList { get; set; } = new List<string>();

        /// <summary>
        /// The form is null until a presenter is attached. Methods that dereference it without a
        /// check run only after ValidateFields has passed.
        /// </summary>
        private InviteUserFormFields form => Presenter?.FormFields;

        public string PageNavigatedFrom()
        {
            return NavigatedFrom;
        }

        public async Task<List<string>> GetRolesList()
        {
            try
            {
                // If the helper fails or returns null, the result is an empty list, so a caller
                // never gets null.
                return await new UserRoleHelper().GetRolesList() ?? new List<string>();
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                return new List<string>();
            }
        }

        /// <summary>
        /// Projects the invitation names, from the choice on the form.
        /// </summary>
        private List<string> ChosenProjects(out bool allCompanyProjects, out bool addToNewProjects)
        {
            allCompanyProjects = false;
            addToNewProjects = false;
            // From a project, "this and current projects" sends every active project that is not a
            // demo, and otherwise sends only this project. Without a project, "all company
            // projects" sets the flag and sends an empty list. Otherwise the picked projects are
            // sent, together with the auto-add choice.
            if (Project != null)
            {
                if (form.ThisAndCurrentProjects)
                {
                    return (_dbwork.GetActiveProjects() ?? Enumerable.Empty<Project>()).Where(p => !p.IsDemo).Select(p => p.UUID).ToList();
                }
                return new List<string> { Project.UUID };
            }

            if (form.AllCompanyProjects)
            {
                allCompanyProjects = true;
                return new List<string>();
            }

            addToNewProjects = form.AutomaticallyAddToNewProjects;
            // The copy keeps later edits to the form's list out of the request.
            return new List<string>(form.ProjectUUIDList);
        }

        /// <summary>
        /// Asks the cloud about the address without a role: "0" and "1" mean the person is new to
        /// the company, so the role and access choices open; the other codes tell that the person
        /// is already there or invited, and a member of the company is given the project at once.
        /// </summary>
        public async Task CheckForExistingEmail()
        {
            var email = form?.Email?.Trim();
            // Checking the same address again is skipped, so leaving and re-entering the field
            // costs no request.
            if (string.IsNullOrEmpty(email) || email == _checkedEmail)
            {
                return;
            }

            if (!email.IsValidEmail())
            {
                Presenter.SetNotificationText(StringService.GetLocalizedString("error_invalid_email"), "error");
                Presenter.SetNotificationVisibility(true);
                Presenter.ShowRoleSection(false);
                return;
            }

            object response;
            try
            {
                // The check request sends role 0 and this project when there is one. In the
                // company-member case the shown notice treats the project as given.
                response = await InviteUserTaskManager.InviteUser(new InviteUserRequest
                {
                    Email = email,
                    RoleId = 0,
                    Projects = Project != null ? new List<string> { Project.UUID } : new List<string>()
                });
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                // A failed request falls through to the default branch, which clears _checkedEmail
                // so the same address can be checked again.
                response = null;
            }

            // The address is recorded before the switch, so every recognised code blocks a recheck
            // until the email changes.
            _checkedEmail = email;
            switch (response as string)
            {
                case GTConstant.userNotfoundRequestRole:
                case GTConstant.userFoundButNewToCompany:
                    Presenter.SetNotificationVisibility(false);
                    Presenter.ShowRoleSection(true);
                    await Presenter.LoadRoles();
                    break;
                case GTConstant.userFoundInProject:
                    ShowNotice("invite_user_already_in_project", "info");
                    break;
                case GTConstant.userFoundInCompany:
                    // When inviting from a project, a company member was given the project by this
                    // check, so success is shown instead of "already in company".
                    ShowNotice(Project != null ? "invite_user_added_to_project" : "invite_user_already_in_company", "success");
                    break;
                case GTConstant.userInviteAlreadySent:
                    ShowNotice("invite_user_invitation_already_sent", "info");
                    break;
                default:
                    _checkedEmail = null;
                    ShowNotice("all_generic_errormsg", "error");
                    break;
            }
            // The button is re-evaluated after every outcome. It stays disabled unless the role
            // section opened.
            Presenter?.SetButtomButtonEnable(ValidateFields());
        }

        private void ShowNotice(string key, string type)
        {
            Presenter.ShowRoleSection(false);
            Presenter.SetNotificationText(StringService.GetLocalizedString(key), type);
            Presenter.SetNotificationVisibility(true);
        }

        private bool ValidateFields()
        {
            // All of these must hold: a form exists, the role section is visible, the trimmed
            // email is valid and a role is chosen. There must also be a project, the all-projects
            // choice, or at least one picked project.
            return form != null
                && Presenter.IsRoleVisible()
                && (form.Email?.Trim().IsValidEmail() ?? false)
                && !string.IsNullOrEmpty(form.RoleSelected)
                && (Project != null || form.AllCompanyProjects || form.ProjectUUIDList.Count > 0);
        }

        /// <summary>
        /// Sends the invitation with role and access. "6" (invitation sent) and "2" (added to the
        /// company) end the scene.
        /// </summary>
        public async Task SaveAsync()
        {
            if (!ValidateFields())
            {
                return;
            }

            object response = null;
            try
            {
                // A failure while resolving the role is caught with the request, leaving the
                // response null and ending in the generic failure.
                int roleId = await new UserRoleHelper().GetRoleBasedOnString(form.RoleSelected);
                var projects = ChosenProjects(out bool all, out bool addToNew);
                response = await InviteUserTaskManager.InviteUser(new InviteUserRequest
                {
                    Email = form.Email.Trim(),
                    RoleId = roleId,
                    WebAccess = form.WebAccess,
                    AllCompanyProjects = all,
                    Projects = projects,
                    AddToNewProjects = addToNew
                });
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }

            switch (response as string)
            {
                case GTConstant.userInviteSent:
                    Presenter.DisplaySuccess(StringService.GetLocalizedString("invite_user_invitation_sent"));
                    // Only the two success codes leave the scene. The other codes keep the form
                    // open with a notice.
                    LeaveScene();
                    break;
                case GTConstant.UserFoundAddedToCompany:
                    Presenter.DisplaySuccess(StringService.GetLocalizedString("invite_user_added_to_company"));
                    LeaveScene();
                    break;
                case GTConstant.userInviteAlreadySent:
                    ShowNotice("invite_user_invitation_already_sent", "info");
                    break;
                case GTConstant.userFoundInProject:
                    ShowNotice("invite_user_already_in_project", "info");
                    break;
                case GTConstant.userFoundInCompany:
                    ShowNotice("invite_user_already_in_company", "info");
                    break;
                default:
                    Presenter.DisplayFailure(StringService.GetLocalizedString("all_generic_errormsg"));
                    break;
            }
        }

        /// <summary>
        /// Back to the user list when the invitation was opened from it, otherwise one step back.
        /// </summary>
        private void LeaveScene()
        {
            if (NavigatedFrom == "ManageUsers")
            {
                // The user list is opened afresh for the same project, marked as coming from
                // "Master".
                Router?.RouteToManageUsersPage(new ManageUsersInteractor { NavigatedFrom = "Master", Project = Project });
            }
            else
            {
                Router?.RouteBack();
            }
        }

        /// <summary>
        /// Leaving with an address typed asks first.
        /// </summary>
        public async Task CancelAsync()
        {
            // Leaving with an empty or blank address skips the question. Declining the question
            // keeps the page open.
            if (!string.IsNullOrWhiteSpace(form?.Email)
                && !await Presenter.DisplayConfirmationAsync(null, StringService.GetLocalizedString("invite_user_discard")))
            {
                return;
            }

            Router?.RouteBack();
        }

        public void PickRole()
        {
            // The picker opens only once the address check has shown the role section.
            if (Presenter?.IsRoleVisible() == true)
            {
                NavigateToRoleDefinitions();
            }
        }

        /// <summary>
        /// The picked role comes back through the picker's SelectedRole change.
        /// </summary>
        public void NavigateToRoleDefinitions()
        {
            var dataStore = new RoleDefinitionsInteractor { SelectedRole = form?.RoleSelected };
            // The handler is kept in a field so it can remove itself. Only the first property
            // change of the picker is taken, and the role shown on the form is then updated.
            _rolePickedHandler = (sender, e) =>
            {
                dataStore.PropertyChanged -= _rolePickedHandler;
                form.RoleSelected = dataStore.SelectedRole;
                Presenter?.FormatHintText();
            };
            dataStore.PropertyChanged += _rolePickedHandler;
            Router?.RouteRoleDefinitions(dataStore);
        }

        /// <summary>
        /// Every pick in the project picker updates the chosen list and its label.
        /// </summary>
        public void NavigateToSelectProjects()
        {
            // The picker gets a copy of the chosen list, and each change copies its list back. The
            // two lists never share one instance.
            var dataStore = new SelectProjectsInteractor { ProjectUUIDList = new List<string>(form.ProjectUUIDList) };
            _projectsPickedHandler = (sender, e) =>
            {
                // This handler stays attached, so every later change from the picker overwrites
                // the form's list.
                form.ProjectUUIDList = new List<string>(dataStore.ProjectUUIDList);
                Presenter?.SelectProjectsCheck();
            };
            dataStore.PropertyChanged += _projectsPickedHandler;
            Router?.RouteSelectProjects(dataStore);
        }

        #region IDetailInteractor

        /// <summary>
        /// The role and project pickers change the form while this page is hidden and unwatched,
        /// so the button is checked again when watching resumes.
        /// </summary>
        public void WatchFormUpdate()
        {
            if (Presenter?.FormFields != null)
            {
                // Removing before adding keeps a single subscription when watching resumes more
                // than once.
                Presenter.FormFields.PropertyChanged -= CheckAbleToSave;
                Presenter.FormFields.PropertyChanged += CheckAbleToSave;
                Presenter.SetButtomButtonEnable(ValidateFields());
            }
        }

        public void UnWatchFormUpdate()
        {
            if (Presenter?.FormFields != null)
            {
                Presenter.FormFields.PropertyChanged -= CheckAbleToSave;
            }
        }

        /// <summary>
        /// A changed address must be checked again before it can be invited.
        /// </summary>
        public void CheckAbleToSave(object sender, PropertyChangedEventArgs e)
        {
            // Editing the address away from the checked one hides the role section and the banner,
            // so ValidateFields fails until a new check runs.
            if (e.PropertyName == nameof(InviteUserFormFields.Email) && form.Email?.Trim() != _checkedEmail)
            {
                _checkedEmail = null;
                Presenter.ShowRoleSection(false);
                Presenter.SetNotificationVisibility(false);
            }
            Presenter?.SetButtomButtonEnable(ValidateFields());
        }

        public void ChangeOptionalSettingsVisible()
        {
        }

        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(StringService.GetLocalizedString("invite_user_title"), false);
        }

        public void UpdateSubtitle()
        {
            // Without a project the company name is shown.
            Presenter?.DisplaySubtitle(Project?.Name ?? Account.Current.CompanyName, false);
        }

        public void UpdateBottomButton()
        {
            Presenter?.DisplayButtonText(StringService.GetLocalizedString("invite_user_send"));
            // The button starts disabled and is enabled only through ValidateFields.
            Presenter?.SetButtomButtonEnable(false);
        }

        #endregion
    }
}
