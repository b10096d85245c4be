/*
 * Holds the bindable state of the mixes page and turns view actions into interactor calls. The
 * constructor takes the interactor from the data store and links both itself and the router to it.
 * It then asks for the title, subtitle, bottom button and first load, and only after that
 * subscribes to store changes. Presenter must be set before these calls, since the interactor's
 * display steps do nothing without it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Core.Utility.Custom;
using Core.Utility.Messages;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace Core.UI.Scene.ListSRMixes
{
    /// <summary>
    /// Presenter of the mixes page. The page has no appearing hooks, so the presenter loads the
    /// list and follows store changes from the start.
    /// </summary>
    public class ListSRMixesPresenter : PresenterBase, ListSRMixesDisplayLogic
    {
        private ObservableCollection<DisplayedConcreteMix> _allItems = new ObservableCollection<DisplayedConcreteMix>();
        private bool _isRefreshing;
        private bool _isListVisible = true;
        private bool _isEditable;
        private DisplayedConcreteMix _selectedItem;

        public ListSRMixesBusinessLogic Interactor { get; private set; }
        public ListSRMixesDataStore DataStore { get; private set; }

        public ListSRMixesPresenter(ListSRMixesDataPassing dataPassing)
        {
            DataStore = dataPassing?.DataStore;
            // The data store doubles as the interactor. If it does not implement the business
            // logic, nothing is wired and the page stays empty.
            Interactor = DataStore as ListSRMixesBusinessLogic;
            if (Interactor != null)
            {
                Interactor.Presenter = this;
                Interactor.Router = dataPassing as ListSRMixesRoutingLogic;
                Interactor.UpdateTitle();
                Interactor.UpdateSubtitle();
                Interactor.UpdateBottomButton();
                Interactor.LoadData();
                Interactor.SubscriptDBUpdate();
            }
        }

        public ObservableCollection<DisplayedConcreteMix> AllItems
        {
            get { return _allItems; }
            set { SetProperty(ref _allItems, value); }
        }

        public FilterFormFields FilterFormFields { get; set; } = new FilterFormFields();

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        public bool IsListVisible
        {
            get { return _isListVisible; }
            set { SetProperty(ref _isListVisible, value); }
        }

        /// <summary>
        /// Row menus and the new-mix button are shown only outside Selection, with mix rights.
        /// </summary>
        public bool IsEditable
        {
            get { return _isEditable; }
            set { SetProperty(ref _isEditable, value); }
        }

        public DisplayedConcreteMix SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
                // A tap is forwarded and the selection is cleared at once, raising the change
                // again. As a result the list keeps no highlight, and the same row can be tapped
                // again.
                if (value != null)
                {
                    Interactor?.ClickOnItem(value.DBEntity, true);
                    _selectedItem = null;
                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }

        public void SetListVisable(bool v)
        {
            IsListVisible = v;
        }

        public void DisplayMoreMenu(string name, IList<ImageMenuItem> menuItems)
        {
            // The menu is sent as a MessagingCenter message of type Menu under Message.KeyMessage,
            // with the items copied into a new list.
            MessagingCenter.Send<object, Message>(this, Message.KeyMessage, new Message
            {
                Type = MessageType.Menu,
                Title = name,
                MenuItems = menuItems?.ToList()
            });
        }

        public Command SearchCommand => new Command(() => Interactor?.Search());

        public Command RefreshCommand => new Command(async () =>
        {
            // The spinner flag stays on while the sync and reload request run. Because the reload
            // is posted to the main thread, the rows may update just after the flag clears.
            IsRefreshing = true;
            if (Interactor != null)
            {
                await Interactor.RefreshDataAsync();
            }
            IsRefreshing = false;
        });

        public Command MoreCommand => new Command(item =>
        {
            // Only DisplayedConcreteMix parameters open the row menu; anything else is ignored.
            if (item is DisplayedConcreteMix mix)
            {
                Interactor?.ClickOnMore(mix.DBEntity);
            }
        });

        protected override void ExecuteBottomButtonCommand()
        {
            Interactor?.Add();
        }
    }
}
