/*
 * Drives the active-projects list: it wraps each project from the database query in a ProjectCell,
 * keeps that unfiltered set, and shows either all of it or a title-filtered subset through
 * SetItems. A Realm change subscription rebuilds the set and reapplies the current search whenever
 * stored projects change. Tapping a row's right image stores the row in SelectedProjectCell,
 * adjusts the share entry, and sends the shared MenuItems as a menu message. The archive, edit,
 * delete and share commands then act on that stored row. Navigation away is guarded by
 * AboutToLeave so repeated taps do not stack pages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.DAL.DBModel;
using Core.UI.Models;
using Core.UI.SyncTasks;
using Core.UI.Views;
using Realms;
using Xamarin.Forms;
using Core.UI.Utility;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Messages;
using Core.Utility.Services;
using StringExtensions = Realms.StringExtensions;

namespace Core.UI.ViewModels
{
    public sealed class ActiveProjectsViewModel : ListViewModelBase<Project, ProjectCell>, IGridCellWithLeftRightImagesAndTwoTitlesItemHost
    {
        public NewProjectPage projectPage;
        /// <summary>
        /// Backing field for SearchText; the setter compares against it so assigning the same text
        /// again does not re-run the search.
        /// </summary>
        public string _searchText;

        /// <summary>
        /// Created on first read of SearchCommand and reused afterwards.
        /// </summary>
        private Command _searchCommand;

        private bool _isSearchEmptyList;


        /// <summary>
        /// Each appearance attaches the account handler and the Disappearing handler from the
        /// constructor detaches it, so the handler is attached only while the page is visible;
        /// returning from a project also marks that project read.
        /// </summary>
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            ReEvaluateExecutionOfCommands();
            LoggedInAccount.PropertyChanged += OnLoginAccountInfoChanged;
            try
            {
                // Errors from marking the project read are only logged so the rest of page
                // appearance is not interrupted.
                if (SelectedEntity != null)
                {
                    DalServiceManager.MarkRead((Project)SelectedEntity, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }
             
        }

        /// <summary>
        /// The list is filled first so it shows data at once; the Realm callback then rebuilds
        /// everything on any insert, change or deletion. If DataList is not an IQueryable the
        /// subscription is simply left null.
        /// </summary>
        protected override void LoadListAndSubscribeListUpdate()
        {
            ReloadViewData();
            subscriptionOnListUpdateInDB = (DataList as IQueryable<Project>)?.SubscribeForNotifications((dbsender, changes, error) =>
            {
                ReloadViewData();
            });
        }

        /// <summary>
        /// Clears before refilling so repeated database notifications never duplicate cells, then
        /// reruns the search so an active filter survives data changes.
        /// </summary>
        protected override void ReloadViewData()
        {
            _originalProjectCellsForFilter.Clear();
            if (DataList != null && DataList.Any())
            {
                _originalProjectCellsForFilter.AddRange(DataList.Select(item => new ProjectCell { DBEntity = item }));
            }
            DoSearchCommand();
        }

       

        #region Constructors and Overrides
        /// <summary>
        /// Unfiltered source for every search; filtering always starts from here rather than from
        /// the shown items, so widening a search (deleting characters) brings rows back.
        /// </summary>
        List<ProjectCell> _originalProjectCellsForFilter = new List<ProjectCell>();
        /// <summary>
        /// Demo data import and the database migration run before the project query, so the first
        /// query sees their results; the Disappearing handler is registered once here.
        /// </summary>
        public ActiveProjectsViewModel(ContentPage page) : base(page)
        {
            if (LoggedInAccount.IsAnonymous)
            {
                // insert Demo Data
                ImportTaskManager.ImportDemoData();
                ImportTaskManager.FixImportedDemoData();
            }

            DBMigrationTaskManager.MigrateDBV1ToV2(this);

            // Pairs with the subscription in OnPageAppearing.
            ContextPage.Disappearing += (sender, e) => LoggedInAccount.PropertyChanged -= OnLoginAccountInfoChanged;

            InitializeToolBar(StringService.GetLocalizedString("active_projects_title"), false,
                showActionIcon: false,delayLoadingMask:false,lineBreakMode:LineBreakMode.TailTruncation,autoResize:true);

            LoadMenuItems();

            // This only fills the list; the change subscription is set up by
            // LoadListAndSubscribeListUpdate.
            DataList = DalServiceManager.GetActiveProjectsResult();
            ReloadViewData();
        }

        public override void Add()
        {
            TraceEvent("Active Projects -> Create a project", "");
            // The flag is set before navigating so a second tap while the modal opens is ignored.
            if (!AboutToLeave)
            {
                AboutToLeave = true;
                ServiceLocator.GetService<INavigationService>().NavigateModalAsync("NewProject");
            }
        }

        /// <summary>
        /// Opens the same modal as Add but passes the selected project so it opens for editing;
        /// because the navigation task is not awaited, the catch sees only exceptions thrown
        /// synchronously, and then clears the flag so the user can try again.
        /// </summary>
        void Edit()
        {
            if (SelectedProjectCell != null)
            {
                TraceEvent("Active Projects -> Edit a project", SelectedProjectCell.DBEntity);
                try
                {
                    if (!AboutToLeave)
                    {
                        AboutToLeave = true;
                        ServiceLocator.GetService<INavigationService>().NavigateModalAsync("NewProject", SelectedProjectCell.DBEntity);
                    }
                }
                catch (Exception ex)
                {
                       
                    Logger.Debug(ex);
                    AboutToLeave = false;
                }
               
            }
        }

        /// <summary>
        /// Anything other than a ProjectCell is ignored; the selection is stored first because
        /// every menu command reads SelectedProjectCell when it runs.
        /// </summary>
        public void OnRightImageTapped(object tappedObject)
        {
            SelectedProjectCell = tappedObject as ProjectCell;
            if (SelectedProjectCell == null) return;

            UpdateShareMenuItem();

            MessagingCenter.Send((object)this, "message",
                new Message
                {
                    Type = MessageType.Menu,
                    Title = SelectedProjectCell.Title,
                    MenuItems = MenuItems
                });
        }

        /// <summary>
        /// Code 3 identifies the share entry. It is added only for a project that is neither demo
        /// nor read-only and removed otherwise; e.g. tapping a normal project inserts it, then
        /// tapping a demo project removes it again.
        /// </summary>
        void UpdateShareMenuItem()
        {
            var shareItem = MenuItems.FirstOrDefault(item => item.Code == 3);
            if (shareItem == null)
            {
                if (!SelectedProjectCell.DBEntity.IsDemo
                    && !SelectedProjectCell.DBEntity.IsReadOnly)
                {
                    InsertShareItem();
                }
            }
            else
            {
                if (SelectedProjectCell.DBEntity.IsDemo || SelectedProjectCell.DBEntity.IsReadOnly)
                {
                    MenuItems.Remove(shareItem);
                }
            }
        }

        void InsertShareItem()
        {
            // ordered by server request.
            if (LoggedInAccount.ShareGranted)
            {
                // Index 1 puts share second: with archive permission the order is Archive, Share,
                // Edit, Delete, without it Edit, Share, Delete. Insert(1) needs at least one
                // entry, which the always-added edit item provides.
                if (MenuItems != null && MenuItems.Count > 0)
                {
                    MenuItems.Insert(1,
                        new ImageMenuItem
                        {
                            Image = "all_shareicon.png",
                            Title = StringService.GetLocalizedString("all_share_project"),
                            Command = new Command(async () => { await ShareProject(); }),
                            Code = 3//cacth share menu item.
                        });
                }
            }
            else return;
        }

        /// <summary>
        /// Rebuilds the menu from the account's permissions: archive (code 0) only when archiving
        /// is granted, edit (code 1) always, delete (code 2) only when EditGranted. Clearing also
        /// drops any share entry, which UpdateShareMenuItem re-adds on the next tap.
        /// </summary>
        public void LoadMenuItems()
        {
            if (MenuItems.Count > 0)
            {
                MenuItems.Clear();
            }

            if (LoggedInAccount.ArchiveProjectGranted)
            {
                MenuItems.Add(
                    new ImageMenuItem
                    {
                        Image = "menu_archivedprojecticon.png",
                        Title = StringService.GetLocalizedString("active_projects_archive"),
                        Command = new Command(() => { ArchiveProjects(); }),
                        Code = 0
                    });
            }

            MenuItems.Add(
                new ImageMenuItem
                {
                    Image = "all_editicongrey.png",
                    Title = StringService.GetLocalizedString("all_edit"),
                    Command = new Command(() => { Edit(); }),
                    Code = 1 // cacth edit menu item.
                });
            if (LoggedInAccount.EditGranted)
            {
                MenuItems.Add(
                    new ImageMenuItem
                    {
                        Image = "all_deletegreyicon.png",
                        Title = StringService.GetLocalizedString("all_delete"),
                        Command = new Command(() => { DeleteProject(); }),
                        Code = 2 // catch delete menu item
                    });
            }
           
        }

        /// <summary>
        /// Asks for confirmation first; the confirm action reads SelectedProjectCell when it runs,
        /// not when the warning is sent.
        /// </summary>
        void DeleteProject()
        {
            if (SelectedProjectCell != null)
            {
                MessagingCenter.Send((object)this, "message",
                    new Message
                    {
                        Type = MessageType.Warning,
                        Text = StringService.GetLocalizedString("all_delete") + "  " + SelectedProjectCell.Title,
                        ConfirmAction = new Action<bool>((arg) =>
                        {
                            TraceEvent("Active Projects -> Delete a project", SelectedProjectCell.DBEntity);
                            // On success an "i_update_data" broadcast with a null payload is sent
                            // before the info message; on failure only an error message is shown.
                            if (DalServiceManager.MarkDeleted(SelectedProjectCell.DBEntity, true))
                            {
                                MessagingCenter.Send<object, object>(this, "i_update_data", (object)null);
                                MessagingCenter.Send((object)this, "message",
                                    new Message
                                    {
                                        Type = MessageType.Info,
                                        Text = StringService.GetLocalizedString("active_projects_deleted")
                                });
                            }
                            else
                            {
                                MessagingCenter.Send((object)this, "message",
                                    new Message
                                    {
                                        Type = MessageType.Error,
                                        Text = StringService.GetLocalizedString("active_projects_deleted_failure")
                                    });
                            }
                        })
                    });
            }
        }

        /// <summary>
        /// Same confirm-then-act pattern as DeleteProject, with the project name formatted into the
        /// localized archive template.
        /// </summary>
        void ArchiveProjects()
        {
            if (SelectedProjectCell != null)
            {
                MessagingCenter.Send((object)this, "message",
                    new Message
                    {
                        Type = MessageType.Warning,
                        Text = string.Format(
                            StringService.GetLocalizedString("active_projects_template_archive"),
                            SelectedProjectCell.DBEntity.Name),
                        ConfirmAction = new Action<bool>((arg) =>
                        {
                            TraceEvent("Active Projects -> Archive a project", SelectedProjectCell.DBEntity);
                            // Archive reports success as a bool, which selects the info or error
                            // message.
                            if (DalServiceManager.Archive(SelectedProjectCell.DBEntity))
                            {
                                MessagingCenter.Send((object)this, "message",
                                    new Message
                                    {
                                        Type = MessageType.Info,
                                        Text = StringService.GetLocalizedString("active_projects_achive_success")
                                    });
                            }
                            else
                            {
                                MessagingCenter.Send((object)this, "message",
                                    new Message
                                    {
                                        Type = MessageType.Error,
                                        Text = StringService.GetLocalizedString("active_projects_achive_fail")
                                    });
                            }
                        })
                    });
            }
        }


        /// <summary>
        /// Awaits the export so the command's async lambda completes only after sharing finishes.
        /// </summary>
        async Task ShareProject()
        {
            if (SelectedProjectCell != null)
            {
                TraceEvent("Active Projects -> Share a project", SelectedProjectCell.DBEntity);
                await ShareHelper.Export(SelectedProjectCell.DBEntity);
            }
        }
        #endregion


        #region Commands and Gesture Bindings
        /// <summary>
        /// Searching happens as the user types: each distinct value runs SearchCommand immediately.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (_searchText != value)
                {
                    _searchText = value;
                    OnPropertyChanged("SearchText");
                    if (SearchCommand.CanExecute(null))
                    {
                        SearchCommand.Execute(null);
                    }
                }
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                _searchCommand = _searchCommand ??
                                 new Command(DoSearchCommand, CanExecuteSearchCommand);
                return _searchCommand;
            }
        }

        /// <summary>
        /// A new command is created on every read; it only asks the keyboard helper to hide the
        /// keyboard.
        /// </summary>
        public ICommand HideKeyboard
        {
            get { return new Command(() => { ServiceLocator.GetService<IKeyboardHelper>().HideKeyboard(); }); }
        }

        /// <summary>
        /// Blank or whitespace-only text shows the full set; otherwise titles are matched by
        /// substring ignoring case in the current culture, e.g. "brid" matches "Bridge A" but not
        /// "Road 7".
        /// </summary>
        public void DoSearchCommand()
        {
            if (string.IsNullOrWhiteSpace(this.SearchText))
            {
                IsSearchEmptyList = false;
                if (_originalProjectCellsForFilter != null)
                {
                    SetItems(_originalProjectCellsForFilter);
                }
            }
            else
            {
                TraceEvent("Active Projects -> Search", SearchText);
                var filteredList =
                    _originalProjectCellsForFilter
                        .Where(p => StringExtensions.Contains(p.Title, SearchText, StringComparison.CurrentCultureIgnoreCase))
                        .ToList();
                SetItems(filteredList);
                // The no-match case shows the search-empty view instead of the general empty view;
                // any match clears the search-empty flag.
                if (filteredList.Count == 0)
                {
                    IsSearchEmptyList = true;
                    IsEmptyList = false;
                }
                else
                {
                    IsSearchEmptyList = false;
                }
            }
        }

        /// <summary>
        /// Raises the change notification on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsSearchEmptyList
        {
            get => _isSearchEmptyList;
            set
            {
                _isSearchEmptyList = value;
                OnPropertyChanged("IsSearchEmptyList");
            }
        }

        bool CanExecuteSearchCommand()
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Opens the project from _selectedItem (the tapped row), not SelectedProjectCell (the menu
        /// target), using the same AboutToLeave guard as Edit.
        /// </summary>
        public override void OpenSelectItemPage()
        {
            if (_selectedItem != null)
            {
                TraceEvent("Active Projects -> Open a project", _selectedItem.DBEntity);
                try
                {
                    if (!AboutToLeave)
                    {
                        AboutToLeave = true;
                        ServiceLocator.GetService<INavigationService>().NavigateAsync("Sections", _selectedItem.DBEntity);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex);
                    AboutToLeave = false;
                }
                
            }
        }

        /// <summary>
        /// Target of the context menu commands, set only by OnRightImageTapped.
        /// </summary>
        ProjectCell _selectedProjectCell;

        public ProjectCell SelectedProjectCell
        {
            get { return _selectedProjectCell; }
            set
            {
                _selectedProjectCell = value;
                OnPropertyChanged("SelectedProjectCell");
            }
        }

        /// <summary>
        /// Reacts only to the two login property names checked below and reloads when either login
        /// flag is false, rebuilding the menu, re-querying projects and resubscribing on the UI
        /// thread because the menu and list are bound to the UI.
        /// </summary>
        private void OnLoginAccountInfoChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("SmartRockLoggedIn") ||
                e.PropertyName.Equals("SmartConcreteLoggedIn"))
            {
                if (!LoggedInAccount.SmartRockLoggedIn ||
                    !LoggedInAccount.SmartConcreteLoggedIn)
                {
                    Device.BeginInvokeOnMainThread(() => {
                        LoadMenuItems();
                        DataList = DalServiceManager.GetActiveProjectsResult();
                        LoadListAndSubscribeListUpdate();
                        ReEvaluateExecutionOfCommands();
                    });
                }

            }
        }
    }
}
