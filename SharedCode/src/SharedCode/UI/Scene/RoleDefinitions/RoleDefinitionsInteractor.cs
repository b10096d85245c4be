/*
 * Serves the role picker: GetRolesList fetches role names from UserRoleHelper and turns each one
 * into a row with a localized description, RoleSelected marks the tapped row, stores its name and
 * routes back, and CancelAsync only routes back. The presenter sets Presenter and Router before
 * any of these run, and every call on them uses null-conditional access. The opener seeds
 * SelectedRole before the page opens, which is how the current role comes back marked, and reads
 * it again after the page closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Core.Authentication.Utility.UserRole;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Services;
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.RoleDefinitions
{
    /// <summary>
    /// Business logic and data store of the role picker. The opener watches SelectedRole, which
    /// raises a change when a role is picked.
    /// </summary>
    public class RoleDefinitionsInteractor : ObservableObject, RoleDefinitionsBusinessLogic, RoleDefinitionsDataStore
    {
        /// <summary>
        /// Backing field for SelectedRole; it stays null until the opener or a pick sets it.
        /// </summary>
        private string _selectedRole;

        public RoleDefinitionsDisplayLogic Presenter { get; set; }
        public RoleDefinitionsRoutingLogic Router { get; set; }

        public string SelectedRole
        {
            get => _selectedRole;
            set
            {
                _selectedRole = value;
                OnPropertyChanged(nameof(SelectedRole));
            }
        }

        public async Task CancelAsync()
        {
            Router?.RouteBack();
            // Awaits an already completed task only so the method fits its Task-returning
            // signature.
            await Task.CompletedTask;
        }

        /// <summary>
        /// The roles a user can be given (the owner role is never offered), each with its
        /// description, the already chosen one marked.
        /// </summary>
        public async Task<ObservableCollection<RoleDefinitionsFields>> GetRolesList()
        {
            var items = new ObservableCollection<RoleDefinitionsFields>();
            List<string> roles = null;
            try
            {
                // A failed fetch is logged and then handled like an empty list below.
                roles = await new UserRoleHelper().GetRolesList();
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }

            // A null list (the fetch threw) and an empty list both end here: the failure message
            // is shown and an empty collection is returned, so the page shows no rows.
            if (roles == null || roles.Count == 0)
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("role_definitions_load_failed"));
                return items;
            }

            var preSelected = RolePreSelected();
            foreach (var role in roles)
            {
                // The description key is "role_definition_" plus the lowercased name, so a role
                // "Admin" reads the key "role_definition_admin". The preselected role is matched
                // ignoring case.
                items.Add(new RoleDefinitionsFields
                {
                    RoleName = role,
                    RoleDescription = StringService.GetLocalizedString("role_definition_" + role?.ToLowerInvariant()),
                    IsSelected = string.Equals(role, preSelected, StringComparison.OrdinalIgnoreCase)
                });
            }
            return items;
        }

        public void RoleSelected(string selectedRoleName)
        {
            if (string.IsNullOrEmpty(selectedRoleName))
            {
                return;
            }

            // Marks exactly one row, the one whose name matches ignoring case, in the presenter's
            // bound collection, so the list is updated before the page closes.
            if (Presenter?.RoleDefinitionItems != null)
            {
                foreach (var item in Presenter.RoleDefinitionItems)
                {
                    item.IsSelected = string.Equals(item.RoleName, selectedRoleName, StringComparison.OrdinalIgnoreCase);
                }
            }

            // Setting the property raises the change the opener watches, and this happens before
            // routing back.
            SelectedRole = selectedRoleName;
            Router?.RouteBack();
        }

        public string RolePreSelected()
        {
            return SelectedRole;
        }

        #region IDetailInteractor
        public void WatchFormUpdate()
        {
        }

        public void UnWatchFormUpdate()
        {
        }

        public void ChangeOptionalSettingsVisible()
        {
        }

        /// <summary>
        /// The title is the only header text this scene sets; the other IDetailInteractor members
        /// do nothing here.
        /// </summary>
        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(StringService.GetLocalizedString("role_definitions_title"), false);
        }

        public void UpdateSubtitle()
        {
        }

        public void UpdateBottomButton()
        {
        }
        #endregion
    }
}
