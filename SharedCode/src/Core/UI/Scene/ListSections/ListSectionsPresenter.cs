/*
 * Backs the sections page. The constructor takes the data store from the router's data passing and
 * makes it the interactor. It links the interactor back to this presenter and the router, then
 * asks it for title, subtitle, bottom button and data. The interactor fills the bindable
 * properties through the display-logic calls. Row taps, the more button, pull-to-refresh and the
 * bottom button are all forwarded to the interactor, and the presenter itself holds only view
 * state.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Core.Utility.Custom;
using Core.Utility.Messages;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace Core.UI.Scene.ListSections
{
    /// <summary>
    /// Presenter of the sections page.
    /// </summary>
    public class ListSectionsPresenter : PresenterBase, ListSectionsDisplayLogic
    {
        private ObservableCollection<DisplayedSection> _allItems = new ObservableCollection<DisplayedSection>();
        private bool _isListVisible = true;
        private bool _isButtonVisible = true;
        private bool _isRefreshing;
        private DisplayedSection _selectedItem;

        public ListSectionsBusinessLogic Interactor { get; private set; }
        public ListSectionsDataStore DataStore { get; private set; }

        public ListSectionsPresenter(ListSectionsDataPassing dataPassing)
        {
            DataStore = dataPassing?.DataStore;
            // The store doubles as the interactor. When it is not a ListSectionsBusinessLogic,
            // nothing is wired and the page keeps its empty default list.
            Interactor = DataStore as ListSectionsBusinessLogic;
            if (Interactor != null)
            {
                // Presenter and Router are assigned before the Update calls and LoadData, since
                // those calls report back through them.
                Interactor.Presenter = this;
                Interactor.Router = dataPassing as ListSectionsRoutingLogic;
                Interactor.UpdateTitle();
                Interactor.UpdateSubtitle();
                Interactor.UpdateBottomButton();
                Interactor.LoadData();
            }
        }

        public ObservableCollection<DisplayedSection> AllItems
        {
            get { return _allItems; }
            set { SetProperty(ref _allItems, value); }
        }

        public bool IsListVisible
        {
            get { return _isListVisible; }
            set { SetProperty(ref _isListVisible, value); }
        }

        public bool IsButtonVisible
        {
            get { return _isButtonVisible; }
            set { SetProperty(ref _isButtonVisible, value); }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        /// <summary>
        /// Setting a row opens its sensors.
        /// </summary>
        public DisplayedSection SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
                if (value != null)
                {
                    Interactor?.ClickOnItem(value.DBEntity);
                    // Clearing the selection right after the click, with a second notification,
                    // leaves no row highlighted and lets the same row be tapped again.
                    _selectedItem = null;
                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }

        public void SetListVisable(bool v)
        {
            IsListVisible = v;
        }

        public void SetIsButtonVisible(bool v)
        {
            IsButtonVisible = v;
        }

        public void DisplayMoreMenu(string name, IList<ImageMenuItem> menuItems)
        {
            // The menu goes out as a Menu message on the shared message key, with the items copied
            // into a new list; a null item list gives a null MenuItems.
            MessagingCenter.Send<object, Message>(this, Message.KeyMessage, new Message
            {
                Type = MessageType.Menu,
                Title = name,
                MenuItems = menuItems?.ToList()
            });
        }

        public Command RefreshCommand => new Command(async () =>
        {
            // IsRefreshing stays true for the whole await, so the pull-to-refresh indicator shows
            // until the refresh ends. Without an interactor it drops back at once.
            IsRefreshing = true;
            if (Interactor != null)
            {
                await Interactor.RefreshDataAsync();
            }
            IsRefreshing = false;
        });

        public Command MoreCommand => new Command(item =>
        {
            // The command parameter is expected to be the row; any other parameter is ignored.
            if (item is DisplayedSection displayedSection)
            {
                Interactor?.ClickOnMore(displayedSection.DBEntity);
            }
        });

        protected override void ExecuteBottomButtonCommand()
        {
            Interactor?.Add();
        }
    }
}
