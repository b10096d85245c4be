using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Core.BLE;
using Core.BLE.EventArgs;
using Core.BLE.Models;
using Core.BLE.Services;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Scene.SR3Tutorials;
using Core.UI.SyncTasks;
using Core.UI.Utility;
using Core.Utility;
using Core.Utility.Extentions;
using Core.Utility.Messages;
using Core.Utility.Properties;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.NewSensor;
using SharedCode.UI.Scene.ScanQRCode;
using SharedCode.UI.Scene.ViewSensorData;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ScanBLESensors
{
    /// <summary>
    /// Interactor of the Bluetooth scan list. With a section it adds the sensor tapped to that
    /// section; without one (find sensors) it opens the data of the tagged sensor tapped.
    /// </summary>
    public class ScanBLESensorsInteractor : ScanBLESensorsBusinessLogic, ScanBLESensorsDataStore
    {
        #region Database
        private readonly DALServiceManager _dbwork = DALServiceManager.UISingleton();
        #endregion

        #region Bluetooth
        private GTBLEManager gtBLEManagerInstance;
        private bool _isSubscribed;
        #endregion

        #region VIP
        public ScanBLESensorsRoutingLogic Router { get; set; }
        public ScanBLESensorsDisplayLogic Presenter { get; set; }

        /// <summary>
        /// The section new sensors go to; null when the page only finds sensors nearby.
        /// </summary>
        public Section section { get; set; }
        #endregion

        #region Title and buttons
        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(StringService.GetLocalizedString(section == null ? "side_bar_find_sensors" : "scan_sensor_title_add"));
        }

        public void UpdateSubtitle()
        {
            Presenter?.DisplaySubtitle(section == null ? StringService.GetLocalizedString("scan_sensor_title_near_sensor") : section.Name);
        }

        /// <summary>
        /// The page has no bottom button.
        /// </summary>
        public void UpdateBottomButton()
        {
            Presenter?.SetButtomButtonEnable(false);
        }
        #endregion

        #region Load Data
        public void LoadData()
        {
            Presenter?.AllItems?.Clear();
        }

        public async Task RefreshDataAsync()
        {
            LoadData();
            await StartScanning();
        }

        public void RefreshDateUpdate()
        {
            Presenter?.AllItems?.ForEach(item => item.NotifyRSSIUpdated());
        }

        /// <summary>
        /// Adding goes through the sensor's code, the same as the scan button.
        /// </summary>
        public void Add()
        {
            SwitchToQRScanning();
        }

        public void SubscriptDBUpdate()
        {
        }

        public void UnsubscripbDBUpdate()
        {
        }

        public void SubscriptHeartBeat()
        {
            // The heartbeat refreshes the signal icons, so sensors gone quiet show no signal.
            MessagingCenter.Subscribe<HeartBeat>(this, "application_heartbeated", (args) =>
            {
                Device.BeginInvokeOnMainThread(RefreshDateUpdate);
            });
        }

        public void UnsubscriptHeartBeat()
        {
            MessagingCenter.Unsubscribe<HeartBeat>(this, "application_heartbeated");
        }
        #endregion

        #region Bluetooth scanning
        public void SubscribeBLEEvents()
        {
            gtBLEManagerInstance = GTBLEManager.Instance();
            if (gtBLEManagerInstance == null || _isSubscribed)
                return;

            // Sensors already in the section are not offered again.
            var excluded = section == null
                ? new List<string>()
                : _dbwork.GetSensorsBySection(section)?.Select(sensor => sensor.MacAddress).Where(mac => mac != null).ToList() ?? new List<string>();
            gtBLEManagerInstance.SetDevicesExcludedByProject(excluded);

            gtBLEManagerInstance.DeviceDiscovered += OnBLEDeviceDiscovered;
            if (gtBLEManagerInstance.BLEService != null)
            {
                gtBLEManagerInstance.BLEService.BLEServiceStateChanged += OnBLEServiceStateChanged;
            }
            _isSubscribed = true;
            StartScanning();
        }

        public void UnSubscribeBLEEvents()
        {
            if (gtBLEManagerInstance == null || !_isSubscribed)
                return;

            gtBLEManagerInstance.StopScanning();
            gtBLEManagerInstance.DeviceDiscovered -= OnBLEDeviceDiscovered;
            if (gtBLEManagerInstance.BLEService != null)
            {
                gtBLEManagerInstance.BLEService.BLEServiceStateChanged -= OnBLEServiceStateChanged;
            }
            _isSubscribed = false;
            Presenter?.SetScanBarVisible(false);
        }

        public async Task StartScanning()
        {
            Presenter?.SetScanBarVisible(true);
            var started = await BLEScanningTaskManager.StartScanningAsync();
            if (!started)
            {
                Presenter?.SetScanBarVisible(false);
            }
        }

        private void OnBLEServiceStateChanged(object sender, BLEServiceStateChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (e.BLEServiceState == BLEServiceState.Scanning)
                    Presenter?.SetScanBarVisible(true);
                else if (e.BLEServiceState == BLEServiceState.Idle || e.BLEServiceState == BLEServiceState.Discovered)
                    Presenter?.SetScanBarVisible(false);
            });
        }

        /// <summary>
        /// Every sensor heard gets one row; a sensor heard again only refreshes its signal.
        /// Boosters are not sensors and are left out.
        /// </summary>
        private void OnBLEDeviceDiscovered(object sender, DevicesDiscoveredEventArgs e)
        {
            List<SmartSensorDevice> devices;
            try
            {
                devices = e.DiscoveredDevices?.Values.OfType<SmartSensorDevice>()
                    .Where(device => !(device is BoosterDevice) && !string.IsNullOrEmpty(device.MacAddress))
                    .ToList();
            }
            catch (InvalidOperationException)
            {
                return;
            }
            if (devices == null || devices.Count == 0)
                return;

            Device.BeginInvokeOnMainThread(() =>
            {
                var rows = Presenter?.AllItems;
                if (rows == null)
                    return;

                foreach (var device in devices)
                {
                    var row = rows.FirstOrDefault(item => string.Equals(item.MacAddress, device.MacAddress, StringComparison.OrdinalIgnoreCase));
                    if (row != null)
                    {
                        row.NotifyRSSIUpdated();
                        continue;
                    }
                    rows.Add(CreateRow(device));
                }
            });
        }

        /// <summary>
        /// A tagged sensor shows its stored name and path; an untagged one gets an unsaved sensor
        /// record named after the device. The row keeps the device heard, so its signal stays live.
        /// </summary>
        private DisplayedBLESensor CreateRow(SmartSensorDevice device)
        {
            var sensor = FindTaggedSensor(device.MacAddress);
            var isTagged = sensor != null;
            if (sensor == null)
            {
                sensor = new Sensor
                {
                    MacAddress = device.MacAddress,
                    Name = device.SensorName ?? device.DeviceName,
                    ModelNumber = device.ModelNumber,
                    HardwareVersion = device.HardwareVersion
                };
                sensor.SetDeviceType(device.DeviceType);
            }

            var row = new DisplayedBLESensor { DBEntity = sensor };
            if (string.IsNullOrEmpty(device.SensorName))
            {
                device.SensorName = row.Device?.SensorName;
            }
            if (isTagged && string.IsNullOrEmpty(device.SensorPath))
            {
                device.SensorPath = row.Device?.SensorPath;
            }
            row.Device = device;
            row.SetDisplayedValues();
            return row;
        }

        /// <summary>
        /// The active sensor with this MAC address, in the section's project when adding to a
        /// section, in the user's active projects otherwise.
        /// </summary>
        private Sensor FindTaggedSensor(string macAddress)
        {
            var projects = section == null
                ? _dbwork.GetActiveProjects() ?? Enumerable.Empty<Project>()
                : new[] { section.Project };
            return projects.SelectMany(project => _dbwork.GetAllActiveSensorsByMac(macAddress, project) ?? Enumerable.Empty<Sensor>())
                .FirstOrDefault();
        }

        /// <summary>
        /// Strongest signal first; sensors not heard lately go last.
        /// </summary>
        public void SortSensors()
        {
            var rows = Presenter?.AllItems;
            if (rows == null || !rows.Any())
                return;

            Presenter.AllItems = new ObservableCollection<DisplayedBLESensor>(rows.OrderByDescending(item => item.Rssi ?? -1000));
        }
        #endregion

        #region Navigation
        public async Task ClickOnItem(DisplayedBLESensor bleSensor)
        {
            var device = bleSensor?.Device;
            if (device == null)
                return;

            if (!IsFirmwareSupported(device))
                return;

            var taggedSensor = FindTaggedSensor(device.MacAddress);

            if (section == null || (taggedSensor != null && taggedSensor.Section?.UUID == section.UUID))
            {
                // Finding sensors opens the data of a tagged sensor; an untagged one has none yet.
                if (taggedSensor == null)
                {
                    Presenter?.DisplayAlert(StringService.GetLocalizedString("scan_warning_title_sensor_not_tag"),
                        StringService.GetLocalizedString("scan_warning_message_sensor_not_tag"));
                    return;
                }

                UnSubscribeBLEEvents();
                Router?.RouteToViewSensorDataPage(new ViewSensorDataInteractor
                {
                    Sensor = taggedSensor,
                    Device = device,
                    HasSignal = device.HasSignal
                });
                return;
            }

            if (IsDemoOrReadOnly())
                return;

            UnSubscribeBLEEvents();
            Router?.RouteToNewSensor(new NewSensorInteractor
            {
                Section = section,
                MacAddress = device.MacAddress,
                SmartSensorDevice = device,
                OpenFor = OpenType.Create
            });
        }

        /// <summary>
        /// SmartRock 3 sensors are tagged by their QR code. Users of other sensors see the SR3
        /// pages first, until they chose not to see them again; those pages lead on to scanning.
        /// </summary>
        public void SwitchToQRScanning()
        {
            if (section != null && IsDemoOrReadOnly())
                return;

            UnSubscribeBLEEvents();
            var marketingPageKey = (int)TutorialPages.SR3MarketingPage;
            if (AppProperties.Instance().SensorType != (int)SensorType.SR3 &&
                !AppProperties.Instance().SR3TutorialPreferences.Contains(marketingPageKey))
            {
                Router?.RouteToSR3Marketing(new TutorialsInteractor
                {
                    PageKey = marketingPageKey,
                    Section = section
                });
                return;
            }

            Router?.RouteQRScanning(new ScanQRCodeInteractor
            {
                section = section,
                IsBoosterDetected = false
            });
        }

        /// <summary>
        /// Sensors with firmware newer than the app knows are refused; too old ones only when the
        /// booster does not read them.
        /// </summary>
        private bool IsFirmwareSupported(SmartSensorDevice device)
        {
            switch (device.GetFirmwareSupportStatus())
            {
                case FirmwareSupportStatus.TooNew:
                    SendToast("scan_sensor_firmware_too_new", MessageCodeType.SensorFirmwareTooNew);
                    return false;
                case FirmwareSupportStatus.TooOld:
                    if (AppSettingValues.GetScanningType() != ScanningType.Booster)
                    {
                        SendToast("scan_sensor_firmware_too_old", MessageCodeType.SensorFirmwareTooOld);
                        return false;
                    }
                    break;
            }
            return true;
        }

        private void SendToast(string textKey, MessageCodeType code)
        {
            MessagingCenter.Send<object, Message>(this, "message", new Message
            {
                Text = StringService.GetLocalizedString(textKey),
                Code = (int)code,
                Type = MessageType.ToastShort
            });
        }

        /// <summary>
        /// Demo and read-only projects take no new sensors.
        /// </summary>
        private bool IsDemoOrReadOnly()
        {
            var project = section?.Project;
            if (project?.IsDemo ?? false)
            {
                Presenter?.DisplayAlert(string.Format(StringService.GetLocalizedString("all_template_msg_only_for_view"), project.Name));
                return true;
            }
            if (project?.IsReadOnly ?? false)
            {
                Presenter?.DisplayAlert(string.Format(StringService.GetLocalizedString("all_template_msg_project_read_only"), project.Name));
                return true;
            }
            return false;
        }
        #endregion
    }
}
