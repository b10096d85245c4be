/*
 * Navigation for the new-sensor scene: each RouteTo method wraps the given data store in the next
 * scene's router (or passes it straight in), builds that scene's page, and pushes it onto
 * ScenePage's navigation stack. RouteBack and RouteToListSensors instead close this scene by
 * popping it as a modal. ScenePage must be set before any route is called. Both tutorial routes
 * also turn off gestures on the shared MainPage.
 */
using SharedCode.UI.Scene.ListSCMixes;
using SharedCode.UI.Scene.ListSensors;
using SharedCode.UI.Scene.ListThresholds;


using Core.UI.Scene.ListSRMixes;
using SharedCode.UI.Scene.ListSRMixes;
using Core.UI.Scene.EditImage;
using Core.UI.Scene.ListUnifiedMixes;
using SharedCode.UI.Scene.ListUnifiedMixes;
using SharedCode.UI.Scene.SR3Tutorials;
using Core.UI.Scene.SR3Tutorials;
using Xamarin.Forms;
using Core.UI.Views;
using SharedCode.UI.Scene.SR3Tutorials.Routers;
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.NewSensor
{
    public class NewSensorRouter : NewSensorRoutingLogic, IRouter, NewSensorDataPassing
    {
        /// <summary>
        /// Set to true once the tag-sensor tutorial has been pushed; nothing in this class resets
        /// it.
        /// </summary>
        public bool IsComingFromTagSensorTutorial;

        public NewSensorDataStore DataStore { get; set; }

        public Page ScenePage { get; set; }

        public void RouteBack()
        {
            // The returned task is not awaited, so this method returns before the pop finishes.
            ScenePage.Navigation.PopModalAsync();
        }

        public void RouteToSRMixes(ListSRMixesDataStore nextDataStore)
        {
            // The next scene gets its data through a new router holding nextDataStore, not through
            // the store itself.
            ListSRMixesDataPassing dataPassing = new ListSRMixesRouter
            {
                DataStore = nextDataStore
            };
            ScenePage.Navigation.PushAsync(new ListSRMixesPage(dataPassing), true);
        }

        public void RouteToUnifiedMixes (ListUnifiedMixesDataStore nextDataStore)
        {
            ListUnifiedMixesDataPassing dataPassing = new ListUnifiedMixesRouter
            {
                DataStore = nextDataStore
            };
            ScenePage.Navigation.PushAsync(new ListUnifiedMixesPage(dataPassing), true);
        }

        public void RouteToSCMixes(ListSCMixesDataStore nextDataStore)
        {
            ListSCMixesDataPassing dataPassing = new ListSCMixesRouter
            {
                DataStore = nextDataStore
            };
            ScenePage.Navigation.PushAsync(new ListSCMixesPage(dataPassing), true);
        }

        public void RouteToThresholds(ListThresholdsDataStore nextDataStore)
        {
            ListThresholdsDataPassing datapassing = new ListThresholdsRouter
            {
                DataStore = nextDataStore
            };

            ScenePage.Navigation.PushAsync(new ListThresholdsPage(datapassing), true);
        }

        public void RouteToEditImage (EditImageDataStore editImageDataStore)
        {
            // Unlike the list scenes, the edit-image page takes its data store directly, with no
            // router.
            EditImagePage editImagePage = new EditImagePage(editImageDataStore);
            ScenePage.Navigation.PushAsync(editImagePage, true);
        }

        public void RouteToTagSensorTutorials(TutorialsDataStore tutorialsDataStore)
        {
            SR3SwipeViewTutorials newSensorTutorials = new SR3SwipeViewTutorials((TagSensorTutorialDataPassing)new TagSensorTutorialRouter
            {
                DataStore = tutorialsDataStore
            });
            // Turns off gestures on the app-wide MainPage while the tutorial is shown; this router
            // never turns them back on.
            MainPage.mainPage.IsGestureEnabled = false;
            ScenePage.Navigation.PushAsync(newSensorTutorials, true);
            IsComingFromTagSensorTutorial = true;
        }

        public void RouteToListSensors(ListSensorsDataStore nextDataStore)
        {
            // nextDataStore is ignored; returning to the sensor list means popping this modal,
            // exactly as RouteBack does.
            ScenePage.Navigation.PopModalAsync();
        }

        public void RouteToNewSensorTutorialAsync(TutorialsDataStore nextDataStore)
        {
            // Same tutorial page class as the tag-sensor route, but built with a different router
            // and interface, so it gets different content.
            SR3SwipeViewTutorials newSensorTutorials = new SR3SwipeViewTutorials((NewSensorTutorialsDataPassing)new NewSensorTutorialsRouter
            {
                DataStore = nextDataStore
            });
            MainPage.mainPage.IsGestureEnabled = false;
            ScenePage.Navigation.PushAsync(newSensorTutorials, true);
        }
    }
}
