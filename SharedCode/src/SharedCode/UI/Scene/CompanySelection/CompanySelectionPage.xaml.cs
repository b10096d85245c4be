using Core.Utility;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace SharedCode.UI.Scene.CompanySelection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanySelectionPage : ContentPage
    {
        public CompanySelectionPresenter Presenter { get; private set; }

        /// <summary>
        /// Opened by route key with a CompanySelectionRouter whose data store is the interactor;
        /// without one a fresh router and interactor are built.
        /// </summary>
        public CompanySelectionPage(CompanySelectionDataPassing dataPassing)
        {
            InitializeComponent();

            if (!(dataPassing is CompanySelectionRouter router) || router.DataStore == null)
            {
                router = new CompanySelectionRouter { DataStore = new CompanySelectionInteractor() };
                dataPassing = router;
            }
            router.SceneView = this;

            Presenter = new CompanySelectionPresenter(dataPassing);
            BindingContext = Presenter;
            On<iOS>().SetUseSafeArea(true);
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

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await Presenter.LoadCompanies();
        }

        /// <summary>
        /// Back goes through the router, which makes Main the root when the list was opened from
        /// the side menu.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Presenter.RouteBack();
            return true;
        }

        void Companies_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            Presenter.CompanyTapped(e.Item as CompanySelectionFields);
        }
    }
}
