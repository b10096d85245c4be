/*
 * Hosts a QR code scanning screen whose presenter is built from the passed data-passing object and
 * bound as the page's binding context. The constructor also registers the page on that object as
 * its router scene page and hands the XAML QR code view to the presenter. Scanning runs only while
 * the page is visible: it starts on appearing and stops on disappearing.
 */
using Core.Utility;
using Core.Utility.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SharedCode.UI.Scene.ScanQRCode
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanQRCodePage
    {
        #region Data
        
        /// <summary>
        /// Gets or set the presenter
        /// </summary>
        public ScanQRCodePresenter Presenter { get; private set; }
        private ScanQRCodeDataPassing _dataPassing;
        #endregion
        #region Constructor
        public ScanQRCodePage(ScanQRCodeDataPassing dataPassing)
        {
            InitializeComponent();
            // Sets the two buttons' starting visual states so the scan button reads as active and
            // the locate button as not selected.
            VisualStateManager.GoToState(btnScanSensor, "Normal");
            VisualStateManager.GoToState(btnLocateSensor, "Unselected");

            if(dataPassing != null)
            {
                _dataPassing = dataPassing;
                (dataPassing as ScanQRCodeRouter).ScenePage = this;
            }

            Presenter = new ScanQRCodePresenter(dataPassing);

            BindingContext = Presenter;
            // The subtitle is shown only when the data store has a section.
            ShowSubTitle = dataPassing.DataStore.section != null;

            var qrCodeView = QRCodeView;
            Presenter.QRCodeView = qrCodeView;
            NavigationPage.SetHasNavigationBar(this, false);

            //Fix for iPx devices.
            if(Device.RuntimePlatform == Device.iOS)
            {
                (btnLocateSensor.Parent as Grid).Margin = new Thickness(0, 0, 0, 24);
            }
        }
        
        /// <summary>
        /// Handle hardware back button after disable nav bar back button.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Presenter.CancelCommand.Execute(this);
            // Returning true consumes the hardware back press, so the default page pop does not
            // run and the cancel command decides what happens.
            return true;
        }

        #endregion

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Theme colours are applied only when the page sits inside a NavigationPage.
            if(Parent is NavigationPage navigationPage)
            {
                navigationPage.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                navigationPage.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
            }
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();

            Presenter.StartScanning();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Pairs with StartScanning in OnAppearing so scanning does not continue while the page
            // is hidden.
            Presenter.StopScanning();
        }
    }
}
