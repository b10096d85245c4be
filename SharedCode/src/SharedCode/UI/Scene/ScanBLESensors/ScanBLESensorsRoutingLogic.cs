/*
 * Declares routes from BLE scanning to new sensor creation, QR scanning, SR3 marketing and viewing
 * sensor data. Each route takes the next scene's data store.
 */
using SharedCode.UI.Models;
using SharedCode.UI.Scene.NewSensor;
using SharedCode.UI.Scene.ScanQRCode;
using Core.UI.Scene.SR3Tutorials;
using SharedCode.UI.Scene.ViewSensorData;

namespace SharedCode.UI.Scene.ScanBLESensors
{
    public interface ScanBLESensorsRoutingLogic : IRouter
    {
        void RouteToNewSensor(NewSensorDataStore newSensorDataStore);
        void RouteQRScanning(ScanQRCodeDataStore nextDataStore);
        void RouteToSR3Marketing(TutorialsDataStore tutorialsDataStore);
        void RouteToViewSensorDataPage(ViewSensorDataDataStore sensorDataStore);
    }
}
