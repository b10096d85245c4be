using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.Authentication.Utility.UserRole;
using Core.DAL.DBServices;
using Core.UI.Scene.EditUsersProfile;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Services;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ManageUsers;
using SharedCode.UI.Scene.RoleDefinitions;
using SharedCode.UI.Scene.SelectProjects;
using SharedCode.UI.SyncTasks;

namespace SharedCode.UI.Scene.EditUsersProfile
{
    /// <summary>
    /// Interactor for editing another user of the company (names, role, active state, web access
    /// and projects); it is also the scene's data store.
    /// </summary>
    public class EditUsersProfileInteractor : ObservableObject, EditUsersProfileBusinessLogic, EditUsersProfileDataStore
    {
        private readonly DALServiceManager _dbwork = DALServiceManager.UISingleton();
        private PropertyChangedEventHandler _rolePickedHandler;
        private PropertyChangedEventHandler _projectsPickedHandler;

        public EditUsersProfileDisplayLogic Presenter { get; set; }
        public EditUsersProfileRoutingLogic Router { get; set; }

        /// <summary>
        /// The user being edited, as an account of the current company.
        /// </summary>
        public Account Account { get; set; }

        /// <summary>
        /// The user is a pending invitation: it has no profile yet and is updated as an
        /// invitation (as its Resend does).
        /// </summary>
        public bool PendingInvite { get; set; }

        private EditUsersProfileFormFields form => Presenter?.FormFields;

        #region Load

        /// <summary>
        /// Shows what the account carries at once, then completes e-mail, web access and projects
        /// from the company's user list.
        /// </summary>
        public async void LoadProfile()
        {
            var fields = new EditUsersProfileFormFields
            {
                FirstName = Account?.FirstName ?? "",
                LastName = Account?.LastName ?? "",
                UserName = Account?.UserName ?? "",
                Email = Account?.UserName != null && Account.UserName.Contains("@") ? Account.UserName : "",
                RoleSelected = Account?.Role,
                IsActive = Account?.IsActive ?? false
            };
            Presenter?.DisplayUserProfileInForm(fields);

            CompanyUserList users = null;
            try
            {
                users = await ManageUsersTaskManager.GetUsersForCompany(false);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }

            var user = users?.ActiveUsersList.Concat(users.InActiveUsersList).Concat(users.PendingUsersList)
                .FirstOrDefault(u => (Account?.UUID != null && u.UUID == Account.UUID)
                                     || (PendingInvite && u.PendingInvite && string.Equals(u.Email, Account?.UserName, StringComparison.OrdinalIgnoreCase))
                                     || (!string.IsNullOrEmpty(u.UserName) && string.Equals(u.UserName, Account?.UserName, StringComparison.OrdinalIgnoreCase)));
            if (user == null || form == null)
            {
                return;
            }

            form.Email = user.Email ?? form.Email;
            form.RoleSelected = string.IsNullOrEmpty(user.Role) ? form.RoleSelected : user.Role;
            form.IsActive = user.IsActive;
            form.IsWebAccess = user.IsWebAccess;
            form.IsAddToNewProjects = user.IsAddToNewProjects;
            form.ProjectUUIDList = user.Projects ?? new List<string>();
            // The cloud lists every project for a user of all projects, so the choice is "all"
            // when the list covers every company project on this device.
            var companyProjects = CompanyProjectUUIDs();
            form.AllCompanyProjects = companyProjects.Count > 0 && companyProjects.All(uuid => form.ProjectUUIDList.Contains(uuid));
            Presenter?.SetSelectedProjectsLabel();
            Presenter?.SetButtomButtonEnable(false);
        }

        private List<string> CompanyProjectUUIDs()
        {
            return (_dbwork.GetActiveProjects() ?? Enumerable.Empty<Core.DAL.DBModel.Project>())
                .Where(p => !p.IsDemo)
                .Select(p => p.UUID)
                .ToList();
        }

        #endregion

        #region Rules

        /// <summary>
        /// Only owners and admins edit users; nobody edits an owner or himself here.
        /// </summary>
        public bool IsUserEditable()
        {
            var role = Account.Current.Role?.ToLowerInvariant();
            bool isManager = role == "owner" || role == "admin";
            bool isOwner = string.Equals(form?.RoleSelected ?? Account?.Role, "owner", StringComparison.OrdinalIgnoreCase);
            bool isSelf = Account?.UUID != null && Account.UUID == Account.Current.UUID;
            return isManager && !isOwner && !isSelf;
        }

        private bool ValidateFields()
        {
            return IsUserEditable()
                && !string.IsNullOrEmpty(form?.RoleSelected)
                && (PendingInvite || (form.FirstName?.Trim().Length ?? 0) > 0 || (form.LastName?.Trim().Length ?? 0) > 0);
        }

        #endregion

        #region Save and delete

