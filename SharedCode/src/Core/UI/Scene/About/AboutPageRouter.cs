/*
 * Performs navigation out of the About screen. Going back pops the page's own navigation stack.
 * The other routes ask the INavigationService from ServiceLocator to open a named page: as a new
 * root for splash and migration, pushed normally for legal info, or modally with the privacy
 * policy link. No call is awaited, so each route returns before navigation completes.
 */
using Core.Utility;
using Core.Utility.Services;
using SharedCode.UI.Scene.About;

namespace Core.UI.Scene.About
{
    /// <summary>
    /// Navigation out of the About screen.
    /// </summary>
    public class AboutPageRouter : AboutPageRoutingLogic, AboutPageDataPassing
    {
        public AboutPageDataStore DataStore { get; set; }
        public AboutPage ScenePage { get; set; }

        public void RouteBack()
        {
            // Does nothing when ScenePage was never set.
            ScenePage?.Navigation.PopAsync();
        }

        public void RouteToSplashScreen()
        {
            ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Splash");
        }

        public void RouteToTermAndConditions()
        {
            ServiceLocator.GetService<INavigationService>().NavigateAsync("LegalInfo");
        }

        public void RouteToMigration()
        {
            ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Migration");
        }

        public void RouteToPrivacyPolicy()
        {
            ServiceLocator.GetService<INavigationService>().NavigateModalAsync("WebLink", GTConstant.PrivacyPolicyWebLink);
        }
    }
}
