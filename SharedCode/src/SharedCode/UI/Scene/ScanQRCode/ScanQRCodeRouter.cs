using Core.UI.Scene.SR3Tutorials;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.NewSensor;
using SharedCode.UI.Scene.ScanBLESensors;
using SharedCode.UI.Scene.SR3Tutorials;
using SharedCode.UI.Scene.SR3Tutorials.Routers;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ScanQRCode
{
    // MARK: - Router
    /// <summary>
    /// Router of the QR code scan page. ScenePage must be set (the page does it) before a route
    /// is taken.
    /// </summary>
    public class ScanQRCodeRouter : ScanQRCodeRoutingLogic, IRouter, ScanQRCodeDataPassing
    {
        public ScanQRCodeDataStore DataStore { get; set; }

        public Page ScenePage { get; set; }

        public void RouteBack()
        {
            ScenePage.Navigation.PopAsync();
        }

        /// <summary>
        /// Sensor set-up opens modally inside its own NavigationPage, as from the sensor list.
        /// </summary>
        public void RouteNewSensor(NewSensorDataStore newSensorDataStore)
        {
            var newSensorPage = new NewSensorPage(new NewSensorRouter
            {
                DataStore = newSensorDataStore
            });
            ScenePage.Navigation.PushModalAsync(new NavigationPage(newSensorPage), true);
        }

        /// <summary>
        /// Bluetooth scanning replaces this page, so going back from it returns to the page before.
        /// </summary>
        public void RouteBLEScanning(ScanBLESensorsDataStore nextDataStore)
        {
            var destinationPage = new ScanBLESensorsPage(new ScanBLESensorsRouter
            {
                DataStore = nextDataStore
            });
            var scenePage = ScenePage;
            scenePage.Navigation.PushAsync(destinationPage, true);
            scenePage.Navigation.RemovePage(scenePage);
        }

        public void RouteToSR3Marketing(TutorialsDataStore tutorialsDataStore)
        {
            var marketingPage = new SR3SwipeViewTutorials((SR3MarketingDataPassing)new SR3MarketingRouter
            {
                DataStore = tutorialsDataStore
            });
            ScenePage.Navigation.PushAsync(marketingPage, true);
        }
    }
}
