using Core.Utility;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.MyProfile
{
    /// <summary>
    /// The signed-in user's profile (route "MyProfilePage", side menu header): name, company,
    /// role, photo; edit profile, change password, delete account.
    /// </summary>
    public partial class MyProfile : ContentPage
    {
        public MyProfilePresenter Presenter { get; private set; }

        public MyProfile(MyProfileDataPassing dataPassing)
        {
            InitializeComponent();

            // Without passed data the page builds its own router and interactor.
            if (dataPassing == null)
            {
                dataPassing = new MyProfileRouter
                {
                    DataStore = new MyProfileInteractor()
                };
            }
            if (dataPassing is MyProfileRouter router)
            {
                router.ScenePage = this;
            }

            Presenter = new MyProfilePresenter(dataPassing)
            {
                ContextPage = this
            };
            BindingContext = Presenter;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Coming back from editing shows the new name.
            Presenter?.Interactor?.LoadProfile();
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
