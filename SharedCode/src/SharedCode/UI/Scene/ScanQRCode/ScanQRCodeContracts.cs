/*
 * Declares the contracts of a QR-code scanning scene, split into a presenter, an interactor, a
 * router and a data store. The interactor interface holds both the presenter and the router, so
 * one implementation can drive display changes and navigation together. Each router method takes
 * the data store of the scene it opens, which is how state moves forward. Booster detection
 * appears on both the presenter and the data store.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Core.BLE;
using Core.Utility;
using Core.Utility.Views;
using Core.DAL.DBModel;
using SharedCode.UI.Scene.NewSensor;

namespace SharedCode.UI.Scene.ScanQRCode
{
    // MARK: - Presenter's Interface
    public interface ScanQRCodeDisplayLogic : SharedCode.UI.Models.IPresenter
    {
        string BarCode { get; set; }
        void DisplayMessage(string message);
        Command ScannedQRCodeCommand { get; }
        /// <summary>
        /// The interactor can enable or disable the scan command without replacing the command
        /// object the presenter exposes.
        /// </summary>
        void SetScannedQRCommandEnable(bool isEnabled);
        QRCodeView QRCodeView { get; set; }
        void StartScanning();
        void StopScanning();
        bool IsBoosterDetected { get; set; }
    }

    // MARK: - Interactor's Interface
    public interface ScanQRCodeBusinessLogic : SharedCode.UI.Models.IDetailInteractor
    {
        ScanQRCodeDisplayLogic Presenter { get; set; }
        ScanQRCodeRoutingLogic Router { get; set; }


        void SwitchToBLEScanning();
        Task AddSensorAsync(string macAddress);
        Task CancelAsync();
    }

    // MARK: - Data Passing
    public interface ScanQRCodeDataPassing
    {
        ScanQRCodeDataStore DataStore { get; set; }
    }

    // MARK: - Data Passing
    public interface ScanQRCodeDataStore
    {
        Section section { get; set; }
        bool IsBoosterDetected { get; set; }
    }

    // MARK: - Router's Interface
    public interface ScanQRCodeRoutingLogic : SharedCode.UI.Models.IRouter
    {
        void RouteNewSensor(NewSensorDataStore newSensorDataStore);
        void RouteBLEScanning(Scene.ScanBLESensors.ScanBLESensorsDataStore nextDataStore);
        void RouteToSR3Marketing(Core.UI.Scene.SR3Tutorials.TutorialsDataStore tutorialsDataStore);
    }
}
