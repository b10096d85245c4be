/*
 * Builds the root drawer layout, with a menu page on the side and a project list inside a
 * navigation page as the main content. Opening or closing the drawer hides the keyboard and calls
 * the menu view model's SetUpLogout. Any constructor exception is logged and swallowed.
 */
using Core.UI.Scene.ListProjects;
using Core.Utility;
using Core.Utility.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        public static MainPage mainPage { get; set; }
        public MasterPage masterPage { get; set; }

        public static Page DetailPage { get; set; }

        public MainPage()
        {
            try {
                InitializeComponent();

                masterPage = new MasterPage();
                DetailPage = new ListProjectsPage();

                Master = masterPage;
                Detail = new NavigationPage(DetailPage);
                (Detail as NavigationPage).Effects.Add(new PanelShadowEffect { Elevation = 16f });

                NavigationPage.SetBackButtonTitle(this, string.Empty);
                NavigationPage.SetHasNavigationBar(this, false);

                IsPresentedChanged += (sender, e) => {
                    ServiceLocator.GetService<IKeyboardHelper>().HideKeyboard();
                    masterPage.vm.SetUpLogout();
                };
                // Assigned last, so the static reference stays unset if any earlier setup step
                // throws.
                mainPage = this;
            } catch (System.Exception ex) {
                Logger.Debug(ex);
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent is NavigationPage navigationPage)
            {
                // Theme colors are applied only when this page's parent is a navigation page.
                navigationPage.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                navigationPage.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
            }
        }

        public void OnToggleRequest()
        {
            IsPresented = !IsPresented;
        }
    }
}
