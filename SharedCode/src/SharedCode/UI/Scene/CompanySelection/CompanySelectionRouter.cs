/*
 * Decides how to leave the company selection screen, using the page's navigation stack to choose
 * between resetting to the main page and a plain pop. The interactor also calls IsFromMainMenu to
 * pick the root page after a company switch.
 */
using Core.UI.Views;
using Core.Utility;
using Core.Utility.Services;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.CompanySelection
{
    public class CompanySelectionRouter : CompanySelectionRoutingLogic, IRouter, CompanySelectionDataPassing
    {
        public CompanySelectionPage SceneView { get; set; }
        public CompanySelectionDataStore DataStore { get; set; }


        public void RouteBack()
        {
            // When the screen came from the main page, Main becomes the root instead of the page
            // being popped.
            if (IsFromMainMenu())
            {
                var navigation = ServiceLocator.GetService<INavigationService>();
                navigation.PushAsyncAsRoot("Main");
            }
            else
            {
                SceneView.Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Returns true when the page is alone on the stack or the page beneath it is a MainPage;
        /// e.g. the stack [MainPage, CompanySelectionPage] has count 2, index 0 is checked, and the
        /// result is true.
        /// </summary>
        public bool IsFromMainMenu()
        {
            var count = SceneView.Navigation.NavigationStack.Count;
            if (count < 2)
            {
                return true;
            }
            else
            {
                return SceneView.Navigation.NavigationStack[count - 2] is MainPage;
            }
        }
    }
}
