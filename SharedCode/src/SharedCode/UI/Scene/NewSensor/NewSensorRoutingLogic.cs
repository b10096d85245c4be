/*
 * Declares routes from the new sensor scene to SR, unified and SC mixes, thresholds, image
 * editing, the sensor list and two tutorials. Each route takes the next scene's data store.
 */
using SharedCode.UI.Models;
using Core.UI.Scene.ListSRMixes;
using SharedCode.UI.Scene.ListThresholds;
using Core.UI.Scene.ListUnifiedMixes;
using Core.UI.Scene.EditImage;
using SharedCode.UI.Scene.ListSensors;
using Core.UI.Scene.SR3Tutorials;
using Core.Utility.Custom;
using SharedCode.UI.Scene.ListSCMixes;

namespace SharedCode.UI.Scene.NewSensor
{
    public interface NewSensorRoutingLogic : IRouter
    {
        void RouteToSRMixes(ListSRMixesDataStore nextDataStore);
        void RouteToUnifiedMixes(ListUnifiedMixesDataStore nextDataStore);
        void RouteToThresholds(ListThresholdsDataStore nextDataStore);
        void RouteToEditImage(EditImageDataStore editImageDataStore);
        /// <summary>
        /// This route and RouteToNewSensorTutorialAsync both take a TutorialsDataStore and differ
        /// only in destination.
        /// </summary>
        void RouteToTagSensorTutorials(TutorialsDataStore tutorialsDataStore);
        void RouteToListSensors(ListSensorsDataStore nextDataStore);
        void RouteToNewSensorTutorialAsync(TutorialsDataStore tutorialsDataStore);
        void RouteToSCMixes(ListSCMixesDataStore nextDataStore);
    }
}
