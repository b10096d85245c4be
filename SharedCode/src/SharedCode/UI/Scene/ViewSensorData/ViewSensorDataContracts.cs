/*
 * Declares the contracts of the sensor data scene, which shows a sensor's detail, graphs and photo
 * through separate presenters. The interactor loads data, subscribes to and unsubscribes from
 * sensor, device and device state updates in separate calls, handles connection, mix, threshold,
 * pouring time and photo actions, and switches tabs. The data store carries the sensor, its
 * device, a booster and signal state. The router opens mix, threshold, new-sensor and
 * access-request scenes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Core.BLE;
using Core.BLE.Models;
using Core.DAL;
using Core.DAL.DBModel;
using Core.UI.Scene.ListSRMixes;
using Core.Utility;
using Core.Utility.Custom;
using Newtonsoft.Json;
using Realms;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ListSCMixes;
using SharedCode.UI.Scene.ListThresholds;
using SharedCode.UI.Scene.ViewSensorData.ViewModels;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using SharedCode.UI.Scene.EditProfile;



namespace SharedCode.UI.Scene.ViewSensorData
{
    /// <summary>
    /// Holds the data for one chart: a main and a secondary series that share a single Y-axis
    /// range.
    /// </summary>
    public struct DisplayedGraph
    {
        public List<Core.Utility.Chart.ChartDataModel> ChartDataMain;
        public List<Core.Utility.Chart.ChartDataModel> ChartDataSecondary;
        public double YAxisMinimum;
        public double YAxisMaximum;
    }

    // MARK: - Presenter's Interface
    public interface ViewSensorDataDisplayLogic : SharedCode.UI.Models.IPresenter
    {
        ObservableCollection<ISensorDataPresenter> PageItemsSource { get; set; }
        SensorDataDetailPresenter Detail { get; set; }
        SensorDataGraphPresenter TemperatureGraph { get; set; }
        SensorDataGraphPresenter HumidityGraph { get; set; }
        SensorDataGraphPresenter TemperatureAndHumidityGraph { get; set; }
        SensorDataGraphPresenter StrenthGraph { get; set; }
        SensorDataGraphPresenter MaturityGraph { get; set; }
        SensorDataPhotoPresenter Photo { get; set; }

        // MARK: - View Handler

        void DisplayDateTimePickerAsync(DateTime selectedDateTime, DateTime minimumDateTime);
        /// <summary>
        /// Only the device argument is required; by default canOffline is false, the message is
        /// empty and no booster is passed.
        /// </summary>
        void DisplayDownloadingProgressDialog(SmartSensorDevice device, bool canOffline = false, string message = "", BoosterManagerInterface boosterManagerInterface = null);
        void HideDownloadProgressDialog();
        void DisplayImagePicker();        
        void DisplayMoreMenu(string title, List<ImageMenuItem> menuItems);
        /// <summary>
        /// Selects a tab by integer index, the same kind of value the interactor's SwitchTabView
        /// takes.
        /// </summary>
        void DisplayTabView(int v);
        /// <summary>
        /// Tab state is held twice, as these selection flags and as the opacity values below, so a
        /// tab change has to update both sets.
        /// </summary>
        bool IsDataTabSelected { get; set; }
        bool IsStrengthTabSelected { get; set; }
        bool IsMaturityTabSelected { get; set; }
        bool IsTemperatureTabSelected { get; set; }
        bool IsImageTabSelected { get; set; }
        double ImageOpacity { get; set; }
        double StrengthOpacity { get; set; }
        double MaturityOpacity { get; set; }
        double TemperatureOpacity { get; set; }
        double OverviewOpacity { get; set; }
        bool IsGraphSeen { get; set; }

    }

    // MARK: - Interactor's Interface
    public interface ViewSensorDataBusinessLogic
    {
        ViewSensorDataDisplayLogic Presenter { get; set; }
        ViewSensorDataRoutingLogic Router { get; set; }

        void SubscribeSensorPropertiesUpdate();
        void LoadData();
        void UpdateUI();
        void SubscribeDevicePropertiesUpdate();
        void UnsubscribeDevicePropertiesUpdate();
        void SubscribeDeviceStateUpdate();        
        void CancelAICheck();
        void OffLine();
        /// <summary>
        /// Unlike the other subscribe and unsubscribe members, this one returns a Task, so a caller
        /// that needs it finished must await it.
        /// </summary>
        Task UnsubscribeSensorPropertiesUpdate();
        void Reconnect();
        void Cancel();
        void CancelSensorConnection();
        void UnsubscribeDeviceStateUpdate();
        void PickMix();
        void SetThreshold();
        void PickPouringTime();
        void TemperatureTypeChanged(int index);
        void OnCarouselPositionChanged(int position);
        void SetPhoto();
        void ClickOnMore();
        void UpdateTitle();
        void UpdateSubtitle();
        void SwitchTabView(int v);
        /// <summary>
        /// Takes a nullable time, so null is an accepted value in the contract.
        /// </summary>
        void SetSelectedPouringTime(DateTime? pouringDateTime);
        Boolean IsCancellationRequested { get; set; }
        bool EvaluateMixAndPourTimeAvailable();

        /// <summary>
        /// Attach and detach are separate calls, so each attach needs a matching detach.
        /// </summary>
        void AttachSensorDownloadCompleteHandler();
        void DetachSensorDownloadCompleteHandler();
    }

    // MARK: - Data Passing
    public interface ViewSensorDataDataPassing
    {
        ViewSensorDataDataStore DataStore { get; set; }
    }

    // MARK: - Data Passing
    public interface ViewSensorDataDataStore
    {
        SharedCode.UI.Models.OpenType OpenFor { get; set; }
        Sensor Sensor { get; set; }
        SmartSensorDevice Device { get; set; }
        BoosterManagerInterface Booster { get; set; }
        bool HasSignal { get; set; }
        /// <summary>
        /// The callback that tells the sensor list scene to refresh lives on the data store, not on
        /// the router.
        /// </summary>
        void NotifySensorListSceneToUpdate();
    }

    // MARK: - Router's Interface
    public interface ViewSensorDataRoutingLogic : SharedCode.UI.Models.IRouter
    {
        /// <summary>
        /// The router holds the page it navigates from, and the scene can set it.
        /// </summary>
        Page ScenePage { get; set; }
        void RouteToNewSensor(NewSensor.NewSensorDataStore nextDataStore);
        void RouteToSRMixes(Core.UI.Scene.ListSRMixes.ListSRMixesDataStore nextDataStore);
        void RouteToSCMixes(Scene.ListSCMixes.ListSCMixesDataStore nextDataStore);
        void RouteToUnifiedMixes(Core.UI.Scene.ListUnifiedMixes.ListUnifiedMixesDataStore nextDataStore);
        void RouteToThresholdList(ListThresholdsDataStore nextDataStore);
        void RouteToRequestAccess(EditProfileDataStore nextDataStore);
    }
}
