/*
 * Holds the bindable state of the archived projects page and forwards user actions to the
 * interactor. The constructor takes the interactor from the data store and links it to this
 * presenter and to the router. It then has the interactor push the title, subtitle, bottom button
 * and the first load before the page binds. The more menu leaves as a Menu message on
 * MessagingCenter for the message manager to draw.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Messages;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ArchivedProjects;
using SharedCore.UI.Scene.ArchivedProjects;
using Xamarin.Forms;

namespace Core.UI.Scene.ArchivedProjects
{
    /// <summary>
    /// Presenter of the archived projects page.
    /// </summary>
    public class ArchivedProjectsPresenter : PresenterBase, ArchivedProjectsDisplayLogic
    {
        private ObservableCollectionFast<ArchivedProjectsModel.DisplayedProject> _allItems = new ObservableCollectionFast<ArchivedProjectsModel.DisplayedProject>();
        private bool _isListVisible = true;
        private bool _isRefreshing;
        private ArchivedProjectsModel.DisplayedProject _selectedItem;

        public ArchivedProjectsBusinessLogic Interactor { get; private set; }
        public ArchivedProjectsDataStore DataStore { get; private set; }

        public ArchivedProjectsPresenter(ArchivedProjectsDataPassing dataPassing)
        {
            DataStore = dataPassing?.DataStore;
            Interactor = DataStore as ArchivedProjectsBusinessLogic;
            if (Interactor != null)
            {
                // Must precede LoadData: Search returns early while the interactor has no
                // presenter.
                Interactor.Presenter = this;
                Interactor.Router = dataPassing as ArchivedProjectsRoutingLogic;
                Interactor.UpdateTitle();
                Interactor.UpdateSubtitle();
                Interactor.UpdateBottomButton();
                Interactor.LoadData();
            }
        }

        public ObservableCollectionFast<ArchivedProjectsModel.DisplayedProject> AllItems
        {
            get { return _allItems; }
            set { SetProperty(ref _allItems, value); }
        }

        /// <summary>
        /// No change notification is raised when this is replaced; the interactor watches the
        /// PropertyChanged of the object that is current when it starts watching.
        /// </summary>
        public ArchivedProjectsModel.FilterFormFileds FilterFormFileds { get; set; } = new ArchivedProjectsModel.FilterFormFileds();

        public bool IsListVisible
        {
            get { return _isListVisible; }
            set { SetProperty(ref _isListVisible, value); }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        public ArchivedProjectsModel.DisplayedProject SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // The selection is raised, passed to the interactor, then cleared and raised
                // again, so the row loses its highlight and a later tap on the same project sets a
                // new value.
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
                if (value != null)
                {
                    Interactor?.ClickOnItem(value.DBEntity);
                    _selectedItem = null;
                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }

        public async Task RefreshData()
        {
            if (Interactor != null)
            {
                await Interactor.RefreshDataAsync();
            }
        }

        public void DisplayMoreMenu(string title, IList<ImageMenuItem> menuItems)
        {
            // Sent with object as the sender type, which matches the message manager's object
            // subscription.
            MessagingCenter.Send<object, Message>(this, Message.KeyMessage, new Message
            {
                Type = MessageType.Menu,
                Title = title,
                MenuItems = menuItems?.ToList()
            });
        }

        public void SetListVisable(bool v)
        {
            IsListVisible = v;
        }

        /// <summary>
        /// IsRefreshing drives the pull-to-refresh spinner and is cleared once the sync ends; the
        /// reload itself is posted to the main thread and may land after that.
        /// </summary>
        public Command RefreshCommand => new Command(async () =>
        {
            IsRefreshing = true;
            await RefreshData();
            IsRefreshing = false;
        });

        public Command SearchCommand => new Command(() => Interactor?.Search());

        /// <summary>
        /// Parameters of any other type are ignored.
        /// </summary>
        public Command MoreCommand => new Command(item =>
        {
            if (item is ArchivedProjectsModel.DisplayedProject displayedProject)
            {
                Interactor?.ClickOnMore(displayedProject.DBEntity);
            }
        });
    }
}
