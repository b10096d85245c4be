/*
 * Base view model for a page that shows database entities of type T as a list of TCell wrapper
 * cells, with a bottom action button, a popup menu and pull-to-refresh. When the page appears, the
 * subclass loads data and subscribes to updates, the cells are refreshed, and each heartbeat
 * message refreshes them again until the page disappears, when both subscriptions end. Subclasses
 * fill DataList and call ReloadViewData or SetItems, which merge new cells into AllItems by UUID
 * instead of replacing the collection. Selecting a cell hands control to the subclass through
 * OpenSelectItemPage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Models;
using Core.UI.SyncTasks;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Popup;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    /// <summary>
    /// T is the stored entity. TCell wraps one T in DBEntity and needs a parameterless constructor
    /// so that ReloadViewData can build cells.
    /// </summary>
    public abstract class ListViewModelBase<T, TCell> : ProgressBarViewModel, IPopupMenuHost<ImageMenuItem>,
        IBindedObservableMenuList<ImageMenuItem>, IBindedObservableList<TCell>
        where T : class, IEntity, INotifyPropertyChanged where TCell: ImpEntityCellBase<T>, new()
    {
        protected DALServiceManager DalServiceManager { get; private set; } = DALServiceManager.UISingleton();

        private ICommand _bottomButtonCommand;
        private string _bottomButtonText;
        /// <summary>
        /// SetItems changes this bound collection in place, while assigning through AllItems
        /// replaces it whole.
        /// </summary>
        private ObservableCollection<TCell> _allItems = new ObservableCollection<TCell>();
        /// <summary>
        /// Source entities for ReloadViewData, which a subclass must assign before that method
        /// runs.
        /// </summary>
        protected IEnumerable<T> DataList;
        public ObservableCollection<ImageMenuItem> AllMenuItems { get; set; } = new ObservableCollection<ImageMenuItem>();
        protected List<ImageMenuItem> AllMenuItemsList { get; private set; } = new List<ImageMenuItem>();
        /// <summary>
        /// Subclasses set this in LoadListAndSubscribeListUpdate, and it is disposed when the page
        /// disappears.
        /// </summary>
        protected IDisposable subscriptionOnListUpdateInDB;
        protected bool Subscribed = false;
        private bool _isListVisible = true;

        /// <summary>
        /// Both the bottom command and the menu dismissal command exist as soon as the constructor
        /// returns.
        /// </summary>
        protected ListViewModelBase(ContentPage page, ProgressBar scanningbar = null) : base(page, scanningbar)
        {
            SetExecutableCommands();

            DismissMenu = new Command(() => { PopupMenu.Show = false; });
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            // The subclass load runs before RefreshList, so the refresh acts on the freshly loaded
            // cells.
            LoadListAndSubscribeListUpdate();
            RefreshList();

            // While the page is visible, each heartbeat message makes every cell recompute its
            // values, and OnPageDisAppearing removes this subscription.
            MessagingCenter.Subscribe<HeartBeat>(this, "application_heartbeated", args => { RefreshList(); });
        }

        public override void OnPageDisAppearing()
        {
            base.OnPageDisAppearing();
            subscriptionOnListUpdateInDB?.Dispose();
            MessagingCenter.Unsubscribe<HeartBeat>(this, "application_heartbeated");
        }

        protected abstract void LoadListAndSubscribeListUpdate();

        /// <summary>
        /// Does not rebuild the list: it asks each existing cell to recompute its values, then
        /// raises a change for AllItems, and it does nothing when the collection is empty.
        /// </summary>
        public void RefreshList()
        {
            if (AllItems == null || !AllItems.Any())
            {
                return;
            }

            foreach (var item in AllItems)
            {
                item.SetValues();
            }

            OnPropertyChanged("AllItems");
        }

        public ICommand BottomButtonCommand
        {
            get => _bottomButtonCommand;
            // Setting a command also recolors the button from CanEdit's result at that moment, and
            // a later change in CanEdit changes the color only when a command is set again.
            set
            {
                _bottomButtonCommand = value;
                OnPropertyChanged(nameof(BottomButtonCommand));

                if (CanEdit())
                {
                    BackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                }
                else
                {
                    BackgroundColor = ThemeManager.Current.TextColorDisabled;
                }
            }
        }

        public string BottomButtonText
        {
            get => _bottomButtonText;
            set
            {
                _bottomButtonText = value;
                OnPropertyChanged(nameof(BottomButtonText));
            }
        }

        /// <summary>
        /// Casts the current command to a Xamarin.Forms Command so bound buttons query CanEdit
        /// again.
        /// </summary>
        public void ReEvaluateExecutionOfCommands()
        {
            ((Command) BottomButtonCommand).ChangeCanExecute();
        }

        public void SetExecutableCommands()
        {
            // Writes the backing field directly, so no property change is raised and the
            // background color is not updated here.
            _bottomButtonCommand = new Command(Add, CanEdit);
        }

        public abstract void Add();

        /// <summary>
        /// Deleted entities are filtered out and each remaining one gets a fresh cell, but SetItems
        /// keeps existing cells whose UUID matches and drops the fresh ones for those entities.
        /// </summary>
        protected virtual void ReloadViewData()
        {
            List<TCell> itemList = DataList.Where(entity => !entity.IsDeleted)
                .Select(item =>
            {
                TCell temp = new TCell {DBEntity = item};
                return temp;
            }).ToList();
            SetItems(itemList);
        }

        public ObservableCollection<TCell> AllItems
        {
            get => _allItems;
            set
            {
                _allItems = value;
                OnPropertyChanged(nameof(AllItems));
            }
        }

        /// <summary>
        /// Merges by UUID, and null or empty input clears the list and switches to the empty state.
        /// </summary>
        public void SetItems(List<TCell> itemsParameter)
        {
            if (itemsParameter == null || !itemsParameter.Any())
            {
                AllItems.Clear();
                IsListVisible = false;
                return;
            }

            IsListVisible = true;

            List<TCell> removeList = new List<TCell>();

            List<TCell> toAdd = new List<TCell>();
            toAdd.AddRange(itemsParameter);

            // Each existing cell consumes the first incoming cell with the same UUID, and
            // unmatched existing cells are queued for removal. Example: existing A, B and incoming
            // B, C keeps B in place, removes A and inserts C.
            foreach (var item in AllItems)
            {
                var matching = toAdd.Find(element => (element.DBEntity.UUID == item.DBEntity.UUID));
                if (matching == null)
                {
                    removeList.Add(item);
                }

                // When nothing matched, matching is null and this removal has no effect.
                toAdd.Remove(matching);
            }

            if (removeList.Any())
            {
                foreach (var item in removeList)
                {
                    AllItems.Remove(item);
                }
            }

            if (toAdd != null && toAdd.Count > 0)
            {
                foreach (var item in toAdd)
                {
                    // The long comparer is not the default string comparer, so AddSorted takes the
                    // CreatedAt branch.
                    AddSorted(item, Comparer<long>.Default);
                }
            }
        }

        // addSorted takes a comparer and inserts the item into a
        // list so that the list remains sorted by that comparer.
        private void AddSorted(TCell item, IComparer comparer = null)
        {
            // When no comparer is given, the item is not inserted at all.
            var i = 0; 
            if (comparer != null)
            {
                // Equality with the default string comparer selects ordering by Name, and any
                // other comparer orders by CreatedAt.
                if (comparer.Equals(Comparer<string>.Default))
                {
                    while (i < AllItems.Count && comparer.Compare(AllItems[i].DBEntity.Name, item.DBEntity.Name) == -1)
                    {
                        i++;
                    }
                }
                else
                {
                    // Steps past every item with a later CreatedAt, so the newest come first.
                    // Example: existing 30, 20, 10 and new 25 stops at index 1, giving 30, 25, 20,
                    // 10, and an equal value goes before the existing one.
                    while (i < AllItems.Count && comparer.Compare(AllItems[i].DBEntity.CreatedAt, item.DBEntity.CreatedAt) > 0)
                    {
                        i++;
                    }
                }

                AllItems.Insert(i, item);
            }
        }

        /// <summary>
        /// Hides the popup menu built by UpdatePopupMenu.
        /// </summary>
        public ICommand DismissMenu { get; set; }

        public string MenuTitle { get; set; }

        protected PopupMenu PopupMenu { get; private set; }
        public double ListViewHeight { get; set; }

        /// <summary>
        /// Replaces the menu items in place, sets the title and color, and builds a new PopupMenu
        /// sized for the item count.
        /// </summary>
        public void UpdatePopupMenu(List<ImageMenuItem> menuItems, string name, Color color, double listviewheight = 0)
        {
            AllMenuItems.Clear();

            foreach (var item in menuItems)
            {
                AllMenuItems.Add(item);
            }
            OnPropertyChanged("AllMenuItems");

            MenuTitle = name;

            // 60 units per item, so 3 items give 180.
            ListViewHeight = (AllMenuItems.Count * 40) + (20 * AllMenuItems.Count);

            PopUpMenuBackgroundColor = color;
            OnPropertyChanged("MenuTitle");
            OnPropertyChanged("ListViewHeight");
            OnPropertyChanged("BackgroundColor");

            // Android adds 50, so 3 items give 230, and other platforms keep the value above. The
            // new PopupMenu receives the platform value.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    ListViewHeight = (AllMenuItems.Count * 40) + (20 * AllMenuItems.Count);
                    break;
                case Device.Android:
                    ListViewHeight = (AllMenuItems.Count * 40) + (20 * AllMenuItems.Count) + 50;
                    break;
            }

            PopupMenu = new PopupMenu(ContextPage, ListViewHeight);
        }

        private Color _popUpMenuBackgroundColor;
        public Color PopUpMenuBackgroundColor
        {
            get => _popUpMenuBackgroundColor;
            set
            {
                _popUpMenuBackgroundColor = value;
                OnPropertyChanged(nameof(PopUpMenuBackgroundColor));
            }
        }

        /// <summary>
        /// Unwrapped entity out of the observable entity that also implments IEntity. Populated every time SelectedItem is set.
        /// </summary>
        public IEntity SelectedEntity { get; private set; }

        /// <summary>
        /// Observable object wrapper, acts like a view of the DB model.
        /// </summary>
        public TCell _selectedItem;
        /// <summary>
        /// Null assignments are ignored.
        /// </summary>
        public TCell SelectedItem
        {
            get => _selectedItem;

            set
            {
                if (Equals(value, null))
                {
                    return;
                }

                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
                // OpenSelectItemPage runs while _selectedItem still holds the tapped cell but
                // before SelectedEntity is updated, so there SelectedEntity still holds the
                // previous selection.
                OpenSelectItemPage();
                SelectedEntity = _selectedItem.DBEntity as T;
                // Clears the backing field without a change notification, so the getter returns
                // null afterwards.
                _selectedItem = default(TCell);
            }
        }

        public abstract void OpenSelectItemPage();

        /// <summary>
        /// Counts menu items and is not a measured height.
        /// </summary>
        public double Height => AllMenuItems.Count;

        bool _isRefreshing = false;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        /// <summary>
        /// Each read creates a new Command, and IsRefreshing stays true until RefreshData
        /// completes.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    await RefreshData();
                    IsRefreshing = false;
                });
            }
        }

        public virtual async System.Threading.Tasks.Task RefreshData()
        {
            // The project sync is awaited, the image upload is called without awaiting, and the
            // cells are refreshed after the sync.
            await SyncCloudTaskManager.SyncProjects(true);
            AzureImageUpladingTaskManager.UploadAllImages(true);
            RefreshList();
        }

        /// <summary>
        /// IsEmptyList is always set to the opposite value.
        /// </summary>
        public bool IsListVisible
        {
            get => _isListVisible;
            set
            {
                _isListVisible = value; 
                OnPropertyChanged("IsListVisible");

                if (_isListVisible == true)
                {
                    IsEmptyList = false;
                }
                else
                {
                    IsEmptyList = true;
                }
            }
        }

        bool _isEmptyList;
        public bool IsEmptyList
        {
            get { return _isEmptyList; }
            set
            {
                _isEmptyList = value;
                OnPropertyChanged("IsEmptyList");
            }
        }
    }
}
