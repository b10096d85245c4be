/*
 * Hosts the archived-projects list screen and wires its presenter, interactor and router together
 * when the page is built. The presenter becomes the binding context, so the XAML list binds to it.
 * Each time the page appears it refreshes data and subscribes the interactor to database,
 * filter-form and heartbeat updates, and it unsubscribes from the same three when the page
 * disappears. Tapping a row clears the selection after a short pause.
 */
using Core.UI.Scene.ArchivedProjects;
using Core.UI.Views;
using Core.Utility;
using Core.Utility.Pages;
using SharedCode.UI;
using System;
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;
using ListView = Xamarin.Forms.ListView;


namespace SharedCode.UI.Scene.ArchivedProjects
{
    public partial class ArchivedProjectsPage : ListViewPage
    {
        /// <summary>
        /// Clean Architecture presenter
        /// </summary>
        private ArchivedProjectsPresenter ContextPresenter;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:SharedCode.UI.Scene.ArchivedProjects.ArchivedProjectsPage"/> class.
        /// </summary>
        public ArchivedProjectsPage(ArchivedProjectsDataPassing dataPassing)
        {
            InitializeComponent();
            // SetUp must run before BindingContext is assigned, because it is what creates
            // ContextPresenter; reversing the order would bind to null.
            SetUp();
            BindingContext = ContextPresenter;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            // Row separators stay visible only on Android; every other platform hides them.
            if (Device.RuntimePlatform != Device.Android)
            archivedProjects.SeparatorVisibility = SeparatorVisibility.None;
        }

        /// <summary>
        /// Sets up the clean architecture.
        /// </summary>
        private void SetUp()
        {
            // The router reads from the interactor through DataStore and receives this page as
            // SceneView, so navigation can start from the page; the presenter reaches both through
            // the router.
            var interactor = new ArchivedProjectsInteractor();
            ArchivedProjectsDataPassing passing = new ArchivedProjectsRouter { DataStore = interactor };
            ContextPresenter = new ArchivedProjectsPresenter(passing);
            (passing as ArchivedProjectsRouter).SceneView = this;
        }

        /// <summary>
        /// Runs when the page is placed in a NavigationPage, so the bar colours come from the
        /// current theme at that moment.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent is NavigationPage nav)
            {
                nav.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                nav.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
            }
        }

        /// <summary>
        /// Hides the keyboard.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Argument.</param>
        private void HideKeyboard(object sender, EventArgs args)
        {
            ContextPresenter.HideKeyboard.Execute(this);
        }

        /// <summary>
        /// Raises the disappearing event.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // These three calls undo the subscriptions made in OnAppearing, so updates stop while
            // the page is hidden.
            ContextPresenter.Interactor?.UnsubscripbDBUpdate();
            ContextPresenter.Interactor?.UnWatchFilterFormUpdate();
            ContextPresenter.Interactor?.UnsubscriptHeartBeat();
        }

        /// <summary>
        /// Raises the appearing event.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            MainPage.mainPage.IsGestureEnabled = true;

            // The refresh task is not awaited, so the subscriptions below start without waiting
            // for it.
            ContextPresenter.Interactor?.RefreshDataAsync();
            ContextPresenter.Interactor?.SubscriptDBUpdate();
            ContextPresenter.Interactor?.WatchFilterFormUpdate();
            ContextPresenter.Interactor?.SubscriptHeartBeat();

        }

        /// <summary>
        /// Tapped on the  item
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Argumenet.</param>
        private async void ArchivedProjects_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }

            // After the 500 ms pause the highlight is cleared, so the same row can be tapped
            // again.
            await Task.Delay(500);

            // Add slight delay to remove highlight
            if (sender is ListView listView)
            {
                listView.SelectedItem = null;
            }
        }
    }
}
