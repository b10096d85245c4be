/*
 * Drives a screen that lists nearby BLE sensors found by scanning and sends a tapped sensor either
 * to an add-sensor flow or to a view-data screen. When the page appears, it loads the stored
 * active sensors and passes their MAC addresses or device models to the BLE manager. It then
 * subscribes to database change notifications, hooks the scan-state and discovery events, and
 * starts a scan; disappearing undoes these subscriptions and stops scanning. Discovered devices
 * are merged into AllItems by MAC address. Setting SelectedItem runs OnSelectedItemChanged and
 * then clears the selection, while the inherited AboutToLeave flag blocks a second navigation from
 * starting while one is underway.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.BLE;
using Core.BLE.EventArgs;
using Core.BLE.Models;
using Core.BLE.Services;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Models;
using Core.UI.SyncTasks;
using Core.UI.Utility;
using Core.UI.Views;
using Core.Utility;
using Core.Utility.Extentions;
using Core.Utility.Messages;
using Core.Utility.Services;
using Realms;
using SharedCode.UI.Scene.NewSensor;
using SharedCode.UI.Scene.ViewSensorData;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using NewSensorPage = SharedCode.UI.Scene.NewSensor.NewSensorPage;

namespace Core.UI.ViewModels
{
    /// <summary>
    /// AboutToLeave, InitializeToolBar, StartScanningBar and StopScanningBar are not declared here,
    /// so they come from ProgressBarViewModel.
    /// </summary>
    public class SensorsScanningViewModel : ProgressBarViewModel
    {
        #region Datasource

        /// <summary>
        /// Source of the active-sensor query and of the live result set whose change notifications
        /// trigger a reload.
        /// </summary>
        private readonly DALServiceManager _dalServiceManager = DALServiceManager.UISingleton();

        private readonly GTBLEManager gtBLEManagerInstance = (GTBLEManager)GTBLEManager.Instance();

        /// <summary>
        /// Bound list of scan results; SetItems and StartScanning change it in place, while
        /// SortItems swaps in a new instance through the AllItems setter.
        /// </summary>
        private ObservableCollection <BLEDeviceCell> _allItems  = new ObservableCollection<BLEDeviceCell>();
        /// <summary>
        /// Set only when a section is given; a null project puts the screen in view-data mode
        /// instead of add mode.
        /// </summary>
        private Project _project;
        /// <summary>
        /// Queried in the constructor and read by ReloadViewData and by the MAC lookup in
        /// OnSelectedItemChanged.
        /// </summary>
        private IEnumerable<Sensor> _dataList;
        private IDisposable _subscriptionOnListUpdateInDB;
        /// <summary>
        /// Lets the subscription callback skip its first invocation, which follows the subscription
        /// itself rather than a real data change.
        /// </summary>
        private bool Subscribed;
        public Section Section { get; private set;}

        /// <summary>
        /// Backing field for SelectedItem; Add and OnSelectedItemChanged read the tapped cell's
        /// Device from it.
        /// </summary>
        public BLEDeviceCell _selectedItem;
        public NewSensorTestingPage sensorPage;
        

        /// <summary>
        /// Mirrors the BLE service state on the progress bar; any state other than Scanning or
        /// Stopped leaves the bar as it is.
        /// </summary>
        private void OnBLEServiceStateChanged(object sender, BLEServiceStateChangedEventArgs e)
        {
            switch (e.BLEServiceState)
            {
                case BLEServiceState.Scanning:
                    StartScanningBar();
                    break;
                case BLEServiceState.Stopped:
                    StopScanningBar();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A null or empty batch returns early, so an empty discovery event never reaches SetItems,
        /// where empty input would clear the list.
        /// </summary>
        private void OnBLEDeviceDiscovered(object sender, DevicesDiscoveredEventArgs e)
        {
            var listOfDevice = e.DiscoveredDevices;
            if (listOfDevice == null || listOfDevice.Count <= 0)
                return;

            SetItems(listOfDevice.Values.ToList());
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Resets the per-session Bluetooth and location flags, then picks the toolbar title by
        /// mode: "add" when a section is given, "nearby sensors" otherwise.
        /// </summary>
        public SensorsScanningViewModel(ContentPage page, Section section = null, ProgressBar scanningBar = null) : base( page, scanningBar)
        {
            GlobalValues.BLEDisableInThisSession = false;
            GlobalValues.LocationDisableInThisSession = false;
            GlobalValues.LocationForbiddenInThisSession = false;
            Section = section;
            if (Section != null)
            {
                _project = Section.Project;
                InitializeToolBar(StringService.GetLocalizedString("scan_sensor_title_add"), false);
            }
            else { InitializeToolBar(StringService.GetLocalizedString("scan_sensor_title_near_sensor"), false); }

            gtBLEManagerInstance = (GTBLEManager)GTBLEManager.Instance();

            // The project is passed even when null, in which case it has not been set.
            _dataList = _dalServiceManager.GetAllActiveSensors(_project);
            
            // Hands the sensor filter to the BLE manager before the page first appears.
            ReloadViewData();
        }
        
        #endregion

        #region Binding

        /// <summary>
        /// Order matters: the filter lists and DB subscription are set up and both event handlers
        /// are attached before StartScanning, so the first scan results already reach
        /// OnBLEDeviceDiscovered.
        /// </summary>
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            LoadListAndSubscribeListUpdate();

            if (gtBLEManagerInstance != null)
            {
                gtBLEManagerInstance.BLEService.BLEServiceStateChanged += OnBLEServiceStateChanged;
                gtBLEManagerInstance.DeviceDiscovered += OnBLEDeviceDiscovered;
            }

            StartScanning();
        }

        /// <summary>
        /// Reverses OnPageAppearing: it disposes the DB subscription and detaches both handlers so
        /// a hidden page no longer reacts, then stops scanning and the bar.
        /// </summary>
        public override void OnPageDisAppearing()
        {
            base.OnPageDisAppearing();
            
            _subscriptionOnListUpdateInDB?.Dispose();

            gtBLEManagerInstance.BLEService.BLEServiceStateChanged -= OnBLEServiceStateChanged;
            gtBLEManagerInstance.DeviceDiscovered -= OnBLEDeviceDiscovered;
            gtBLEManagerInstance.StopScanning();

            StopScanningBar();
        }

        /// <summary>
        /// Scanning is stopped before the reorder; when there is no manager, neither the stop nor
        /// the sort runs.
        /// </summary>
        public override void SortList(object obj)
        {
            base.SortList(obj);

            if (gtBLEManagerInstance != null)
            {
                gtBLEManagerInstance.StopScanning();
                SortItems();
            }
        }

        /// <summary>
        /// With a project, only the sensors' MAC addresses go to SetDevicesExcludedByProject;
        /// without one, each sensor is turned into a device by ToSmartSensor for
        /// SetDevicesIncludedByApp. Null sensors are skipped, and an empty or null list still sends
        /// an empty list.
        /// </summary>
        private void ReloadViewData()
        {
            if (_project != null)
            {
                IList<string> macInProject = new List<string>();
                if (_dataList != null && _dataList.Count() > 0)
                {
                    _dataList?.ForEach((sensor) =>
                    {
                        if (sensor == null)
                            return;
                        macInProject.Add(sensor.MacAddress);

                    });
                }

                gtBLEManagerInstance?.SetDevicesExcludedByProject(macInProject);
            }
            else
            {
                List<LannelorDevice> deviceInApp = new List<LannelorDevice>();
                if (_dataList != null && _dataList.Count() > 0)
                {
                    _dataList?.ForEach((sensor) => {

                        if (sensor == null)
                            return;
                        deviceInApp.Add(sensor.ToSmartSensor());

                    });
                }

                gtBLEManagerInstance?.SetDevicesIncludedByApp(deviceInApp);
            }
        }

        private void LoadListAndSubscribeListUpdate()
        {
            ReloadViewData();

            // Realm invokes the callback once with the initial results right after subscribing;
            // later invocations mean the active sensors changed and the filters are rebuilt.
            _subscriptionOnListUpdateInDB = _dalServiceManager.GetAllActiveSensorsResult().SubscribeForNotifications((dbsender, changes, error) =>
            {
                if (!Subscribed)
                {
                    Subscribed = true;
                    return;
                }
                // Marshals the reload onto the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ReloadViewData();
                });
            });
        }

        /// <summary>
        /// The setter raises a change for AllItems so bindings pick up a replaced collection, such
        /// as the sorted one from SortItems.
        /// </summary>
        public ObservableCollection <BLEDeviceCell> AllItems
        {
            get
            {
                return _allItems;
            }
            set
            {
                _allItems = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// After the selection is handled it is set back to null, which re-enters this method and
        /// stops at the null check; clearing it lets the same cell be tapped again.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "SelectedItem")
            {
                if (SelectedItem == null)
                    return;

                await OnSelectedItemChanged();
                SelectedItem = null;
            }
        }
        
        /// <summary>
        /// Add mode delegates to Add; view-data mode looks up the tapped device among the stored
        /// sensors and decides where to go.
        /// </summary>
        private async Task OnSelectedItemChanged()
        {
            //Mark: A project will be select after hit the Add button
            if (_project != null)
            {
                //Router pattern
                Add();
            }
            else
            {
                try
                {
                    // Paths that return early inside the try skip the reset at the end of the
                    // method and leave AboutToLeave set.
                    if (!AboutToLeave)
                    {
                        AboutToLeave = true;
                        //Mark: When project is nil means the app will always open View Data Scene if the device is Sensor only
                        SmartSensorDevice device = _selectedItem.Device as SmartSensorDevice;
                        if (device == null)
                        {
                            Logger.Message("Device in selected cell is not a SmartSensor");
                            return;
                        }

                        //Mark: Read Data
                        var cell = _dataList?.Where((sensor) =>
                        {
                            // Case-insensitive match, so a scanned "AA:BB:CC" finds a stored
                            // "aa:bb:cc"; the first match wins.
                            return sensor.MacAddress.Equals(device.MacAddress,
                                StringComparison.OrdinalIgnoreCase);
                        }).FirstOrDefault();

                        //Mark: For case that device.MacAddress exist in Project.Sensor
                        Project project = cell?.Section?.Project;
                        // A known sensor in a writable project is firmware-checked and opened with
                        // its live device. A known sensor with no project or a read-only project
                        // opens stored data only if it has any. An unknown MAC produces the
                        // not-tagged alert.
                        if (cell != null)
                        {
                            if (project != null && !project.IsReadOnly)
                            {
                                //Mark: For device FW version logic
                                FirmwareSupportStatus checkSupport = device.GetFirmwareSupportStatus();
                                switch (checkSupport)
                                {
                                    // During auto scanning the too-old alert is suppressed and
                                    // control falls through to the normal navigation below.
                                    case FirmwareSupportStatus.FirmwareTooOld:
                                        //Mark: Nee to prevent show alert after Auto scan 
                                        if (AppSettingValues.GetScanningType() != ScanningType.AutoScanning)
                                        {
                                            MessagingCenter.Send<object, Message>(this, "message", new Message()
                                            {
                                                Text = StringService.GetLocalizedString("scan_sensor_firmware_too_old"),
                                                Code = (int)MessageCode.SensorFirmwareTooOld,
                                                Type = MessageType.Alert
                                            });
                                            return;
                                        }
                                        break;
                                    case FirmwareSupportStatus.FirmwareTooNew:
                                        MessagingCenter.Send<object, Message>(this, "message", new Message()
                                        {
                                            Text = StringService.GetLocalizedString("scan_sensor_firmware_too_new"),
                                            Code = (int)MessageCode.SensorFirmwareTooNew,
                                            Type = MessageType.Alert
                                        });
                                        return;
                                    default:
                                        break;
                                }

                                // The writable-project case passes both the stored sensor and the
                                // live device to the next scene.
                                ViewSensorDataDataStore ds = new ViewSensorDataInteractor()
                                {
                                    Sensor = cell,
                                    Device = device
                                };
                                ViewSensorDataDataPassing nextDataPassing = new ViewSensorDataRouter() { DataStore = ds };
                                ServiceLocator
                                    .GetService<INavigationService>()
                                    .NavigateAsync(Pages.ViewSensorData, nextDataPassing);
                            }
                            else
                            {
                                // Read-only or project-less sensors get only the stored record, so
                                // the next scene has no live device to work with.
                                if (cell.HasData)
                                {
                                    ViewSensorDataDataStore ds = new ViewSensorDataInteractor()
                                    {
                                        Sensor = cell
                                    };
                                    ViewSensorDataDataPassing nextDataPassing = new ViewSensorDataRouter() { DataStore = ds };
                                    ServiceLocator
                                        .GetService<INavigationService>()
                                        .NavigateAsync(Pages.ViewSensorData, nextDataPassing);
                                }
                                else
                                {
                                    MessagingCenter.Send<object, Message>(this, "message", new Message()
                                    {
                                        Title = StringService.GetLocalizedString("sensor_nodata_title"),
                                        Text = StringService.GetLocalizedString("sensor_nodata_message"),
                                        Code = (int)MessageCode.SensorNoData,
                                        Type = MessageType.Alert
                                    });
                                }
                            }
                        }
                        else
                        {
                            //Mark: Those case only happen when sensor MacAddress not exist in Project.Sensor
                            MessagingCenter.Send<object, Message>(this, "message", new Message()
                            {
                                Title = StringService.GetLocalizedString("scan_warning_title_sensor_not_tag"),
                                Text = StringService.GetLocalizedString("scan_warning_message_sensor_not_tag"),
                                Code = (int)MessageCode.SensorNotTag,
                                Type = MessageType.Alert
                            });
                        }
                    }
                }
                catch (Exception e)
                {
                }
                // Reached after navigation, the no-data alert, the not-tagged alert or a caught
                // exception, so those paths unlock selection.
                AboutToLeave = false;
            }
        }

        /// <summary>
        /// Merges a discovery batch into AllItems. Entries without a MAC, or with a lowercased name
        /// containing any booster filter string, are skipped. A MAC already listed only refreshes
        /// that cell's RSSI, and a new device is added only if it is a SmartSensorDevice. Null or
        /// empty input clears the list instead.
        /// </summary>
        public void SetItems(IList<LannelorDevice> items)
        {
            if (AllItems == null)
                return;

            if (items != null && items.Any())
            {
                foreach (LannelorDevice item in items)
                {
                    if (item == null || item.MacAddress == null)
                        continue;
                    // The device name is lowercased before the Contains test, but the filter
                    // strings are compared as stored.
                    if (!string.IsNullOrEmpty(item.DeviceName) && GTConstant.BoosterDeviceFilters.Any((str) =>
                    {
                        return item.DeviceName.ToLower().Contains(str);
                    }))
                    {
                        continue;
                    }
                    BLEDeviceCell existingCell = null;
                    if (AllItems.Count() > 0)
                    {
                        existingCell = AllItems.FirstOrDefault(cell =>
                        {
                            return item.MacAddress.Equals(cell?.Device?.MacAddress,
                                StringComparison.OrdinalIgnoreCase);
                        });
                    }

                    if (existingCell != null)
                    {
                        existingCell.NotifyRSSIUpdated();
                    }
                    else
                    {
                        if (item is SmartSensorDevice device)
                        {
                            BLEDeviceCell detectedDevice = new BLEDeviceCell { Device = device };
                            AllItems.Add(detectedDevice);
                        }
                    }
                }
            }
            else
                AllItems.Clear();

            // Raised even after in-place changes so that bindings on the AllItems property itself
            // refresh.
            OnPropertyChanged("AllItems");
        }

        /// <summary>
        /// Removes null cells, walking from the end so that removals do not shift indices still to
        /// be visited. It then rebuilds the list ordered by descending Rssi, so -40 comes before
        /// -70, and the setter notifies the view.
        /// </summary>
        public void SortItems()
        {
            if (AllItems != null && AllItems.Count() > 0)
            {
                for (int i = AllItems.Count - 1; i >= 0; i--)
                {
                    if (AllItems[i] == null)
                    {
                        AllItems.RemoveAt(i);
                    }
                }

                AllItems = new ObservableCollection<BLEDeviceCell>(AllItems.OrderByDescending(x => x.Rssi));
            }
        }

        /// <summary>
        /// Empties the list and notifies before starting a new scan so stale results do not linger;
        /// the scan task is started without being awaited.
        /// </summary>
        private void StartScanning()
        {
            AllItems.Clear();
            OnPropertyChanged("AllItems");
            
            BLEScanningTaskManager.StartScanningAsync();
        }

        #endregion
        
        #region Callbacks
        
        /// <summary>
        /// The equality guard means setting the same cell again raises no change and so does not
        /// re-run the selection logic.
        /// </summary>
        public BLEDeviceCell SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (value == _selectedItem) return;

                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Flips the flag rather than setting it, so the result depends on its value when the alert
        /// closes.
        /// </summary>
        public void HandleAlertCallBack()
        {
            AboutToLeave = !AboutToLeave;
        }

        /// <summary>
        /// Builds a NewSensor data store from the selected MAC and the section and opens it
        /// modally. Only Booster and BoosterSensor apps get the firmware check, and they clear
        /// AboutToLeave first, so a firmware alert leaves selection unlocked. After a successful
        /// navigation the flag stays set; only an exception clears it.
        /// </summary>
        async public void Add()
        {
            try
            {
                if (!AboutToLeave)
                {
                    AboutToLeave = true;

                    //Mark: When project is nil means the app will always open View Data Scene if the device is Sensor only
                    SmartSensorDevice device = _selectedItem.Device as SmartSensorDevice;
                    if (device == null)
                    {
                        Logger.Debug("Invalid device type");
                    }

                    if (GlobalValues.App == AppType.BoosterSensor ||
                        GlobalValues.App == AppType.Booster)
                    {
                        AboutToLeave = false;
                        FirmwareSupportStatus checkSupport = device.GetFirmwareSupportStatus();
                        switch (checkSupport)
                        {
                            case FirmwareSupportStatus.FirmwareTooOld:
                                //Mark: Nee to prevent show alert after Auto scan 
                                if (AppSettingValues.GetScanningType() != ScanningType.AutoScanning)
                                {
                                    MessagingCenter.Send<object, Message>(this, "message", new Message()
                                    {
                                        Text = StringService.GetLocalizedString("scan_sensor_firmware_too_old"),
                                        Code = (int)MessageCode.SensorFirmwareTooOld,
                                        Type = MessageType.Alert
                                    });
                                    return;
                                }

                                break;
                            case FirmwareSupportStatus.FirmwareTooNew:
                                MessagingCenter.Send<object, Message>(this, "message", new Message()
                                {
                                    Text = StringService.GetLocalizedString("scan_sensor_firmware_too_new"),
                                    Code = (int)MessageCode.SensorFirmwareTooNew,
                                    Type = MessageType.Alert
                                });
                                return;
                            default:
                                break;
                        }
                    }

                    // The MAC is read from the cell's Device directly, not from the cast result.
                    NewSensorDataStore ds = new NewSensorInteractor()
                    {
                        MacAddress = _selectedItem.Device.MacAddress,
                        Section = Section
                    };

                    NewSensorDataPassing nextDataPassing = new NewSensorRouter() { DataStore = ds };
                    NewSensorPage vc = new NewSensorPage(nextDataPassing);
                    await ServiceLocator.GetService<INavigationService>().NavigateModalAsync(Pages.NewSensorScene, nextDataPassing);
                }
            }
            catch (Exception e)
            {
                AboutToLeave = false;
            }
        }
        #endregion

        #region Refresh
        
        private bool _isRefreshing;

        /// <summary>
        /// Drives the pull-to-refresh indicator; each set raises a change.
        /// </summary>
        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each read returns a new Command. Running it clears AllItems, starts a new scan and then
        /// clears the manager's device list. IsRefreshing is set back to false right away, without
        /// waiting for results.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(() =>
                {
                    IsRefreshing = true;
                    if (gtBLEManagerInstance == null)
                    {
                        IsRefreshing = false;
                        return;
                    }
                    StartScanning();
                    gtBLEManagerInstance.ClearList();
                    IsRefreshing = false;
                });
            }
        }

        #endregion 
    }
}