        private async Task<UserRequest> BuildRequest(bool isActive)
        {
            int roleId = 0;
            try
            {
                roleId = await new UserRoleHelper().GetRoleBasedOnString(form.RoleSelected ?? "");
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }

            return new UserRequest
            {
                Email = form.Email,
                UserName = form.UserName,
                FirstName = form.FirstName,
                LastName = form.LastName,
                RoleId = roleId,
                IsActive = isActive,
                IsWebAccess = form.IsWebAccess,
                // A user of all projects is sent as the full list that new projects join.
                IsAddToNewProjects = form.AllCompanyProjects || form.IsAddToNewProjects,
                Projects = form.AllCompanyProjects ? CompanyProjectUUIDs() : new List<string>(form.ProjectUUIDList),
                pendingInvite = PendingInvite
            };
        }

        /// <summary>
        /// Sends the names to the profile endpoint and the role, state and access to the user
        /// settings endpoint; both must succeed before the list is shown again.
        /// </summary>
        public async void Update()
        {
            if (form == null || !IsUserEditable())
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("edit_users_profile_not_editable"));
                return;
            }

            try
            {
                var names = new Account(AccountType.Cloud)
                {
                    UUID = Account?.UUID,
                    UserName = form.UserName,
                    FirstName = form.FirstName,
                    LastName = form.LastName
                };
                bool namesSaved = PendingInvite || await UpdateUserProfileTaskManager.SyncProfileInfo(names, true);
                var settingsResult = await ManageUsersTaskManager.UpdateInvite(await BuildRequest(PendingInvite || form.IsActive));

                if (namesSaved && settingsResult != null)
                {
                    Presenter?.DisplaySuccess(StringService.GetLocalizedString("profile_update_success"));
                    NavigateToManageUsersPage();
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }

            Presenter?.DisplayFailure(StringService.GetLocalizedString("all_generic_errormsg"));
        }

        /// <summary>
        /// Removes the user from the company: after confirmation the user is made inactive.
        /// </summary>
        public async Task DeleteUser()
        {
            if (form == null || !IsUserEditable())
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("edit_users_profile_not_editable"));
                return;
            }

            string name = $"{form.FirstName} {form.LastName}".Trim();
            if (!await Presenter.DisplayConfirmationAsync(null, StringService.GetLocalizedString("all_delete") + "  " + (string.IsNullOrEmpty(name) ? form.UserName : name)))
            {
                return;
            }

            try
            {
                var result = await ManageUsersTaskManager.UpdateInvite(await BuildRequest(false));
                if (result != null)
                {
                    Presenter?.DisplaySuccess(StringService.GetLocalizedString("edit_users_profile_user_removed"));
                    NavigateToManageUsersPage();
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }

            Presenter?.DisplayFailure(StringService.GetLocalizedString("all_generic_errormsg"));
        }

        #endregion

        #region Navigation

        public void PickRole()
        {
            if (IsUserEditable())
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
            _rolePickedHandler = (sender, e) =>
            {
                dataStore.PropertyChanged -= _rolePickedHandler;
                // The presenter floats the role hint when the role changes.
                form.RoleSelected = dataStore.SelectedRole;
            };
            dataStore.PropertyChanged += _rolePickedHandler;
            Router?.RouteRoleDefinitions(dataStore);
        }

        /// <summary>
        /// Every pick in the project picker updates the chosen list and its label.
        /// </summary>
        public void NavigateToSelectProjects()
        {
            if (!IsUserEditable())
            {
                return;
            }

            form.AllCompanyProjects = false;
            var dataStore = new SelectProjectsInteractor { ProjectUUIDList = new List<string>(form.ProjectUUIDList) };
            _projectsPickedHandler = (sender, e) =>
            {
                form.ProjectUUIDList = new List<string>(dataStore.ProjectUUIDList);
                Presenter?.SetSelectedProjectsLabel();
            };
            dataStore.PropertyChanged += _projectsPickedHandler;
            Router?.RouteSelectProjects(dataStore);
        }

        public void NavigateToManageUsersPage()
        {
            Router?.RouteToManageUsersPage(new ManageUsersInteractor { NavigatedFrom = "Master" });
        }

        #endregion

        #region IDetailInteractor

        public void WatchFormUpdate()
        {
            if (Presenter?.FormFields != null)
            {
                // Removing first keeps one subscription even when watched twice.
                Presenter.FormFields.PropertyChanged -= CheckAbleToSave;
                Presenter.FormFields.PropertyChanged += CheckAbleToSave;
                // The role list changes the form while this page is hidden and unwatched.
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

        public void CheckAbleToSave(object sender, PropertyChangedEventArgs e)
        {
            Presenter?.SetButtomButtonEnable(ValidateFields());
        }

        public void ChangeOptionalSettingsVisible()
        {
        }

        public void UpdateTitle()
        {
            string name = $"{Account?.FirstName} {Account?.LastName}".Trim();
            Presenter?.DisplayTitle(string.IsNullOrEmpty(name) ? StringService.GetLocalizedString("edit_users_profile_title") : name, false);
        }

        public void UpdateSubtitle()
        {
            Presenter?.DisplaySubtitle(Account.Current.CompanyName, false);
        }

        public void UpdateBottomButton()
        {
            Presenter?.DisplayButtonText(StringService.GetLocalizedString("save_text"));
            Presenter?.SetButtomButtonEnable(false);
        }

        #endregion
    }
}
