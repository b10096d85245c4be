/*
 * Moves away from the sensor-data scene: each forward route wraps the next scene's data store in
 * that scene's router, builds the page from the router and pushes it on ScenePage's navigation
 * stack. ScenePage must be set before any route is called, and RouteBack also needs DataStore.
 */
using SharedCode.UI.Models;
using SharedCode.UI.Scene.EditProfile;
using SharedCode.UI.Scene.ListSCMixes;
using SharedCode.UI.Scene.ListSRMixes;
using SharedCode.UI.Scene.ListThresholds;
using SharedCode.UI.Scene.ListUnifiedMixes;
using SharedCode.UI.Scene.NewSensor;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ViewSensorData
{
    public class ViewSensorDataRouter : ViewSensorDataRoutingLogic, IRouter, ViewSensorDataDataPassing
    {
        #region IRouter

        /// <summary>
        /// Store of the current scene; only RouteBack reads it, to notify the sensor list.
        /// </summary>
        public ViewSensorDataDataStore DataStore { get; set; }
        /// <summary>
        /// Page whose Navigation every route method uses to push or pop.
        /// </summary>
        public Page ScenePage { get; set; }

        #endregion

        #region ViewSensorDataRoutingLogic

        public void RouteBack()
        {
            // Tell the sensor list scene to update
            DataStore.NotifySensorListSceneToUpdate();

            // The pop runs after the notification; the returned task is not awaited, so RouteBack
            // returns before navigation completes.
            ScenePage.Navigation.PopAsync();
        }

        /// <summary>
        /// The SR and unified mix routes build routers and data-passing types from the Core
        /// namespaces, while their pages come from this project's scene namespaces.
        /// </summary>
        public void RouteToSRMixes(Core.UI.Scene.ListSRMixes.ListSRMixesDataStore nextDataStore)
        {
            Core.UI.Scene.ListSRMixes.ListSRMixesDataPassing dataPassing = new Core.UI.Scene.ListSRMixes.ListSRMixesRouter
            {
                DataStore = nextDataStore
            };

            var nextScene = new ListSRMixesPage(dataPassing);
            // Pushes are animated and not awaited, like every forward route here.
            ScenePage.Navigation.PushAsync(nextScene, true);
        }
        public void RouteToUnifiedMixes(Core.UI.Scene.ListUnifiedMixes.ListUnifiedMixesDataStore nextDataStore)
        {
            Core.UI.Scene.ListUnifiedMixes.ListUnifiedMixesDataPassing dataPassing = new Core.UI.Scene.ListUnifiedMixes.ListUnifiedMixesRouter
            {
                DataStore = nextDataStore
            };

            var nextScene = new ListUnifiedMixesPage(dataPassing);
            ScenePage.Navigation.PushAsync(nextScene, true);
        }

        /// <summary>
        /// Shown modally and wrapped in its own NavigationPage, so the new-sensor flow gets a
        /// separate navigation stack over this scene.
        /// </summary>
        public void RouteToNewSensor(NewSensorDataStore nextDataStore)
        {
            var newSensorRouter = new NewSensorRouter { DataStore = nextDataStore };

            var newSensorPage = new NewSensorPage(newSensorRouter);
            var navNewSensorPage = new NavigationPage(newSensorPage);

            ScenePage.Navigation.PushModalAsync(navNewSensorPage, true);

        }

        public void RouteToSCMixes(ListSCMixesDataStore nextDataStore)
        {
            ListSCMixesDataPassing dataPassing = new ListSCMixesRouter
            {
                DataStore = nextDataStore
            };

            var nextScene = new ListSCMixesPage(dataPassing);
            ScenePage.Navigation.PushAsync(nextScene, true);
        }

        public void RouteToThresholdList(ListThresholdsDataStore nextDataStore)
        {
            ListThresholdsDataPassing dataPassing = new ListThresholdsRouter
            {
                DataStore = nextDataStore
            };

            var nextScene = new ListThresholdsPage(dataPassing);
            ScenePage.Navigation.PushAsync(nextScene, true);
        }

        /// <summary>
        /// Opens the edit-profile page, handing it an EditProfileRouter that carries the given
        /// store.
        /// </summary>
        public void RouteToRequestAccess(EditProfileDataStore nextDataStore)
        {
            var editProfileRouter = new EditProfileRouter { DataStore = nextDataStore };

            var nextScene = new EditProfilePage(editProfileRouter);
            ScenePage.Navigation.PushAsync(nextScene, true);
        }
        #endregion
    }
}
