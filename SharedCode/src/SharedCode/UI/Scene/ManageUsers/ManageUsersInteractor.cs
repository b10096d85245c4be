/*
 * Loads the company's users from the cloud, groups them for the list and carries out actions on
 * the rows. GetUserList does the fetching and caches the company lists plus a set of keys for the
 * users of the opened project. Search and BuildGroups rebuild the grouped rows from that cache
 * only, so nothing shows on a search until a fetch has succeeded. Row actions build a UserRequest
 * from the cached user, change one part and send it; invitation changes reload the list through
 * the presenter, while a project-access switch updates its row in place. WatchFormUpdate hooks the
 * filter form so that typing filters the list again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Services;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.EditUsersProfile;
using SharedCode.UI.Scene.InviteUser;
using SharedCode.UI.SyncTasks;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ManageUsers
{
    /// <summary>
    /// Business logic and data store of user management. Without a Project it lists the
    /// company's users; with one it also shows and switches each user's access to that project.
    /// </summary>
    public class ManageUsersInteractor : ObservableObject, ManageUsersBusinessLogic, ManageUsersDataStore
    {
        /// <summary>
        /// The last lists fetched from the cloud, kept so a search needs no new request.
        /// </summary>
        private CompanyUserList _companyUsers;
        /// <summary>
        /// Keys built by UserKey for everyone on the opened project. They are compared without
        /// regard to case and cleared on every fetch.
        /// </summary>
        private HashSet<string> _projectUserKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public ManageUsersInteractor()
        {
        }

        public ManageUsersRoutingLogic Router { get; set; }
        public ManageUsersDisplayLogic Presenter { get; set; }
        public string NavigatedFrom { get; set; }
        public Project Project { get; set; }

        public async Task CancelAsync()
        {
            Router?.RouteBack();
            await Task.CompletedTask;
        }

        public string PageNavigatedFrom()
        {
            return NavigatedFrom;
        }

        /// <summary>
        /// Fetches the users (and, for a project, who sees it) and returns them grouped as
        /// pending, active and inactive, filtered by the search text.
        /// </summary>
        public async Task<List<ManageUsersList>> GetUserList()
        {
            // The cache is overwritten before the null check, so after a failed fetch Search also
            // does nothing.
            _companyUsers = await ManageUsersTaskManager.GetUsersForCompany();
            if (_companyUsers == null)
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("manage_users_load_failed"));
                return new List<ManageUsersList>();
            }

            // Keys are cleared before the project fetch, so if that fetch fails every user shows
            // without access.
            _projectUserKeys.Clear();
            if (Project != null)
            {
                var projectUsers = await ManageUsersTaskManager.GetUsersForProject(Project.UUID, false);
                if (projectUsers != null)
                {
                    // Pending, active and inactive project users all count as having access.
                    foreach (var user in projectUsers.PendingUsersList.Concat(projectUsers.ActiveUsersList).Concat(projectUsers.InActiveUsersList))
                    {
                        _projectUserKeys.Add(UserKey(user));
                    }
                }
            }

            return BuildGroups();
        }

        public void Search()
        {
            if (_companyUsers == null)
            {
                return;
            }
            Presenter?.SetListView(BuildGroups());
        }

        private List<ManageUsersList> BuildGroups()
        {
            // The search text is read from the presenter on each rebuild; what a null text matches
            // is left to Matches.
            var searchText = Presenter?.FilterFormFileds?.SearchText;
            var groups = new List<ManageUsersList>();
            // The order of these calls fixes the order of the groups on screen: pending, active,
            // inactive.
            AddGroup(groups, "manage_users_pending", _companyUsers.PendingUsersList, searchText);
            AddGroup(groups, "manage_users_active", _companyUsers.ActiveUsersList, searchText);
            AddGroup(groups, "manage_users_inactive", _companyUsers.InActiveUsersList, searchText);
            return groups;
        }

        private void AddGroup(List<ManageUsersList> groups, string headingKey, List<CompanyUser> users, string searchText)
        {
            // A null list counts as empty. Each row starts with HasProjectAccess equal to
            // ProjectAccessOnServer, the pair that UpdateProjectAccess compares later. Rows are
            // sorted by full name, ignoring case.
            var rows = (users ?? new List<CompanyUser>())
                .Select(user =>
                {
                    var hasAccess = Project != null && _projectUserKeys.Contains(UserKey(user));
                    return new ManageUsersFields(user)
                    {
                        IsProjectAccessVisible = Project != null,
                        HasProjectAccess = hasAccess,
                        ProjectAccessOnServer = hasAccess
                    };
                })
                .Where(row => row.Matches(searchText))
                .OrderBy(row => row.FullName, StringComparer.OrdinalIgnoreCase)
                .ToList();

            // Empty groups are left out so no heading stands alone.
            if (rows.Count > 0)
            {
                groups.Add(new ManageUsersList(StringService.GetLocalizedString(headingKey), rows));
            }
        }

        /// <summary>
        /// Members are known by user name, pending invitations only by e-mail.
        /// </summary>
        private static string UserKey(CompanyUser user)
        {
            // The prefixes keep the two kinds apart, e.g. user name "ann" gives "user:ann", while
            // an invitation with no user name gives "mail:" followed by its e-mail.
            return string.IsNullOrEmpty(user.UserName) ? "mail:" + user.Email : "user:" + user.UserName;
        }

        public void ClickOnMore(ManageUsersFields user)
        {
            if (user == null)
            {
                return;
            }

            var menuItems = new List<ImageMenuItem>
            {
                new ImageMenuItem
                {
                    Image = "all_editicongrey.png",
                    Title = StringService.GetLocalizedString("all_edit"),
                    Command = new Command(() => Edit(user))
                }
            };

            // Only pending invitations get the resend and delete entries; the resend entry has no
            // image.
            if (user.PendingInvite)
            {
                menuItems.Add(new ImageMenuItem
                {
                    Title = StringService.GetLocalizedString("manage_users_resend_invitation"),
                    Command = new Command(async () => await UpdateInvitationAsync(user, true))
                });
                menuItems.Add(new ImageMenuItem
                {
                    Image = "all_deletegreyicon.png",
                    Title = StringService.GetLocalizedString("manage_users_delete_invitation"),
                    Command = new Command(async () => await UpdateInvitationAsync(user, false))
                });
            }

            Presenter?.DisplayMoreMenu(user.FullName, menuItems);
        }

        /// <summary>
        /// Resends a pending invitation with its settings, or deletes it (keep = false).
        /// </summary>
        private async Task UpdateInvitationAsync(ManageUsersFields user, bool keep)
        {
            // Only deletion asks for confirmation; a resend is sent straight away.
            if (!keep)
            {
                var confirmed = await Presenter.DisplayConfirmationAsync(
                    StringService.GetLocalizedString("manage_users_delete_invitation"), user.Email);
                if (!confirmed)
                {
                    return;
                }
            }

            var request = CreateRequest(user);
            // One call either resends or deletes: IsActive carries keep, and pendingInvite is
            // always true.
            request.IsActive = keep;
            request.pendingInvite = true;

            try
            {
                var result = await ManageUsersTaskManager.UpdateInvite(request);
                // A null result is treated as a failure, like an exception; both paths end without
                // reloading.
                if (result == null)
                {
                    Presenter?.DisplayFailure(StringService.GetLocalizedString("all_generic_errormsg"));
                    return;
                }

                Presenter?.DisplaySuccess(keep
                    ? StringService.GetLocalizedString("manage_users_invitation_resent")
                    : StringService.GetLocalizedString("manage_users_invitation_deleted"));
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                Presenter?.DisplayFailure(StringService.GetLocalizedString("all_generic_errormsg"));
                return;
            }

            // The list is reloaded through the presenter only after the server accepted the
            // change.
            await Presenter.GetUserList();
        }

        public void Edit(ManageUsersFields user)
        {
            if (user?.User == null)
            {
                return;
            }

            // The account's company entry whose UUID matches the current company, ignoring case;
            // if there is none, one is built from the current company's UUID and name.
            var company = Account.Current.PlatformUsers?.FirstOrDefault(p =>
                string.Equals(p.PlatformUsers_Company?.UUID, Account.Current.CompanyUUID, StringComparison.OrdinalIgnoreCase))?.PlatformUsers_Company
                ?? new PlatformUsersCompany { UUID = Account.Current.CompanyUUID, Name = Account.Current.CompanyName };

            // The edit scene receives the user as an account of this company with the role and
            // state the list shows.
            var account = new Account(AccountType.Cloud)
            {
                UUID = user.User.UUID,
                UserName = string.IsNullOrEmpty(user.User.UserName) ? user.User.Email : user.User.UserName,
                FirstName = user.User.FirstName,
                LastName = user.User.LastName,
                CompanyUUID = company.UUID,
                PlatformUsers = new List<PlatformUsers>
                {
                    new PlatformUsers
                    {
                        // The same role string fills both role slots, and the active state is
                        // copied from the row, as the list shows them.
                        PlatformUsers_Company = company,
                        IsActive = user.User.IsActive,
                        Roles = new PlatformUsersRoles
                        {
                            SmartRockRole = new PlatformUsersRole { RoleString = user.User.Role },
                            SmartConcreteRole = new PlatformUsersRole { RoleString = user.User.Role }
                        }
                    }
                }
            };

            // PendingInvite is passed along with the account to the edit scene.
            EditUsersProfileDataStore nextDataStore = new EditUsersProfileInteractor
            {
                Account = account,
                PendingInvite = user.PendingInvite
            };
            Router?.RouteToEditUsersProfile(nextDataStore);
        }

        public void RouteToAddUser()
        {
            InviteUserDataStore nextDataStore = new InviteUserInteractor
            {
                Project = Project,
                NavigatedFrom = "ManageUsers",
                // Inviting from a project's users preselects that project.
                ProjectUUIDList = Project != null ? new List<string> { Project.UUID } : new List<string>()
            };
            Router?.RouteToUserInvitationPage(nextDataStore);
        }

        /// <summary>
        /// Gives or takes the opened project in the user's project list. A switch that already
        /// matches the cloud sends nothing; a failed update turns the switch back.
        /// </summary>
        public async Task UpdateProjectAccess(ManageUsersFields user, bool projectAccess)
        {
            // Nothing is sent when no project is open, the row has no user, or the switch already
            // matches the last known server state, e.g. switching on a user who is already on the
            // project.
            if (Project == null || user?.User == null || user.ProjectAccessOnServer == projectAccess)
            {
                return;
            }

            // A copy is edited so the user's own list stays as it is until the server accepts. Any
            // entry for this project is removed first, ignoring case, so granting access never
            // adds a duplicate.
            var projects = new List<string>(user.Projects);
            projects.RemoveAll(uuid => string.Equals(uuid, Project.UUID, StringComparison.OrdinalIgnoreCase));
            if (projectAccess)
            {
                projects.Add(Project.UUID);
            }

            var request = CreateRequest(user);
            request.Projects = projects;

            // The switches are locked for the whole request and unlocked in finally, whatever the
            // outcome.
            Presenter?.AllowSwitchProjectAccess(false);
            try
            {
                var result = await ManageUsersTaskManager.UpdateProjectAccess(request);
                if (result != null)
                {
                    // On success both the server state and the user's project list take the new
                    // values, so the next switch compares against them.
                    user.ProjectAccessOnServer = projectAccess;
                    user.User.Projects = projects;
                    Presenter?.DisplaySuccess(projectAccess
                        ? StringService.GetLocalizedString("manage_users_access_granted")
                        : StringService.GetLocalizedString("manage_users_access_revoked"));
                }
                else
                {
                    // Resetting HasProjectAccess to the server state turns the switch back.
                    user.HasProjectAccess = user.ProjectAccessOnServer;
                    Presenter?.DisplayFailure(StringService.GetLocalizedString("all_generic_errormsg"));
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                user.HasProjectAccess = user.ProjectAccessOnServer;
                Presenter?.DisplayFailure(StringService.GetLocalizedString("all_generic_errormsg"));
            }
            finally
            {
                Presenter?.AllowSwitchProjectAccess(true);
            }
        }

        /// <summary>
        /// The user's current settings as a request; callers change what they update.
        /// </summary>
        private static UserRequest CreateRequest(ManageUsersFields user)
        {
            // Every field is copied from the cached user, so an update also sends the values it
            // does not change.
            return new UserRequest
            {
                Email = user.User.Email,
                UserName = user.User.UserName,
                FirstName = user.User.FirstName,
                LastName = user.User.LastName,
                IsActive = user.User.IsActive,
                IsWebAccess = user.User.IsWebAccess,
                IsAddToNewProjects = user.User.IsAddToNewProjects,
                Projects = user.User.Projects,
                pendingInvite = user.User.PendingInvite
            };
        }

        #region IDetailInteractor
        public void WatchFormUpdate()
        {
            // Needs Presenter to be set, and must be paired with UnWatchFormUpdate, or the form
            // keeps calling Search on this interactor.
            Presenter.FilterFormFileds.PropertyChanged += FilterChanged;
        }

        public void UnWatchFormUpdate()
        {
            Presenter.FilterFormFileds.PropertyChanged -= FilterChanged;
        }

        private void FilterChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Search();
        }

        public void ChangeOptionalSettingsVisible()
        {
        }

        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(StringService.GetLocalizedString("all_manage_users"), false);
        }

        public void UpdateSubtitle()
        {
            // When a project is open, its name takes the place of the company name.
            var subtitle = Project != null ? Project.Name : Account.Current.CompanyName;
            if (!string.IsNullOrEmpty(subtitle))
            {
                Presenter?.DisplaySubtitle(subtitle, false);
            }
        }

        public void UpdateBottomButton()
        {
            Presenter?.DisplayButtonText(StringService.GetLocalizedString("manage_users_invite_user"));
            // Inviting is always enabled; no permission is checked here.
            Presenter?.SetButtomButtonEnable(true);
        }
        #endregion
    }
}
