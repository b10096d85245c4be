/*
 * Declares the BLE scanning scene's logic. Clicking a found sensor and starting a scan return a
 * Task. Subscribing to and unsubscribing from BLE events, switching to QR scanning and sorting run
 * synchronously.
 */
using System.Threading.Tasks;
using Core.DAL;
using Core.DAL.DBModel;
using Core.UI.Scene.ListSRMixes;
using Core.UI.Scene.ListUnifiedMixes;
using Core.UI.Scene.SR3Tutorials;
using Core.Utility;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ListSensors;
using SharedCode.UI.Scene.ListThresholds;
using SharedCode.UI.Scene.NewSensor;
using SharedCode.UI.Scene.ScanQRCode;
using SharedCode.UI.Scene.ViewSensorData;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ScanBLESensors
{
    public interface ScanBLESensorsBusinessLogic : IListInteractor
    {
        ScanBLESensorsRoutingLogic Router { get; set; }
        ScanBLESensorsDisplayLogic Presenter { get; set; }

        Task ClickOnItem(DisplayedBLESensor bleSensor);
        /// <summary>
        /// Paired with UnSubscribeBLEEvents, which takes these subscriptions off again.
        /// </summary>
        void SubscribeBLEEvents();
        void UnSubscribeBLEEvents();
        void SwitchToQRScanning();
        void SortSensors();
        Task StartScanning();
    }
}
