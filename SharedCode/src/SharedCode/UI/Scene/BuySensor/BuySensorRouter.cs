/*
 * Routes the sensor-order scene: going back pops its page off the navigation stack, and a finished
 * order makes the "Main" route the new root page.
 */
using Core.Utility;
using Core.Utility.Services;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.BuySensor
{
    public class BuySensorRouter : BuySensorRoutingLogic, BuySensorDataPassing
    {
        /// <summary>
        /// The presenter casts this store to the interactor, so it must be set before the presenter
        /// is built.
        /// </summary>
        public BuySensorDataStore DataStore { get; set; }

        public Page ScenePage { get; set; }

        public void RouteBack()
        {
            // ScenePage must be set first, or this line throws.
            ScenePage.Navigation.PopAsync();
        }

        public void RouteToMainPage()
        {
            ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Main");
        }
    }
}
