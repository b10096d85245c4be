/*
 * Presenter of the user management scene. Its constructor takes the interactor out of the data
 * passing object, links it back to this presenter and to the router, then has it update the title,
 * subtitle and bottom button. The page binds to the grouped user list, the refresh flag and the
 * visibility flags here, and its commands and events go on to the interactor. A load runs from the
 * page to the presenter to the interactor and comes back through SetListView, which swaps in a
 * whole new collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Core.Utility.Custom;
using Core.Utility.Messages;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ManageUsers
{
    /// <summary>
    /// Binding context of the user management page. The router carries the interactor as its
    /// data store.
    /// </summary>
    public class ManageUsersPresenter : DetailPresenterBase, ManageUsersDisplayLogic
    {
        private ObservableCollection<ManageUsersList> _userGroups = new ObservableCollection<ManageUsersList>();
        private FilterFormFileds _filterFormFileds = new FilterFormFileds();
        private bool _isListVisible;
        private bool _isRefreshing;
        private bool _isProjectAccessEnabled = true;

        public ManageUsersDataPassing DataPassing { get; set; }
        public ManageUsersRoutingLogic Router { get; set; }
        public ManageUsersBusinessLogic Interactor { get; set; }

        /// <summary>
        /// dataPassing must not be null, and its DataStore must implement ManageUsersBusinessLogic,
        /// since the interactor is used right after without a check.
        /// </summary>
        public ManageUsersPresenter(ManageUsersDataPassing dataPassing)
        {
            DataPassing = dataPassing;
            Router = dataPassing as ManageUsersRoutingLogic;
            Interactor = dataPassing.DataStore as ManageUsersBusinessLogic;
            // The router and presenter are handed over before the three Update calls, so the
            // interactor can reach this presenter while they run.
            Interactor.Router = Router;
            Interactor.Presenter = this;

            Interactor.UpdateTitle();
            Interactor.UpdateSubtitle();
            Interactor.UpdateBottomButton();
        }

        public ObservableCollection<ManageUsersList> UserGroups
        {
            get => _userGroups;
            set
            {
                _userGroups = value;
                OnPropertyChanged(nameof(UserGroups));
            }
        }

        public FilterFormFileds FilterFormFileds
        {
            get => _filterFormFileds;
            set
            {
                _filterFormFileds = value;
                OnPropertyChanged(nameof(FilterFormFileds));
            }
        }

        /// <summary>
        /// Setting this also raises a change for IsEmptyVisible, which is computed from it and has
        /// no backing field.
        /// </summary>
        public bool IsListVisible
        {
            get => _isListVisible;
            set
            {
                SetProperty(ref _isListVisible, value);
                OnPropertyChanged(nameof(IsEmptyVisible));
            }
        }

        /// <summary>
        /// The empty-list message shows instead of the list.
        /// </summary>
        public bool IsEmptyVisible => !IsListVisible;

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        /// <summary>
        /// The project access switches are disabled while an update is on its way.
        /// </summary>
        public bool IsProjectAccessEnabled
        {
            get => _isProjectAccessEnabled;
            set => SetProperty(ref _isProjectAccessEnabled, value);
        }

        /// <summary>
        /// Each read builds a new Command. The tapped row arrives as the parameter, and anything
        /// that is not a ManageUsersFields reaches the interactor as null.
        /// </summary>
        public Command MoreCommand => new Command(item => Interactor?.ClickOnMore(item as ManageUsersFields));

        public Command EditCommand => new Command(item => Interactor?.Edit(item as ManageUsersFields));

        public Command RefreshCommand => new Command(async () => await GetUserList());

        public Command CancelCommand => new Command(async () => await Interactor.CancelAsync());

        /// <summary>
        /// IsRefreshing is true only while the interactor's call is pending, so a bound refresh
        /// indicator shows during the load.
        /// </summary>
        public async Task GetUserList()
        {
            IsRefreshing = true;
            var groups = await Interactor.GetUserList();
            SetListView(groups);
            IsRefreshing = false;
        }

        public void SetListView(List<ManageUsersList> user)
        {
            // A null result becomes an empty list, so zero groups gives IsListVisible false and
            // IsEmptyVisible true. Any counts groups, not users, so a single group with no users
            // still shows the list.
            UserGroups = new ObservableCollection<ManageUsersList>(user ?? new List<ManageUsersList>());
            IsListVisible = UserGroups.Any();
        }

        public void AllowSwitchProjectAccess(bool allow)
        {
            IsProjectAccessEnabled = allow;
        }

        /// <summary>
        /// Called by the page when a project access switch changes.
        /// </summary>
        public void ProjectAccessChanged(ManageUsersFields user, bool hasAccess)
        {
            Interactor?.UpdateProjectAccess(user, hasAccess);
        }

        /// <summary>
        /// The popup is raised by a MessagingCenter message under "message", with this presenter as
        /// the sender. menuItems must not be null, since ToList is called on it.
        /// </summary>
        public void DisplayMoreMenu(string title, IList<ImageMenuItem> menuItems)
        {
            MessagingCenter.Send<object, Message>(this, "message", new Message
            {
                Type = MessageType.PopUpCustom,
                Title = title,
                MenuItems = menuItems.ToList()
            });
        }

        /// <summary>
        /// The bottom button invites a new user.
        /// </summary>
        protected override void ExecuteBottomButtonCommand()
        {
            Interactor?.RouteToAddUser();
        }
    }
}
