using Core.Utility;
using Core.Utility.Services;
using SmartRock.Utility;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.SplashScreen
{
    /// <summary>
    /// Leaves the splash screen: first to the start page the app state asks for, then, when the
    /// hub is on, to the SmartHub page on top of it.
    /// </summary>
    public class SplashScreenRouter
    {
        public Page ScenePage { get; set; }

        /// <summary>
        /// The start page is chosen by DisplayPageUtility (walkthrough, login, sensor type,
        /// migration or main), which replaces the splash page as root.
        /// </summary>
        public void MoveToNextPage()
        {
            DisplayPageUtility.SetRootPage();
        }

        /// <summary>
        /// Opens the SmartHub page modally, so closing it shows the start page below.
        /// </summary>
        public void MoveToSmartHub()
        {
            ServiceLocator.GetService<INavigationService>().NavigateModalAsync(GTConstant.SmartHub);
        }
    }
}
