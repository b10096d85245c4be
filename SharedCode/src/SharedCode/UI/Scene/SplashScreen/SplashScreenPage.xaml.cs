using Xamarin.Forms;

namespace SharedCode.UI.Scene.SplashScreen
{
    /// <summary>
    /// First page at launch (route "Splash"). Once shown, it starts the app services and moves on
    /// to the start page.
    /// </summary>
    public partial class SplashScreenPage : ContentPage
    {
        private readonly SplashScreenInteractor _interactor;

        public SplashScreenPage() : this(SplashScreenModel.SplashScreenOpenType.Launching)
        {
        }

        public SplashScreenPage(SplashScreenModel.SplashScreenOpenType openType)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            var router = new SplashScreenRouter { ScenePage = this };
            _interactor = new SplashScreenInteractor(router, openType);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Posted so the splash is drawn before the start-up work runs; the interactor itself
            // makes sure that work runs only once.
            Device.BeginInvokeOnMainThread(() => _interactor.Start());
        }
    }
}
