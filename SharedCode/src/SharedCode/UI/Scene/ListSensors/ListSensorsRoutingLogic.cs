/*
 * Declares every route out of the sensor list scene: QR and BLE scanning, tutorials, sensor data,
 * new sensors, the gradient graph and gradient editor, thresholds, SR, SC and unified mixes,
 * request access, another sensor list and company creation. It also declares a support dialog and
 * the scene's Page. Most routes take the next scene's data store.
 */
using Core.Authentication;
using Core.Utility;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.NewSensor;
using SharedCode.UI.Scene.ScanBLESensors;
using SharedCode.UI.Scene.ScanQRCode;
using Xamarin.Forms;
using Core.UI.Scene.ListSRMixes;
using Core.UI.Scene.SR3Tutorials;
using SharedCode.UI.Scene.ListThresholds;
using Core.Utility.Custom;
using Core.UI.Scene.ListUnifiedMixes;
using SharedCode.UI.Scene.DisplayGradientGraph;
using SharedCode.UI.Scene.ViewSensorData;
using SharedCode.UI.Scene.ListSCMixes;
using SharedCode.UI.Scene.EditProfile;

namespace SharedCode.UI.Scene.ListSensors
{
    public interface ListSensorsRoutingLogic : IRouter
    {
        void RouteToQRCodeScan(ScanQRCodeDataStore nextDataStore);
        void RouteToBLEScan(ScanBLESensorsDataStore nextDataStore);
        void RouteToNewSensorTutorialAsync(TutorialsDataStore nextDataStore);
        /// <summary>
        /// Takes the section's name and UUID as plain strings rather than a data store.
        /// </summary>
        void DisplaySupportDialog(string sectionName, string sectionUUID);
        void RouteToViewSensorData(ViewSensorDataDataStore dataStore);
        void RouteToNewSensor(NewSensorDataStore newSensorDataStore);
        void RouteToGradientGraphPage(DisplayGradientGraphDataStore displayGradientGraphDataStore);
        void RouteToThresholdList(ListThresholdsDataStore nextDataStore);
        void RouteToSRMixes(ListSRMixesDataStore nextDataStore);
        void RouteToSCMixes(ListSCMixesDataStore nextDataStore);
        void RouteToUnifiedMixes(ListUnifiedMixesDataStore nextDataStore);
        /// <summary>
        /// This route and the next both go to the gradient editor with a NewGradientDataStore; one
        /// is named as a route back, the other as a route from a sensor.
        /// </summary>
        void RouteBackToGradient(NewGradient.NewGradientDataStore nextDataStore);
        void RouteFromSensorToGradient(NewGradient.NewGradientDataStore nextDataStore);
        void RouteToRequestAccess(EditProfileDataStore nextDataStore);
        /// <summary>
        /// Takes a ListSensorsInteractor itself in place of a data store interface.
        /// </summary>
        void RouteToListSensors(ListSensorsInteractor nextDataStore);
        /// <summary>
        /// Takes no argument, so any data for the new company scene cannot come through this call.
        /// </summary>
        void RouteToCreateNewCompany();
        /// <summary>
        /// The only property on this router; a settable Xamarin.Forms Page.
        /// </summary>
        Page SceneView { get; set; }
    }
}
