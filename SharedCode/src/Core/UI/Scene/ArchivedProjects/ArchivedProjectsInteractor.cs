/*
 * Loads archived projects from the DAL, filters them by the presenter's search text and fills the
 * presenter's list. It also opens a project's sections on selection and runs the more-menu
 * actions. LoadData reads the store into DataList and always ends in Search, so store
 * notifications, the cloud refresh and each successful unarchive or delete redraw through that one
 * path. Presenter and Router are set from outside before use. The database, heartbeat and
 * filter-form subscriptions come in start/stop pairs the page must balance. Successful changes are
 * broadcast on "i_update_data".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Scene.ListSections;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.DialogUtil;
using Realms;
using SharedCode.UI.Scene.ArchivedProjects;
using SharedCode.UI.Utility;
using SharedCore.UI.Scene.ArchivedProjects;
using Xamarin.Forms;

namespace Core.UI.Scene.ArchivedProjects
{
    /// <summary>
    /// Interactor of the archived projects list: search, opening a project's sections, and the
    /// "more" menu (unarchive, delete).
    /// </summary>
    public class ArchivedProjectsInteractor : ArchivedProjectsBusinessLogic, ArchivedProjectsDataStore
    {
        private readonly DALServiceManager _dbwork = DALServiceManager.UISingleton();
        /// <summary>
        /// Notification token; disposing it stops the callbacks.
        /// </summary>
        private IDisposable _dbSubscription;

        public ArchivedProjectsRoutingLogic Router { get; set; }
        public ArchivedProjectsDisplayLogic Presenter { get; set; }

        /// <summary>
        /// Starts empty so Search works before the first LoadData.
        /// </summary>
        public IEnumerable<Project> DataList { get; private set; } = new List<Project>();

        #region Load and display
        public void LoadData()
        {
            // ToList takes a snapshot of the query; a null result becomes an empty list.
            DataList = _dbwork.GetArchivedProjects()?.ToList() ?? new List<Project>();
            Search();
        }

        /// <summary>
        /// Shows the archived projects whose name holds the search text (any case).
        /// </summary>
        public void Search()
        {
            // Without a presenter there is no list to fill, so nothing is filtered.
            if (Presenter == null)
            {
                return;
            }
            // The text is trimmed before matching: " bar " matches a project named "Crossbar".
            // Whitespace-only text shows every project not marked deleted.
            var searchText = Presenter.FilterFormFileds?.SearchText;
            // Projects marked deleted are hidden even when the archived query still returns them.
            var projects = DataList
                .Where(project => !project.IsDeleted && (string.IsNullOrWhiteSpace(searchText)
                    || (project.Name ?? string.Empty).IndexOf(searchText.Trim(), StringComparison.OrdinalIgnoreCase) >= 0))
                .ToList();
            DataListHelper<Project, ArchivedProjectsModel.DisplayedProject>.DisplayItems(projects, Presenter.AllItems);
            // Runs after the list is filled so the new items also get their displayed values.
            RefreshDateUpdate();
            // False when nothing matches, including when a search excludes every project.
            Presenter.SetListVisable(projects.Any());
        }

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

        public async Task RefreshDataAsync()
        {
            try
            {
                await SyncTasks.SyncCloudTaskManager.SyncProjects(true);
            }
            catch (Exception e)
            {
                // A failed sync still shows what the store holds.
                Logger.Debug(e);
            }
            // LoadData changes the presenter's collection, so it is posted to the main thread; it
            // runs whether or not the sync succeeded.
            Device.BeginInvokeOnMainThread(LoadData);
        }

        public void Add()
        {
            // Projects are archived from the active list; nothing is created here.
        }
        #endregion

        #region Subscriptions
        public void SubscriptDBUpdate()
        {
            // Drops an earlier token first, so repeated calls leave one subscription.
            UnsubscripbDBUpdate();
            // The callback's arguments are ignored: every notification, including an error,
            // reloads the whole list.
            _dbSubscription = _dbwork.GetArchivedProjectsResult()?.SubscribeForNotifications((sender, changes, error) => LoadData());
        }

        public void UnsubscripbDBUpdate()
        {
            _dbSubscription?.Dispose();
            _dbSubscription = null;
        }

        public void SubscriptHeartBeat()
        {
            // A heartbeat only refreshes the displayed values of the current items; it does not
            // reload the store.
            MessagingCenter.Subscribe<HeartBeat>(this, "application_heartbeated", args => Device.BeginInvokeOnMainThread(RefreshDateUpdate));
        }

        public void UnsubscriptHeartBeat()
        {
            MessagingCenter.Unsubscribe<HeartBeat>(this, "application_heartbeated");
        }

        public void WatchFilterFormUpdate()
        {
            // Unhooks first so the handler is attached at most once.
            UnWatchFilterFormUpdate();
            if (Presenter?.FilterFormFileds != null)
            {
                // Any property change of the filter fields reruns Search, so typing filters live.
                Presenter.FilterFormFileds.PropertyChanged += FilterFormFileds_PropertyChanged;
            }
        }

        public void UnWatchFilterFormUpdate()
        {
            if (Presenter?.FilterFormFileds != null)
            {
                Presenter.FilterFormFileds.PropertyChanged -= FilterFormFileds_PropertyChanged;
            }
        }

        private void FilterFormFileds_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Search();
        }
        #endregion

        #region IInteractor
        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(StringService.GetLocalizedString("archived_projects_title"), true);
        }

        public void UpdateSubtitle()
        {
            // Anonymous accounts show an empty subtitle; otherwise the company name, or empty when
            // that is null.
            Presenter?.DisplaySubtitle(Account.Current.IsAnonymous ? string.Empty : Account.Current.CompanyName ?? string.Empty);
        }

        public void UpdateBottomButton()
        {
            // Nothing is created from this list, so the bottom button stays disabled.
            Presenter?.SetButtomButtonEnable(false);
        }
        #endregion

        #region Actions
        public void ClickOnItem(Project dBEntity)
        {
            if (dBEntity == null)
            {
                return;
            }
            // Marks the project read before opening it, so the flag is set even if navigation
            // fails.
            if (!dBEntity.IsRead)
            {
                _dbwork.MarkRead(dBEntity);
            }
            // The sections scene gets its own interactor built from the project's UUID.
            Router?.RouteToListSections(new ListSectionsInteractor(dBEntity.UUID));
        }

        public void Edit(Project dBEntity)
        {
            ClickOnItem(dBEntity);
        }

        /// <summary>
        /// Offers unarchiving to accounts that may archive, and deleting to accounts that may edit.
        /// </summary>
        public void ClickOnMore(Project project)
        {
            if (project == null)
            {
                return;
            }
            // Entries depend on the account's rights; with neither right the list stays empty and
            // is still sent.
            var menus = new List<ImageMenuItem>();
            if (Account.Current.ArchiveProjectGranted)
            {
                menus.Add(new ImageMenuItem
                {
                    Image = "menu_archivedprojecticon.png",
                    Title = StringService.GetLocalizedString("archived_projects_rearchive"),
                    Command = new Command(() => Rearchive(project)),
                    Code = 0
                });
            }
            if (Account.Current.EditGranted)
            {
                menus.Add(new ImageMenuItem
                {
                    Image = "all_deletegreyicon.png",
                    Title = StringService.GetLocalizedString("all_delete"),
                    Command = new Command(async () =>
                    {
                        // Deletion asks first, with the project name in the text; only OK goes on
                        // to delete.
                        if (await Dialog.ConfirmAsync(null,
                            StringService.GetLocalizedString("all_delete") + "  " + project.Name,
                            StringService.GetLocalizedString("all_ok_uppercase"),
                            StringService.GetLocalizedString("all_cancel_uppercase")))
                        {
                            await DeleteAsync(project);
                        }
                    }),
                    Code = 2
                });
            }
            // The title is the project name; the presenter turns the list into a menu message.
            Presenter?.DisplayMoreMenu(project.Name, menus);
        }

        private void Rearchive(Project project)
        {
            // On success, other lists are told to reload, then this list reloads; on failure only
            // the message is shown.
            if (_dbwork.Rearchive(project))
            {
                MessagingCenter.Send<object, object>(this, "i_update_data", null);
                Presenter?.DisplaySuccess(StringService.GetLocalizedString("archived_projects_rearchive_success"));
                LoadData();
            }
            else
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("archived_projects_rearchive_fail"));
            }
        }

        public Task DeleteAsync(Project project)
        {
            // Search hides projects whose IsDeleted is set, so the deleted project leaves this
            // list even if the archived query still returns it.
            if (_dbwork.MarkDeleted(project, true))
            {
                MessagingCenter.Send<object, object>(this, "i_update_data", null);
                Presenter?.DisplaySuccess(StringService.GetLocalizedString("active_projects_deleted"));
                LoadData();
            }
            else
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("active_projects_deleted_failure"));
            }
            // The work is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }
        #endregion
    }
}
