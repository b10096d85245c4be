/*
 * Code-behind for a BLE sensor scan page: it builds a presenter from the incoming data-passing
 * object, registers itself as that router's scene view, and binds to the presenter. The
 * presenter's Interactor subscribes to database, BLE and heartbeat events while the page is shown
 * and unsubscribes when it is hidden.
 */
using Core.Utility;
using Core.Utility.Pages;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SharedCode.UI.Scene.ScanBLESensors
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanBLESensorsPage : CustomNavBarPage
    {
        /// <summary>
        /// Serves as the BindingContext; its Interactor holds the event subscriptions.
        /// </summary>
        private ScanBLESensorsPresenter ContextPresenter;

        private ScanBLESensorsDataPassing _dataPassing;

        public ScanBLESensorsPage(ScanBLESensorsDataPassing nextDataPassing)
        {
            InitializeComponent();

            VisualStateManager.GoToState(btnLocateSensor, "Normal");
            VisualStateManager.GoToState(btnScanSensor, "Unselected");

            _dataPassing = nextDataPassing;

            // The subtitle shows only when the data store has a non-null section.
            this.ShowSubTitle = nextDataPassing.DataStore.section != null;

            ContextPresenter = new ScanBLESensorsPresenter(_dataPassing);
            (_dataPassing as ScanBLESensorsRouter).SceneView = this;
            BindingContext = ContextPresenter;

            NavigationPage.SetHasNavigationBar(this, false);

            // On iOS, the grid holding btnLocateSensor gets a 24-unit bottom margin.
            if (Device.RuntimePlatform == Device.iOS)
            {
                ((btnLocateSensor.Parent as Grid) as View).Margin = new Thickness(0, 0, 0, 24);
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Bar colours are applied only when the page is hosted in a NavigationPage.
            if (Parent is NavigationPage page)
            {
                page.BarBackgroundColor = Core.Utility.ThemeManager.Current.LannelorBackgroundColor;
                page.BarTextColor = Core.Utility.ThemeManager.Current.NavToolBarTextColor;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ContextPresenter.Interactor.UnsubscripbDBUpdate();
            ContextPresenter.Interactor.UnSubscribeBLEEvents();
            ContextPresenter.Interactor?.UnsubscriptHeartBeat();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // These calls pair with those in OnDisappearing, so each appear/disappear cycle adds
            // and removes one set of subscriptions.
            ContextPresenter.Interactor.SubscriptDBUpdate();
            ContextPresenter.Interactor.SubscribeBLEEvents();
            ContextPresenter.Interactor?.SubscriptHeartBeat();
        }

        private void ScanSensors_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            Task.Delay(500);

            var listView = sender as Core.Utility.Custom.CommonListView;
            // Clears the selection after every non-null tap.
            if (listView != null)
                listView.SelectedItem = null;
        }
    }
}
