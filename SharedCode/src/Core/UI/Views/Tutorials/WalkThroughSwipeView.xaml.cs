/*
 * Sets up a walkthrough page: it loads its XAML, binds a view model that is given the page itself,
 * hides the navigation bar and keeps iOS content within the safe area.
 */
using Core.UI.ViewModels.Tutorials;
using Core.Utility;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace Core.UI.Views.Tutorials
{
    public partial class WalkThroughSwipeView : ContentPage
    {
        public WalkThroughSwipeView()
        {
            InitializeComponent();

            BindingContext = new WalkThroughSwipeViewModel(this);
            NavigationPage.SetHasNavigationBar(this, false);
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }
    }
}
