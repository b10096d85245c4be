using Core.Utility;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.Settings
{
    /// <summary>
    /// App settings (route "Settings"): the signed-in user, units and gradient analysis.
    /// </summary>
    public partial class SettingsPage : ContentPage
    {
        public SettingsPagePresenter Presenter { get; private set; }

        public SettingsPage() : this(null)
        {
        }

        public SettingsPage(SettingsPageDataPassing dataPassing)
        {
            InitializeComponent();

            // The route opens the page without arguments, so it builds its own router and
            // interactor; a passed router is only told its page.
            if (dataPassing == null)
            {
                dataPassing = new SettingsPageRouter
                {
                    DataStore = new SettingsPageInteractor()
                };
            }
            if (dataPassing is SettingsPageRouter router)
            {
                router.ScenePage = this;
            }

            Presenter = new SettingsPagePresenter(dataPassing);
            BindingContext = Presenter;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Coming back from the profile page may have changed the user's name.
            Presenter?.Interactor?.Setup();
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
    }
}
