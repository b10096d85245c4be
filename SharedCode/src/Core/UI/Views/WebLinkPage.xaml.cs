/*
 * Shows a web link through a WebLinkViewModel built from the given link, adds an X toolbar button
 * that shares the back button's handling, and colours the hosting navigation bar from the current
 * theme once the page is placed in a NavigationPage.
 */
using Core.UI.ViewModels;
using Core.Utility;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.UI.Views
{
    public partial class WebLinkPage : ContentPage
    {
        public WebLinkViewModel viewModel { get; set; }
        public WebLinkPage(string link)
        {
            this.InitializeComponent();

            this.viewModel = new WebLinkViewModel(link);
            this.BindingContext = viewModel;

            // The close button
            this.ToolbarItems.Add(new ToolbarItem("X", string.Empty, () =>
            {
                // SendBackButtonPressed calls OnBackButtonPressed, so closing and pressing back
                // both go through the navigation service.
                this.SendBackButtonPressed();
            }, ToolbarItemOrder.Primary, 1));
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Only a NavigationPage parent is recoloured; other hosts keep their default bar.
            if (this.Parent is NavigationPage navPage)
            {
                // Set the top bar colour to match the application
                navPage.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                navPage.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
            }
        }

        /// <summary>
        /// On the back button being pressed
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackButtonPressed()
        {
            ServiceLocator.GetService<INavigationService>().GoBack();
            // Returning true marks the press as handled, so the default back behaviour doesn't run
            // on top of the navigation service's GoBack.
            return true;
        }
    }
}
