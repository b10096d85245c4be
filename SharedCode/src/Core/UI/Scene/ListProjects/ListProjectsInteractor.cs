/*
 * Holds the project list state behind the projects screen and turns user actions into store calls,
 * presenter updates and routes. LoadData reads the active projects from the local store into
 * Projects, and Search filters them into the presenter's list. The client tab instead filters the
 * cached _clients, which RefreshClientsProjects fetches. Database notifications, heartbeat
 * messages, filter edits and account changes each re-run part of this display path, and each Watch
 * or Subscribe method has an Un counterpart that detaches it. The presenter sets Presenter and
 * Router before any of these calls, and most methods return quietly while Presenter is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.DAL.JsonModel;
using Core.UI.Scene.ListSections;
using Core.UI.Scene.NewProject;
using Core.UI.SyncTasks;
using Core.UI.Utility;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.DialogUtil;
using Core.Utility.Properties;
using Realms;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.EditProfile;
using SharedCode.UI.Scene.ManageUsers;
using SharedCode.UI.Utility;
using SmartRock.SyncTasks;
using Xamarin.Forms;

namespace Core.UI.Scene.ListProjects
{
    /// <summary>
    /// Interactor of the projects screen: the user's own projects (tab 0) and the projects of the
    /// producer's clients (tab 1), with search, the "more" menu, and the start of the sections
    /// list of a tapped project.
    /// </summary>
    public class ListProjectsInteractor : ListProjectsBusinessLogic, ListProjectsDataStore
    {
        #region variables
        /// <summary>
        /// The one store service used here for reads, read marks, deletion and archiving.
        /// </summary>
        private readonly DALServiceManager _dbwork = DALServiceManager.UISingleton();
        /// <summary>
        /// Token of the live query subscription; disposing it stops the automatic reloads.
        /// </summary>
        private IDisposable _dbSubscription;
        /// <summary>
        /// Last fetched client companies with their projects, with the user's own company already
        /// removed. It starts empty, so the client tab shows nothing until a refresh.
        /// </summary>
        private List<ProducerClientResponse> _clients = new List<ProducerClientResponse>();
        #endregion

        #region VIP
        public ListProjectsRoutingLogic Router { get; set; }
        public ListProjectsDisplayLogic Presenter { get; set; }
        #endregion

        #region DataStore
        /// <summary>
        /// Snapshot of active projects taken by LoadData. Search filters this list and never
        /// queries the store itself.
        /// </summary>
        public IEnumerable<Project> Projects { get; private set; } = new List<Project>();
        /// <summary>
        /// Selection mode is passed on to the sections screen and changes the title and the add
        /// button.
        /// </summary>
        public OpenType OpenFor { get; set; } = OpenType.List;
        public Gradient Gradient { get; set; }
        public string NavigatedFrom { get; set; }
        #endregion

        #region Load and display
        public void LoadData()
        {
            // A null store result becomes an empty list, so Search runs without a check.
            Projects = _dbwork.GetActiveProjects()?.ToList() ?? new List<Project>();
            Search();
        }

        /// <summary>
        /// Shows the projects whose name holds the search text (any case); an empty text shows all.
        /// The client tab searches the client projects the same way, grouped by company.
        /// </summary>
        public void Search(bool clientProjects = false)
        {
            if (Presenter == null)
            {
                return;
            }

            if (clientProjects)
            {
                DisplayClientProjects();
                return;
            }

            var searchText = Presenter.ProjectsFilterField?.SearchText;
            // Deleted projects are dropped here too. For example, the search text "bridge" keeps
            // "Old Bridge Rd" but not "Harbour".
            var projects = Projects.Where(project => !project.IsDeleted && Matches(project, searchText)).ToList();
            DataListHelper<Project, DisplayedProject>.DisplayItems(projects, Presenter.AllItems);
            // After the list is filled, every shown row recomputes its displayed values.
            RefreshDateUpdate();
            // An empty result hides the list, whether the store is empty or the search matched
            // nothing.
            Presenter.SetListVisable(projects.Any());
        }

        /// <summary>
        /// The search text is trimmed before comparing. A null name counts as empty, so it matches
        /// only a blank search. For example, " road " becomes "road" and matches "Main Road".
        /// </summary>
        private static bool Matches(Project project, string searchText)
        {
            return string.IsNullOrWhiteSpace(searchText)
                || (project.Name ?? string.Empty).IndexOf(searchText.Trim(), StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void DisplayClientProjects()
        {
            var searchText = Presenter.ClientsFilterField?.SearchText;
            var rows = new List<DisplayedProject>();
            // Clients without a company name or a project list are skipped, since rows are grouped
            // by that name.
            foreach (var client in _clients.Where(c => c?.Company != null && !string.IsNullOrEmpty(c.Company.Name) && c.Projects != null))
            {
                foreach (var project in client.Projects.Where(p => p != null && !p.IsDeleted && Matches(p, searchText)))
                {
                    // A local copy of a project with the same UUID is preferred over the copy in
                    // the client response.
                    var row = new DisplayedProject { DBEntity = _dbwork.GetProjectByUUID(project.UUID) ?? project, Company = client.Company.Name };
                    row.SetDisplayedValues();
                    rows.Add(row);
                }
            }
            // Groups keep the order in which companies first appear in _clients.
            Presenter.GroupedProjects = rows.GroupBy(row => row.Company).ToList();
            Presenter.SetClientListVisable(rows.Any());
        }

        public async Task RefreshClientsProjects()
        {
            // A null answer from the fetch leaves an empty client list.
            var clients = await GetProjectsUsingApprovedMixTaskManager.GetProjectsUsingApprovedMix(_dbwork);
            // Clients whose company name exactly equals the current account's company name are
            // left out, as are clients without a name.
            _clients = clients?
                .Where(client => client.Company != null && !string.IsNullOrEmpty(client.Company.Name) && !client.Company.Name.Equals(Account.Current.CompanyName))
                .ToList() ?? new List<ProducerClientResponse>();
            // The redisplay updates bound values, so it is posted to the main thread.
            Device.BeginInvokeOnMainThread(() => Search(true));
        }

        public void UpdateActiveTab(int index)
        {
            if (Presenter == null)
            {
                return;
            }
            Presenter.ActiveTab = index;
            // Tab 1 is the client tab. The cached clients show at once and a refresh then replaces
            // them. The refresh is not awaited, so switching tabs is not held up.
            if (index == 1)
            {
                Search(true);
                RefreshClientsProjects();
            }
            else
            {
                Search();
            }
        }

        /// <summary>
        /// Recomputes each shown row's values in place. It runs after a search and on every
        /// heartbeat.
        /// </summary>
        public void RefreshDateUpdate()
        {
            if (Presenter?.AllItems == null)
            {
                return;
            }
            foreach (var item in Presenter.AllItems)
            {
                item.SetDisplayedValues();
            }
        }

        /// <summary>
        /// Syncs with the cloud, then shows what the store holds, also when the sync failed.
        /// </summary>
        public async Task RefreshDataAsync()
        {
            // Logged-out users skip the cloud sync but still reload from the store.
            if (!AppProperties.Instance().IsLoggedOut)
            {
                try
                {
                    await SyncCloudTaskManager.SyncProjects(true);
                }
                catch (Exception e)
                {
                    // A failed sync still shows what the store holds.
                    Logger.Debug(e);
                }
            }
            // The load is posted to the main thread and not awaited, so the client refresh below
            // may start before it runs.
            Device.BeginInvokeOnMainThread(LoadData);
            // Client projects are refetched only while their tab is active.
            if (Presenter != null && Presenter.ActiveTab == 1)
            {
                await RefreshClientsProjects();
            }
        }

        public void MarkRead()
        {
            // Projects are marked read when they are opened (ClickOnItem).
        }
        #endregion

        #region Subscriptions
        public void SubscriptDBUpdate()
        {
            // Any earlier token is disposed first, so repeated calls leave one subscription. Every
            // change to the active projects result reloads the whole list.
            UnsubscripbDBUpdate();
            _dbSubscription = _dbwork.GetActiveProjectsResult()?.SubscribeForNotifications((sender, changes, error) => LoadData());
        }

        public void UnsubscripbDBUpdate()
        {
            _dbSubscription?.Dispose();
            _dbSubscription = null;
        }

        public void SubscriptHeartBeat()
        {
            // Each heartbeat recomputes row values on the main thread without reloading from the
            // store. Unsubscribe must use the same sender type and message name.
            MessagingCenter.Subscribe<HeartBeat>(this, "application_heartbeated", args => Device.BeginInvokeOnMainThread(RefreshDateUpdate));
        }

        public void UnsubscriptHeartBeat()
        {
            MessagingCenter.Unsubscribe<HeartBeat>(this, "application_heartbeated");
        }

        public void WatchFilterFormUpdate()
        {
            // Handlers are detached first, so repeated calls never attach them twice. Any property
            // change on a filter field re-runs the search of its own tab.
            UnWatchFilterFormUpdate();
            if (Presenter?.ProjectsFilterField != null)
            {
                Presenter.ProjectsFilterField.PropertyChanged += ProjectsFilterField_PropertyChanged;
            }
            if (Presenter?.ClientsFilterField != null)
            {
                Presenter.ClientsFilterField.PropertyChanged += ClientsFilterField_PropertyChanged;
            }
        }

        public void UnWatchFilterFormUpdate()
        {
            if (Presenter?.ProjectsFilterField != null)
            {
                Presenter.ProjectsFilterField.PropertyChanged -= ProjectsFilterField_PropertyChanged;
            }
            if (Presenter?.ClientsFilterField != null)
            {
                Presenter.ClientsFilterField.PropertyChanged -= ClientsFilterField_PropertyChanged;
            }
        }

        private void ProjectsFilterField_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Search();
        }

        private void ClientsFilterField_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Search(true);
        }

        public void WatchAccountChanged()
        {
            // Removing first keeps a single handler on the current account.
            UnWatchAccountChanged();
            Account.Current.PropertyChanged += Account_PropertyChanged;
        }

        public void UnWatchAccountChanged()
        {
            Account.Current.PropertyChanged -= Account_PropertyChanged;
        }

        /// <summary>
        /// A login, logout or company switch changes which projects and buttons apply.
        /// </summary>
        private void Account_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Every step runs on the main thread because each one updates bound presenter values.
            // The title and button depend on login state and the subtitle on the company name.
            Device.BeginInvokeOnMainThread(() =>
            {
                UpdateTitle();
                UpdateSubtitle();
                UpdateBottomButton();
                LoadData();
            });
        }
        #endregion

        #region IInteractor
        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(OpenFor == OpenType.Selection
                ? StringService.GetLocalizedString("select_projects_text")
                : StringService.GetLocalizedString("active_projects_title"), true);
        }

        public void UpdateSubtitle()
        {
            var account = Account.Current;
            // Guests get an empty subtitle, and a null company name also gives an empty one.
            Presenter?.DisplaySubtitle(account.IsAnonymous ? string.Empty : account.CompanyName ?? string.Empty);
        }

        public void UpdateBottomButton()
        {
            if (Presenter == null)
            {
                return;
            }
            Presenter.DisplayButtonText(StringService.GetLocalizedString("active_projects_new"));
            // Adding is enabled only for a logged-in user outside selection mode.
            Presenter.SetButtomButtonEnable(!AppProperties.Instance().IsLoggedOut && OpenFor != OpenType.Selection);
        }
        #endregion

        #region Actions
        /// <summary>
        /// Opens the form of a new project.
        /// </summary>
        public void Add()
        {
            DiagnosticTool.LogEvent(nameof(ListProjectsInteractor), "Projects -> Create a project");
            // A fresh interactor without a project opens the form empty, whereas Edit passes the
            // project in.
            Router?.RouteToNewProject(new NewProjectInteractor());
        }

        public void ClickOnItem(Project dBEntity)
        {
            if (dBEntity == null)
            {
                return;
            }

            // Only unread projects are written, so reopening a read project makes no store call.
            if (!dBEntity.IsRead)
            {
                _dbwork.MarkRead(dBEntity);
            }

            // Selection mode carries over to the sections screen and any other mode becomes List.
            // The gradient and the origin are passed on unchanged.
            var nextDataStore = new ListSectionsInteractor(dBEntity.UUID)
            {
                OpenFor = OpenFor == OpenType.Selection ? OpenType.Selection : OpenType.List,
                Gradient = Gradient,
                NavigatedFrom = NavigatedFrom
            };
            Router?.RouteToListSections(nextDataStore);
        }

        public void Edit(Project dBEntity)
        {
            if (dBEntity == null)
            {
                return;
            }
            // Demo and read-only projects stop here after IsDemoOrReadOnly has shown its message.
            if (IsDemoOrReadOnly(dBEntity))
            {
                return;
            }
            DiagnosticTool.LogEvent(nameof(ListProjectsInteractor), "Projects -> Edit a project");
            Router?.RouteToNewProject(new NewProjectInteractor { Project = dBEntity });
        }

        /// <summary>
        /// The menu offers, as the account's rights allow: archive, share, edit, manage the
        /// project's users, delete, and a support request.
        /// </summary>
        public void ClickOnMore(Project project)
        {
            if (project == null)
            {
                return;
            }
            var account = Account.Current;
            // Items are added in a fixed order, and each carries a Code from 0 to 5 that marks its
            // action rather than its position. Edit and the support request are always present.
            // For example, a user with no grants and a role other than owner or admin sees only
            // those two.
            var menus = new List<ImageMenuItem>();

            if (account.ArchiveProjectGranted)
            {
                menus.Add(new ImageMenuItem
                {
                    Image = "menu_archivedprojecticon.png",
                    Title = StringService.GetLocalizedString("active_projects_archive"),
                    Command = new Command(() => Archive(project)),
                    Code = 0
                });
            }

            if (account.ShareGranted && !project.IsDemo && !project.IsReadOnly)
            {
                menus.Add(new ImageMenuItem
                {
                    Image = "all_shareicon.png",
                    Title = StringService.GetLocalizedString("all_share_project"),
                    Command = new Command(async () => await ShareHelper.Export(project)),
                    Code = 3
                });
            }

            menus.Add(new ImageMenuItem
            {
                Image = "all_editicongrey.png",
                Title = StringService.GetLocalizedString("all_edit"),
                Command = new Command(() => Edit(project)),
                Code = 1
            });

            // Roles are compared as exact, case-sensitive strings.
            if ((account.Role == "owner" || account.Role == "admin") && !project.IsDemo)
            {
                menus.Add(new ImageMenuItem
                {
                    Image = "all_usersicon.png",
                    Title = StringService.GetLocalizedString("all_manage_users"),
                    Command = new Command(() => Router?.RouteToManageProjectUsersPage(new ManageUsersInteractor
                    {
                        NavigatedFrom = "Project",
                        Project = project
                    })),
                    Code = 4
                });
            }

            // Delete depends on the edit right; the demo and read-only check runs only after it is
            // chosen.
            if (account.EditGranted)
            {
                menus.Add(new ImageMenuItem
                {
                    Image = "all_deletegreyicon.png",
                    Title = StringService.GetLocalizedString("all_delete"),
                    Command = new Command(async () => await ConfirmDeleteAsync(project)),
                    Code = 2
                });
            }

            menus.Add(new ImageMenuItem
            {
                Image = "all_emailicon.png",
                Title = StringService.GetLocalizedString("all_support_request"),
                Command = new Command(() => Router?.DisplaySupportDialog(project.Name, project.UUID)),
                Code = 5
            });

            Presenter?.DisplayMoreMenu(project.Name, menus);
        }

        private async Task ConfirmDeleteAsync(Project project)
        {
            if (IsDemoOrReadOnly(project))
            {
                return;
            }
            // The project name follows the delete label after two spaces. Only a confirmed dialog
            // deletes.
            if (await Dialog.ConfirmAsync(null,
                StringService.GetLocalizedString("all_delete") + "  " + project.Name,
                StringService.GetLocalizedString("all_ok_uppercase"),
                StringService.GetLocalizedString("all_cancel_uppercase")))
            {
                await DeleteAsync(project);
            }
        }

        public Task DeleteAsync(Project ProjectAllItems)
        {
            DiagnosticTool.LogEvent(nameof(ListProjectsInteractor), "Projects -> Delete a project");
            // This runs synchronously and returns a completed task. On success the update message
            // goes to other listeners, then the list reloads, and the IsDeleted filter in Search
            // also keeps the row hidden.
            if (_dbwork.MarkDeleted(ProjectAllItems, true))
            {
                MessagingCenter.Send<object, object>(this, "i_update_data", null);
                Presenter?.DisplaySuccess(StringService.GetLocalizedString("active_projects_deleted"));
                LoadData();
            }
            else
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("active_projects_deleted_failure"));
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// This is started only from a menu command and nothing awaits it, so the dialog and its
        /// outcome run on their own.
        /// </summary>
        private async void Archive(Project project)
        {
            if (!await Dialog.ConfirmAsync(null,
                string.Format(StringService.GetLocalizedString("active_projects_template_archive"), project.Name),
                StringService.GetLocalizedString("all_ok_uppercase"),
                StringService.GetLocalizedString("all_cancel_uppercase")))
            {
                return;
            }

            DiagnosticTool.LogEvent(nameof(ListProjectsInteractor), "Projects -> Archive a project");
            // Follows the same success path as deletion: broadcast, message, reload.
            if (_dbwork.Archive(project))
            {
                MessagingCenter.Send<object, object>(this, "i_update_data", null);
                Presenter?.DisplaySuccess(StringService.GetLocalizedString("active_projects_achive_success"));
                LoadData();
            }
            else
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("active_projects_achive_fail"));
            }
        }

        public void CreateNewCompany()
        {
            Router?.RouteToCreateNewCompany();
        }

        /// <summary>
        /// Demo projects are only for viewing; read-only (transferred) projects offer a request for
        /// access.
        /// </summary>
        private bool IsDemoOrReadOnly(Project project)
        {
            if (project.IsDemo)
            {
                Presenter?.DisplayAlert(null, string.Format(StringService.GetLocalizedString("all_template_msg_only_for_view"), project.Name));
                return true;
            }

            // Returns true as soon as the read-only dialog is posted, before the user answers, so
            // callers stop at once.
            if (project.IsReadOnly)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The confirming button is labelled cancel, so a true result means the user
                    // cancelled. Only the other button opens the access request.
                    var cancel = await Dialog.ConfirmAsync(null,
                        StringService.GetLocalizedString("all_template_msg_project_read_only_request_access"),
                        StringService.GetLocalizedString("all_cancel_capital"),
                        StringService.GetLocalizedString("all_request_access"));
                    if (!cancel)
                    {
                        Router?.RouteToEditProfile(new EditProfileInteractor
                        {
                            Project = project,
                            IsRequestProjectAccess = true
                        });
                    }
                });
                return true;
            }

            return false;
        }
        #endregion
    }
}
