/*
 * Hosts the project list scene by wiring an interactor, a router and a presenter together and
 * binding the page to the presenter. The parameterless constructor builds its own interactor and
 * router, and for anonymous accounts it imports demo data before running the database migration.
 * The other constructor takes a router from the caller and hides the subtitle when the list is
 * opened for selection. OnAppearing refreshes data and starts four interactor subscriptions, and
 * OnDisappearing stops the same four, so the two lists must stay paired.
 */
using System;
using System.Threading.Tasks;
using Core.Utility.Localization;
using Core.Utility.Properties;
using Core.Utility.Services;
using SharedCode.UI.Models;
using Sentry;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Core.BLE;
using Core.UI.Views;
using NavigationPage = Xamarin.Forms.NavigationPage;
using ListView = Xamarin.Forms.ListView;

namespace Core.UI.Scene.ListProjects
{
    using Authentication.Model;
    using Core.Utility;
    using Core.Utility.Pages;
    using Views;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListProjectsPage : CustomNavBarPage
    {
        /// <summary>
        /// Set by both constructors and used as the binding context; every lifecycle and event
        /// handler reaches the interactor through it.
        /// </summary>
        private ListProjectsPresenter ContextPresenter;
        /// <summary>
        /// Assigned only by the constructor that receives a router, so it stays null when the page
        /// is built without arguments.
        /// </summary>
        ListProjectsDataPassing _listProjectsDataPassing;
        ListProjectsRouter _router;

        public ListProjectsPage()
        {
            // Set before InitializeComponent, so the subtitle state is already known when the XAML
            // loads.
            ShowSubTitle = !Authentication.Model.Account.Current.IsAnonymous;
            InitializeComponent();
            SetUp();
            BindingContext = ContextPresenter;

            // As the projects list did before it: anonymous accounts get the demo data, then the
            // V1 to V2 database migration runs when its flag is set.
            if (Authentication.Model.Account.Current.IsAnonymous)
            {
                // The demo data is imported first and then corrected, so this order is kept.
                SyncTasks.ImportTaskManager.ImportDemoData();
                SyncTasks.ImportTaskManager.FixImportedDemoData();
            }

            // Runs for every account, not only anonymous ones.
            SyncTasks.DBMigrationTaskManager.MigrateDBV1ToV2(this);
            NavigationPage.SetHasNavigationBar(this, false);

            if (Device.RuntimePlatform == Device.iOS)
            {
                btnNewProject.Margin = new Thickness(25, 19, 25, 33);
            }

            if (AppProperties.Instance().IsLoggedOut)
            {
                // A logged-out user sees the button in its "Disabled" visual state.
                VisualStateManager.GoToState(btnNewProject, "Disabled");
            }
        }

        /// <summary>
        /// The router serves as the data-passing object, with the interactor as its data store, and
        /// the presenter is built from it. Setting SceneView lets the router act from this page.
        /// </summary>
        private void SetUp()
        {
            ListProjectsInteractor interactor = new ListProjectsInteractor();
            ListProjectsDataPassing listProjectsDataPassing= new ListProjectsRouter();
            listProjectsDataPassing.DataStore = interactor;
            ContextPresenter = new ListProjectsPresenter(listProjectsDataPassing);
            (listProjectsDataPassing as ListProjectsRouter).SceneView = this;
        }

        /// <summary>
        /// The argument is cast to ListProjectsRouter and used straight away, so it must be that
        /// type.
        /// </summary>
        public ListProjectsPage(ListProjectsDataPassing listProjectsDataPassing)
        {
            InitializeComponent();

            SetControlTemplate();

            _listProjectsDataPassing = listProjectsDataPassing;
            _router = listProjectsDataPassing as ListProjectsRouter;
            _router.SceneView = this;

            ContextPresenter = new ListProjectsPresenter(listProjectsDataPassing);
            BindingContext = ContextPresenter;

            On<iOS>().SetUseSafeArea(true);
            NavigationPage.SetHasNavigationBar(this, false);

            // In selection mode the subtitle is hidden and the constructor returns early; every
            // other mode shows it.
            if (ContextPresenter.DataStore.OpenFor == OpenType.Selection)
            {
                ShowSubTitle = false;
                return;
            }

            ShowSubTitle = true;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Bar colours are applied only when the page sits inside a NavigationPage.
            if (Parent is NavigationPage navPage)
            {
                navPage.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                navPage.BarTextColor = ThemeManager.Current.NavToolBarTextColor;

                // Anonymous accounts get the disabled text colour on the new-project button.
                if (Account.Current.IsAnonymous)
                {
                    btnNewProject.TextColor = ThemeManager.Current.BackgroundColorDisabled;
                }
            }
        }

        private void HideKeyboard(object sender, EventArgs args)
        {
            ContextPresenter.HideKeyboard.Execute(this);
        }

        #region Forms Methods

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Each call is skipped if the presenter has no interactor.
            ContextPresenter.Interactor?.UnsubscripbDBUpdate();

            ContextPresenter.Interactor?.UnWatchFilterFormUpdate();

            ContextPresenter.Interactor?.UnsubscriptHeartBeat();
            ContextPresenter.Interactor?.UnWatchAccountChanged();
        }

        /// <summary>
        /// Handles on page appearing event.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Turns the main page's gesture back on each time this list comes into view.
            MainPage.mainPage.IsGestureEnabled = true;

            // Data is refreshed before the database, filter, heartbeat and account watchers are
            // started.
            ContextPresenter.Interactor?.RefreshDataAsync();
			ContextPresenter.Interactor?.SubscriptDBUpdate();

			ContextPresenter.Interactor?.WatchFilterFormUpdate();

            ContextPresenter.Interactor?.SubscriptHeartBeat();
            ContextPresenter.Interactor?.WatchAccountChanged();
            ContextPresenter.Interactor?.MarkRead();
            // Runs last, after the interactor work above.
            ContextPresenter.ShowAnonymousPopupIfNecessary();
        }
        #endregion

        private void ListProjects_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null) return;
            Task.Delay(500);
            if (sender is ListView lst)
            {
                // Clearing the selection removes the highlight after a tap.
                lst.SelectedItem = null;
            }
        }

        /// <summary>
        /// Handles SFTabView selection changed event 
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="selectionChangedEventArgs">selection changed event params</param>
        private void SfTabView_OnSelectionChanged(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs selectionChangedEventArgs)
        {
            var index = selectionChangedEventArgs.Index;
            // The tab index is passed on unchanged for the interactor to track the active tab.
            ContextPresenter.Interactor.UpdateActiveTab(index);
        }
    }
}
