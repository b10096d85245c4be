/*
 * Declares the sensor list scene's logic. It covers clicking, deleting and editing sensors, BLE
 * scanning and event subscription, sorting and loading, selection and the temperature and strength
 * averages, booster pairing, photos, gradient saving, and placing sensors on a floor plan. Item
 * clicks, deletion, starting a scan, BLE unsubscription and sensor calculation return a Task. The
 * other members run synchronously.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Core.BLE.Models;
using Core.DAL;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Custom;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.DisplayGradientGraph;
using SharedCode.UI.Scene.EditProfile;
using SharedCode.UI.Scene.ListGradients;
using SharedCode.UI.Scene.ListSCMixes;
using SharedCode.UI.Scene.ListThresholds;
using SharedCode.UI.Scene.NewGradient;
using SharedCode.UI.Scene.NewSensor;
using SharedCode.UI.Scene.ScanBLESensors;
using SharedCode.UI.Scene.ScanQRCode;
using SharedCode.UI.Scene.ViewSensorData;
using Xamarin.Forms;
using Core.UI.Scene.ListSRMixes;
using Core.UI.Scene.SR3Tutorials;
using Core.UI.Scene.ListUnifiedMixes;
using Syncfusion.SfListView.XForms;

namespace SharedCode.UI.Scene.ListSensors
{
    public interface ListSensorsBusinessLogic : IListInteractor
    {
        ListSensorsRoutingLogic Router { get; set; }
        ListSensorsDisplayLogic Presenter { get; set; }
        /// <summary>
        /// This flag and StartedScanning are separate settable properties, and nothing in this
        /// contract links their values.
        /// </summary>
        bool IsStartedScanning { get; set; }
        bool StartedScanning { get;  set; }

        Task ClickOnItem(DisplayedSensor dBEntity);
        Task DeleteAsync(Sensor Sensor);
        void Edit(Sensor dBEntity);
        void ClickOnMore(ObservableCollection<DisplayedSensor> sensors);
        void MarkRead();
        void SubscribeBleEvents();
        /// <summary>
        /// Subscribing is synchronous but unsubscribing returns a Task, so awaiting it is the only
        /// way to know the unsubscribe has finished.
        /// </summary>
        Task UnsubscribeBleEvents();
        /// <summary>
        /// Starting a scan is awaitable while StopScanning returns at once.
        /// </summary>
        Task StartScanning();
        void StopScanning();
        void SortSensorList(SortSensor sortOperation);
        void LoadSensors();
        void UpdateSelectedSensors(ObservableCollection<DisplayedSensor> selectedSensors);
        void UpdateStatusBar(string colorCode);
        void UpdateTemperature_Strength();
        void ClickOnMoreItem(DisplayedSensor displayedSensorDbEntity, bool forFloorplan);
        void ResetConnectDisplay();
        Task ExecuteSensorsCalculation();
        bool CheckIfSr3Sensor();
        void SaveForGradient();
        void PairBooster();
        void StartScanBar();
        void UnsubscribeDeviceStateUpdate();
        void ClickOnBooster();
        void SetPhoto(string operation);
        void SelectSensorsForFloorplan();
        void SaveForFloorPlan();
        void NotifySensorInFloorPlan();
        void SetupForPreSelectedSensors();
        void UpdateSensorLocation(FloorPlanPin sensorToBeAdded, bool isDeleted);
        void LoadFloorPlanSensors();
        bool SetSensorForFloorPlan(string sensorUuid);
        void NavigateToSensorDetail();
        void ClickOnMoreItemFloorPlanSensor();
        /// <summary>
        /// Paired with DetachSensorDownloadCompleteHandler, which takes the same handler off again.
        /// </summary>
        void AttachSensorDownloadCompleteHandler();
        void DetachSensorDownloadCompleteHandler();
        void SubscribeLoadDataOnMainThread();
    }
}
