/*
 * Holds the bindable state of the projects screen and forwards user input to the interactor, which
 * writes its results back through the display methods. The constructor takes the router and data
 * store from the data passing object. When the store is also the business logic, the constructor
 * wires itself in and starts the first title, button and list load. Two tabs share one selection
 * property: own projects live in AllItems and client projects in GroupedProjects, each with its
 * own filter field and refresh flag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.DialogUtil;
using Core.Utility.Messages;
using SharedCode.UI.Models;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;

namespace Core.UI.Scene.ListProjects
{
    /// <summary>
    /// Presenter of the projects screen; the page binds to it. It wires itself to the interactor
    /// and router handed over through the data passing object.
    /// </summary>
    public class ListProjectsPresenter : PresenterBase, ListProjectsDisplayLogic
    {
        #region variables
        /// <summary>
        /// LocalStorage key marking that the guest notice has been shown.
        /// </summary>
        private const string KeyAnonymousPopupShown = "Core.UI.Scene.ListProjects.KeyAnonymousPopupShown";
        /// <summary>
        /// Field initializers run before the constructor body, so AllItems and both filter fields
        /// already exist when the constructor's LoadData searches.
        /// </summary>
        private ObservableCollectionFast<DisplayedProject> _allItems = new ObservableCollectionFast<DisplayedProject>();
        private IEnumerable<IGrouping<string, DisplayedProject>> _groupedProjects = new List<IGrouping<string, DisplayedProject>>();
        /// <summary>
        /// Lists start visible until the first search reports whether it found anything.
        /// </summary>
        private bool _isListVisible = true;
        private bool _isClientListVisible = true;
        private bool _isRefreshing;
        private bool _isClientsRefreshing;
        private int _activeTab;
        private DisplayedProject _selectedItem;
        #endregion

        #region VIP
        public ListProjectsBusinessLogic Interactor { get; private set; }
        public ListProjectsDataStore DataStore { get; private set; }
        public ListProjectsRoutingLogic Router { get; private set; }
        #endregion

        public ListProjectsPresenter(ListProjectsDataPassing dataPassing)
        {
            // Either cast may give null. Without an interactor the page still binds, but nothing
            // loads.
            Router = dataPassing as ListProjectsRoutingLogic;
            DataStore = dataPassing?.DataStore;
            Interactor = DataStore as ListProjectsBusinessLogic;

            if (Interactor != null)
            {
                // Presenter and Router are set before the update calls because each of those calls
                // reports back through Presenter.
                Interactor.Presenter = this;
                Interactor.Router = Router;
                Interactor.UpdateTitle();
                Interactor.UpdateSubtitle();
                Interactor.UpdateBottomButton();
                Interactor.LoadData();
            }
        }

        #region DisplayLogic
        public ObservableCollectionFast<DisplayedProject> AllItems
        {
            get { return _allItems; }
            set { SetProperty(ref _allItems, value); }
        }

        public IEnumerable<IGrouping<string, DisplayedProject>> GroupedProjects
        {
            get { return _groupedProjects; }
            set { SetProperty(ref _groupedProjects, value); }
        }

        public FilterFormFileds ProjectsFilterField { get; set; } = new FilterFormFileds();

        public FilterFormFileds ClientsFilterField { get; set; } = new FilterFormFileds();

        public int ActiveTab
        {
            get { return _activeTab; }
            set { SetProperty(ref _activeTab, value); }
        }

        /// <summary>
        /// Awaits the interactor's sync and reload; with no interactor it returns at once.
        /// </summary>
        public async Task RefreshData()
        {
            if (Interactor != null)
            {
                await Interactor.RefreshDataAsync();
            }
        }

        /// <summary>
        /// The menu is drawn by the app's message receiver as an action sheet.
        /// </summary>
        public void DisplayMoreMenu(string title, IList<ImageMenuItem> menuItems)
        {
            // A null list is sent on as a null MenuItems.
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

        public void SetClientListVisable(bool v)
        {
            IsClientListVisible = v;
        }
        #endregion

        #region Bindings
        public bool IsListVisible
        {
            get { return _isListVisible; }
            set { SetProperty(ref _isListVisible, value); }
        }

        public bool IsClientListVisible
        {
            get { return _isClientListVisible; }
            set { SetProperty(ref _isClientListVisible, value); }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        public bool IsClientsRefreshing
        {
            get { return _isClientsRefreshing; }
            set { SetProperty(ref _isClientsRefreshing, value); }
        }

        /// <summary>
        /// The new-project button and the row menus are hidden while projects are picked.
        /// </summary>
        public bool IsButtonVisible => DataStore?.OpenFor != OpenType.Selection;

        /// <summary>
        /// Only producer companies have client projects, so only they see the tab headers.
        /// </summary>
        public TabDisplayMode TabViewDisplayMode =>
            !Account.Current.IsAnonymous && Account.Current.CompanyUUID != null && Account.Current.Type == PlatformCompanyType.Producer && DataStore?.OpenFor != OpenType.Selection
                ? TabDisplayMode.Text
                : TabDisplayMode.NoHeader;

        /// <summary>
        /// Read from the current theme on each get.
        /// </summary>
        public Color TabTitleColor => ThemeManager.Current.NavToolBarTextColor;

        /// <summary>
        /// Setting a row opens it; the selection is cleared again so the row can be tapped twice.
        /// Both tabs' lists bind here, so the other list's echo of the same row is ignored.
        /// </summary>
        public DisplayedProject SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // The early return also ignores the null written back after the selection is
                // cleared.
                if (value == _selectedItem) return;
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
                if (value != null)
                {
                    // The interactor receives the row's store entity, not the displayed row.
                    Interactor?.ClickOnItem(value.DBEntity);
                    _selectedItem = null;
                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each get builds a new command. IsRefreshing stays true only while the refresh is
        /// awaited.
        /// </summary>
        public Command RefreshCommand => new Command(async () =>
        {
            IsRefreshing = true;
            await RefreshData();
            IsRefreshing = false;
        });

        /// <summary>
        /// Uses its own flag, so the two tabs' refresh indicators are independent.
        /// </summary>
        public Command ClientProjectRefreshCommand => new Command(async () =>
        {
            IsClientsRefreshing = true;
            if (Interactor != null)
            {
                await Interactor.RefreshClientsProjects();
            }
            IsClientsRefreshing = false;
        });

        public Command SearchCommand => new Command(() => Interactor?.Search());

        public Command ClientProjectSearchCommand => new Command(() => Interactor?.Search(true));

        /// <summary>
        /// Parameters that are not a displayed project are ignored.
        /// </summary>
        public Command MoreCommand => new Command(item =>
        {
            if (item is DisplayedProject displayedProject)
            {
                Interactor?.ClickOnMore(displayedProject.DBEntity);
            }
        });

        /// <summary>
        /// The page base's shared bottom button adds a project.
        /// </summary>
        protected override void ExecuteBottomButtonCommand()
        {
            Interactor?.Add();
        }
        #endregion

        /// <summary>
        /// Guests are told once (per install) that their projects stay on this phone until they
        /// create a company, which they may do right away.
        /// </summary>
        public async void ShowAnonymousPopupIfNecessary()
        {
            // Skipped for non-guest accounts, in selection mode, and once the flag has been
            // stored.
            if (!Account.Current.IsAnonymous || DataStore?.OpenFor == OpenType.Selection || LocalStorage.GetBool(KeyAnonymousPopupShown))
            {
                return;
            }
            // The flag is saved and committed before the dialog, so choosing "remind me later"
            // also ends the notice.
            LocalStorage.Save(KeyAnonymousPopupShown, true);
            LocalStorage.Commit();
            // A true answer means the create-company button was chosen.
            if (await Dialog.ConfirmAsync(StringService.GetLocalizedString("login_continue_as_guest"),
                StringService.GetLocalizedString("guest_mode_projects_message"),
                StringService.GetLocalizedString("login_create_new_company"),
                StringService.GetLocalizedString("remind_me_later")))
            {
                Interactor?.CreateNewCompany();
            }
        }
    }
}
