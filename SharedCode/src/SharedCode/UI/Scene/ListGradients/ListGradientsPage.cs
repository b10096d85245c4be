/*
 * Code-behind for a gradient list page: the constructor builds a presenter from the passed
 * data-passing object, registers the page as the router's scene view and binds the page to the
 * presenter. Showing and hiding the page starts and stops the interactor's database-update and
 * heartbeat subscriptions, and tap and pull-to-refresh events go to the presenter.
 */
using System;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace SharedCode.UI.Scene.ListGradients
{
    public partial class ListGradientsPage
    {       
        private ListGradientsPresenter ContextPresenter;
        private ListGradientsDataPassing _dataPassing;

        public ListGradientsPage(ListGradientsDataPassing nextDataPassing)
        {
            // The subtitle is shown only for accounts that are not anonymous, and this is set
            // before the XAML is loaded.
            ShowSubTitle = !Core.Authentication.Model.Account.Current.IsAnonymous;
            InitializeComponent();
            _dataPassing = nextDataPassing;
            // SetUp must run before BindingContext is assigned, or the page would bind to a null
            // presenter.
            SetUp();

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            BindingContext = ContextPresenter;
            NavigationPage.SetHasNavigationBar(this, false);
        }

        void SetUp()
        {
            // The cast requires the passed object to be a ListGradientsRouter.
            ContextPresenter = new ListGradientsPresenter(_dataPassing);
            (_dataPassing as ListGradientsRouter).SceneView = this;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent is NavigationPage navigationPage)
            {
                navigationPage.BarBackgroundColor = Core.Utility.ThemeManager.Current.LannelorBackgroundColor;
                navigationPage.BarTextColor = Core.Utility.ThemeManager.Current.NavToolBarTextColor;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ContextPresenter.Interactor.UnsubscripbDBUpdate();
            ContextPresenter.Interactor?.UnsubscriptHeartBeat();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This pairs with OnDisappearing, so updates arrive only while the page is visible.
            ContextPresenter.Interactor.SubscriptDBUpdate();
            ContextPresenter.Interactor?.SubscriptHeartBeat();
        }

        void Gradient_OnItemTapped(System.Object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Taps with no item data leave the selection unchanged.
            if (e.ItemData != null)
            {
                var item = (DisplayedGradient)e.ItemData;
                ContextPresenter.SelectedItem = item;
            }
        }

        void PullToRefresh_OnRefreshing(System.Object sender, System.EventArgs e)
        {
            ContextPresenter.RefreshCommand.Execute(null);
        }
    }
}
