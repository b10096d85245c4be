/*
 * Hosts the sensor purchase page, with a web view whose finished navigations are passed to the
 * presenter. The constructor makes sure a router with a data store exists and links the router
 * back to this page. It then builds the presenter and makes it the binding context. When the page
 * is placed inside a NavigationPage, the bar colours are taken from the current theme.
 */
using Core.Utility;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace SharedCode.UI.Scene.BuySensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuySensorPage : ContentPage
    {
        public BuySensorPresenter Presenter { get; private set; }

        /// <summary>
        /// Opened by route key with a BuySensorRouter; without one a fresh router and interactor
        /// are built.
        /// </summary>
        public BuySensorPage(BuySensorDataPassing dataPassing)
        {
            InitializeComponent();

            // The passed object is replaced when it is not a BuySensorRouter, or when its
            // DataStore is null. A non-router argument is dropped entirely.
            if (!(dataPassing is BuySensorRouter router) || router.DataStore == null)
            {
                router = new BuySensorRouter { DataStore = new BuySensorInteractor() };
                dataPassing = router;
            }
            // The router needs the page to navigate from, so it is set whichever router is used.
            router.ScenePage = this;

            Presenter = new BuySensorPresenter(dataPassing);
            BindingContext = Presenter;
            On<iOS>().SetUseSafeArea(true);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // The bar colours are set only when the parent is a NavigationPage. Other hosts leave
            // them unchanged.
            if (Parent is NavigationPage navigationPage)
            {
                navigationPage.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                navigationPage.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
            }
        }

        void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            // The loaded URL goes to the presenter. A null Presenter makes the event a no-op.
            Presenter?.WebPageLoaded(e.Url);
        }
    }
}
