/*
 * Content page for modal screens: a white background, an optional Cancel toolbar item, and
 * navigation bar colours taken from the current theme once the page sits inside a NavigationPage.
 */
using Xamarin.Forms;
using Core.Utility.Services;

namespace Core.Utility.Pages
{
    public class ModalContentPage : ContentPage
    {
        /// <summary>
        /// Keeps the Cancel item, since InitUI defaults hasToolbarItems to true.
        /// </summary>
        public ModalContentPage()
        {
            InitUI();
        }

        public ModalContentPage(bool hasToolbarItems)
        {
            InitUI(hasToolbarItems);
        }

        private void InitUI(bool hasToolbarItems = true)
        {
            if (hasToolbarItems)
            {
                NavigationPage.SetBackButtonTitle(this, string.Empty);
                
                // Cancel calls SendBackButtonPressed, so it runs through the page's normal
                // back-button handling.
                ToolbarItems.Add(new ToolbarItem(StringService.GetLocalizedString("all_cancel_capital"), string.Empty, () => 
                {
                    SendBackButtonPressed();
                }, priority: 1));
            }

            BackgroundColor = Color.White;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Runs whenever the parent changes; only a NavigationPage parent receives the theme
            // colours.
            if (Parent is NavigationPage navigationPage)
            {
                navigationPage.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                navigationPage.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
            }
        }
    }
}
