/*
 * Code-behind of the user list page. It builds or accepts the router that carries the interactor,
 * hands it to a new presenter that becomes the binding context, and forwards lifecycle and list
 * events to that presenter. Appearing starts watching form updates and then reloads the list, and
 * disappearing stops watching, so the two calls always come in pairs.
 */
using Core.Utility;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ManageUsers
{
    /// <summary>
    /// The company's users, or who sees one project (route "ManageUsersPage").
    /// </summary>
    public partial class ManageUsersPage : ContentPage
    {
        public ManageUsersPresenter Presenter { get; private set; }

        public ManageUsersPage(ManageUsersDataPassing dataPassing)
        {
            InitializeComponent();

            // A null argument gets a fresh router and interactor here, with NavigatedFrom set to
            // "Master".
            if (dataPassing == null)
            {
                dataPassing = new ManageUsersRouter
                {
                    DataStore = new ManageUsersInteractor { NavigatedFrom = "Master" }
                };
            }
            // The router pushes and pops pages through this page's Navigation, so it needs the
            // page before any routing happens.
            if (dataPassing is ManageUsersRouter router)
            {
                router.ScenePage = this;
            }

            Presenter = new ManageUsersPresenter(dataPassing);
            BindingContext = Presenter;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            Presenter?.Interactor?.WatchFormUpdate();
            // Reloaded on every appearance, so edits and invitations made on the pages opened
            // from here show up.
            if (Presenter != null)
            {
                await Presenter.GetUserList();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Presenter?.Interactor?.UnWatchFormUpdate();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent is NavigationPage navigationPage)
            {
                navigationPage.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                navigationPage.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
            }
        }

        /// <summary>
        /// Returning true stops the default pop, so leaving is handled by the cancel command, which
        /// runs the interactor's CancelAsync.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Presenter.CancelCommand.Execute(this);
            return true;
        }

        void UsersListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is ManageUsersFields user)
            {
                Presenter.EditCommand.Execute(user);
            }
            // Clearing the selection keeps no row highlighted after the tap has been handled.
            usersListView.SelectedItem = null;
        }

        void ProjectAccess_OnToggled(object sender, ToggledEventArgs e)
        {
            // The switch sits in a list row, so its binding context is that row's user. A sender
            // without such a context is ignored.
            if ((sender as BindableObject)?.BindingContext is ManageUsersFields user)
            {
                Presenter.ProjectAccessChanged(user, e.Value);
            }
        }
    }
}
