using Core.UI.Scene.SR3Tutorials;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.NewSensor;
using SharedCode.UI.Scene.ScanQRCode;
using SharedCode.UI.Scene.SR3Tutorials;
using SharedCode.UI.Scene.SR3Tutorials.Routers;
using SharedCode.UI.Scene.ViewSensorData;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ScanBLESensors
{
    /// <summary>
    /// Router of the Bluetooth scan list. SceneView must be set (the page does it) before a route
    /// is taken.
    /// </summary>
    public class ScanBLESensorsRouter : ScanBLESensorsRoutingLogic, IRouter, ScanBLESensorsDataPassing
    {
        public ScanBLESensorsDataStore DataStore { get; set; }

        private Page _sceneView;

        /// <summary>
        /// The scan page; its title follows the presenter's.
        /// </summary>
        public Page SceneView
        {
            get => _sceneView;
            set
            {
                _sceneView = value;
                _sceneView?.SetBinding(Page.TitleProperty, nameof(PresenterBase.Title));
            }
        }

        public void RouteBack()
        {
            SceneView.Navigation.PopAsync();
        }

        /// <summary>
        /// Sensor set-up opens modally inside its own NavigationPage, as from the sensor list.
        /// </summary>
        public void RouteToNewSensor(NewSensorDataStore newSensorDataStore)
        {
            var newSensorPage = new NewSensorPage(new NewSensorRouter
            {
                DataStore = newSensorDataStore
            });
            SceneView.Navigation.PushModalAsync(new NavigationPage(newSensorPage), true);
        }

        /// <summary>
        /// QR scanning replaces this page, so going back from it returns to the page before.
        /// </summary>
        public void RouteQRScanning(ScanQRCodeDataStore nextDataStore)
        {
            var destinationPage = new ScanQRCodePage(new ScanQRCodeRouter
            {
                DataStore = nextDataStore
            });
            var scenePage = SceneView;
            scenePage.Navigation.PushAsync(destinationPage, true);
            scenePage.Navigation.RemovePage(scenePage);
        }

        /// <summary>
        /// The SR3 marketing pages lead on to QR scanning themselves.
        /// </summary>
        public void RouteToSR3Marketing(TutorialsDataStore tutorialsDataStore)
        {
            var marketingPage = new SR3SwipeViewTutorials((SR3MarketingDataPassing)new SR3MarketingRouter
            {
                DataStore = tutorialsDataStore
            });
            SceneView.Navigation.PushAsync(marketingPage, true);
        }

        public void RouteToViewSensorDataPage(ViewSensorDataDataStore sensorDataStore)
        {
            var destinationPage = new ViewSensorDataPage(new ViewSensorDataRouter
            {
                DataStore = sensorDataStore
            });
            SceneView.Navigation.PushAsync(destinationPage, true);
        }
    }
}
