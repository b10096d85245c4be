/*
 * Lists archived projects as cells, keeps them in sync with the database, and lets the user
 * filter, reactivate, delete or open them. ReloadViewData turns each project in DataList into a
 * ProjectCell, caches the full set, then reapplies the current search, so the shown list is always
 * a filtered view of that cache. Tapping a cell's right image stores it as SelectedProjectCell and
 * raises a context menu whose commands act on that stored selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Core.DAL.DBModel;
using Core.UI.Models;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Messages;
using Core.Utility.Services;
using Realms;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    public sealed class ArchivedProjectsViewModel : ListViewModelBase<Project, ProjectCell>, IGridCellWithLeftRightImagesAndTwoTitlesItemHost
    {
        private ProjectCell _selectedProjectCell;

        /// <summary>
        /// Unfiltered cells from the last reload; searches filter from here, so clearing the search
        /// text restores every project without reading the database.
        /// </summary>
        private List<ProjectCell> _originalProjectCellsForFilter = new List<ProjectCell>();
        /// <summary>
        /// Backing value for SearchText; writing this public field directly skips both the change
        /// notification and the search.
        /// </summary>
        public string _searchText;
        private Command _searchCommand;

        private bool _isSearchEmptyList;

        protected override void LoadListAndSubscribeListUpdate()
        {
            // Every notification rebuilds all cells, whatever its change set or error; the
            // returned token is kept in the base field.
            subscriptionOnListUpdateInDB = (DataList as IQueryable<Project>).SubscribeForNotifications((dbsender, changes, error) =>
            {
                ReloadViewData();
            });
        }

        protected override void ReloadViewData()
        {
            // Cleared first so a reload replaces the cache instead of appending duplicate cells.
            _originalProjectCellsForFilter.Clear();

            // Cells are built only when the query has at least one project; with none, the cache
            // stays empty and the list is hidden.
            if (DataList != null && DataList.ToList() != null && DataList.ToList().Count() > 0)
            {
                DataList.ToList().ForEach(project =>
                {
                    var cell = new ProjectCell
                    {
                        DBEntity = project
                    };

                    cell.SetValues();

                    _originalProjectCellsForFilter.Add(cell);
                });

                IsListVisible = true;
            }
            else
            {
                IsListVisible = false;
            }

            // Reapplying the search after every rebuild keeps an active filter in place when the
            // database changes; e.g. with "bri" typed, only matching projects remain after a
            // reload.
            DoSearchCommand();
        }

        public ArchivedProjectsViewModel(ContentPage page) : base(page)
        {
            InitializeToolBar(StringService.GetLocalizedString("archived_projects_title"), false, false, null, false, LineBreakMode.TailTruncation, true);

            LoadMenuItems();

            // The first reload runs directly so the list appears at once, without waiting for a
            // change notification.
            DataList = DalServiceManager.GetArchivedProjectsResult();
            ReloadViewData();
        }

        public override void Add()
        {
        }

        public ProjectCell SelectedProjectCell
        {
            get
            {
                return _selectedProjectCell;
            }

            set
            {
                _selectedProjectCell = value;
                OnPropertyChanged(nameof(SelectedProjectCell));
            }
        }

        private void LoadMenuItems()
        {
            // The same MenuItems collection is sent with every context menu, so its commands act
            // on whatever SelectedProjectCell holds when tapped.
            MenuItems.Add(new ImageMenuItem
            {
                Image = "menu_archivedprojecticon.png",
                Title = StringService.GetLocalizedString("archived_projects_rearchive"),
                Command = new Command(() =>
                {
                    ReactivateProject();
                })
            });

            // Delete is added only for accounts with EditGranted; reactivation is offered to
            // everyone.
            if (LoggedInAccount.EditGranted)
            {
                MenuItems.Add(new ImageMenuItem
                {
                    Image = "all_deleteicon.png",
                    Title = StringService.GetLocalizedString("all_delete"),
                    Command = new Command(() =>
                    {
                        Delete();
                    })
                });
            }
        }

        public void OnRightImageTapped(object tappedObject)
        {
            // The selection must be set before the menu is shown because both menu commands read
            // it; an argument that is not a ProjectCell becomes null and no menu is sent.
            SelectedProjectCell = tappedObject as ProjectCell;

            if (SelectedProjectCell == null)
            {
                return;
            }

            MessagingCenter.Send<object, Message>(this, "message", new Message
            {
                Type = MessageType.ShowContextMenu,
                Title = SelectedProjectCell.Title,
                MenuItems = MenuItems
            });
        }

        private void ReactivateProject()
        {
            if (SelectedProjectCell != null)
            {
                // The toast reflects Rearchive's boolean result; nothing happens when no cell is
                // selected.
                if (DalServiceManager.Rearchive(SelectedProjectCell.DBEntity))
                {
                    MessagingCenter.Send<object, Message>(this, "message", new Message
                    {
                        Type = MessageType.ShowSuccessToast,
                        Text = StringService.GetLocalizedString("archived_projects_rearchive_success")
                    });
                }
                else
                {
                    MessagingCenter.Send<object, Message>(this, "message", new Message
                    {
                        Type = MessageType.ShowErrorToast,
                        Text = StringService.GetLocalizedString("archived_projects_rearchive_fail")
                    });
                }
            }
        }

        private void Delete()
        {
            if (SelectedProjectCell != null)
            {
                // The dialog text joins the localized delete label and the project title with two
                // spaces.
                MessagingCenter.Send<object, Message>(this, "message", new Message
                {
                    Type = MessageType.DialogMessageYesNo,
                    Text = StringService.GetLocalizedString("all_delete") + "  "+ SelectedProjectCell.Title,
                    ConfirmAction = (arg) =>
                    {
                        // The selection is read again when the user confirms; on success an
                        // "i_update_data" broadcast with no payload is sent before the success
                        // toast.
                        if (DalServiceManager.MarkDeleted(SelectedProjectCell.DBEntity, true))
                        {
                            MessagingCenter.Send<object, object>(this, "i_update_data", null);
                            MessagingCenter.Send<object, Message>(this, "message", new Message
                            {
                                Type = MessageType.ShowSuccessToast,
                                Text = StringService.GetLocalizedString("active_projects_deleted")
                            });
                        }
                        else
                        {
                            MessagingCenter.Send<object, Message>(this, "message", new Message
                            {
                                Type = MessageType.ShowErrorToast,
                                Text = StringService.GetLocalizedString("active_projects_deleted_failure")
                            });
                        }
                    }
                });
            }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // The search runs only when the text actually changes; CanExecute always returns
                // true, so every change filters immediately.
                if (_searchText != value)
                {
                    _searchText = value;
                    OnPropertyChanged(nameof(SearchText));
                    if (SearchCommand.CanExecute(null))
                        SearchCommand.Execute(null);
                }
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                _searchCommand = _searchCommand ?? new Command(DoSearchCommand, CanExecuteSearchCommand);
                return _searchCommand;
            }
        }

        public void DoSearchCommand()
        {
            // Blank or whitespace-only text shows the whole cache and clears the search-empty
            // flag.
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                IsSearchEmptyList = false;
                if (_originalProjectCellsForFilter != null)
                    SetItems(_originalProjectCellsForFilter);
            }
            else
            {
                // Case-insensitive substring match on the title using the current culture; e.g.
                // "road" matches "Main Road" but not "Rail".
                var filtered = _originalProjectCellsForFilter.Where(p => p.Title.Contains(SearchText, StringComparison.CurrentCultureIgnoreCase)).ToList();
                SetItems(filtered);

                // The search-empty flag follows whether this search found any matches.
                IsSearchEmptyList = filtered.Count == 0;
                if (filtered.Count == 0)
                {
                    // With no matches the general empty flag is cleared, so the search-empty flag
                    // is the only empty state this method raises.
                    IsEmptyList = false;
                }
            }
        }

        public bool IsSearchEmptyList
        {
            get
            {
                return _isSearchEmptyList;
            }
            set
            {
                _isSearchEmptyList = value;
                OnPropertyChanged(nameof(IsSearchEmptyList));
            }
        }

        private bool CanExecuteSearchCommand()
        {
            return true;
        }

        /// <summary>
        /// AboutToLeave stops a double tap from starting two navigations; it is reset only on
        /// exception, and the selection is cleared before leaving.
        /// </summary>
        public override void OpenSelectItemPage()
        {
            try
            {
                if (!AboutToLeave)
                {
                    AboutToLeave = true;
                    SelectedProjectCell = null;

                    var navigationService = ServiceLocator.GetService<INavigationService>();
                    // The target page receives the entity of the base class's selected item, not
                    // SelectedProjectCell.
                    navigationService.NavigateAsync("OldSections", _selectedItem.DBEntity);
                }
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                AboutToLeave = false;
            }
        }
    }
}
