/*
 * Runs one background pass that scans over Bluetooth LE for the sensors tagged in the app,
 * downloads logged data from each one found, and records progress in an observable log for the UI.
 * The static manager builds a linked cancellation source and starts the shared task object. That
 * object loads tagged sensors from the database into a MAC-to-UUID map and starts scanning, while
 * a discovery handler adds one log row per newly seen MAC. When a one-shot timer fires, the
 * handler is unsubscribed, devices whose MAC is in both maps are downloaded, and a cloud sync is
 * started. Progress text goes out through one event that is silenced after cancellation, and
 * Complete clears the busy flag and the BLE manager's list when a run ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.BLE;
using Core.BLE.EventArgs;
using Core.BLE.Models;
using Core.DAL.DBServices;
using Core.Utility;
using Core.Utility.Extentions;
using Core.UI.Utility;
using Core.Utility.Custom;
using Core.Utility.Properties;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.UI.SyncTasks
{
    /// <summary>
    /// Observable summary of the most recent run for the UI: start and finish times, the device
    /// count from the latest discovery event, a localized status string and one DeviceLog row per
    /// sensor seen.
    /// </summary>
    public class BLEScanningDownloadingTaskLog : ObservableObject
    {
        private DateTime _startedAt;
        public DateTime StartedAt
        {
            get => _startedAt;
            set
            {
                _startedAt = value;
                OnPropertyChanged(nameof(StartedAt));
            }
        }

        private DateTime _completedAt;
        public DateTime CompletedAt
        {
            get => _completedAt;
            set
            {
                _completedAt = value;
                OnPropertyChanged(nameof(CompletedAt));
            }
        }

        private int _devicesScannedCount;
        public int DevicesScannedCount
        {
            get => _devicesScannedCount;
            set
            {
                _devicesScannedCount = value;
                OnPropertyChanged(nameof(DevicesScannedCount));
            }
        }

        private string _status;
        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        /// <summary>
        /// Rows are added by discovery events and cleared at the start of each run; the collection
        /// object itself is kept, so bindings to it stay valid between runs.
        /// </summary>
        public ObservableCollection<DeviceLog> DeviceLogs { get; set; } = new ObservableCollection<DeviceLog>();

        /// <summary>
        /// One sensor row. State setters raise change notices for the computed Text and Detail
        /// properties, so a bound list re-reads its text and colour without those properties having
        /// setters.
        /// </summary>
        public class DeviceLog : ObservableObject
        {
            private Color _detailTextColor;
            public Color DetailTextColor
            {
                get => _detailTextColor;
                set
                {
                    _detailTextColor = value;
                    OnPropertyChanged(nameof(DetailTextColor));
                }
            }

            /// <summary>
            /// Only setting true has an effect: the colour turns red and Detail is re-read. Setting
            /// false later leaves the red colour in place.
            /// </summary>
            private bool _failed;
            public bool Failed
            {
                get => _failed;
                set
                {
                    _failed = value;
                    if (_failed)
                    {
                        DetailTextColor = Color.Red;
                        OnPropertyChanged("Detail");
                    }
                }
            }

            /// <summary>
            /// As with Failed, only true changes the colour, here to green, and refreshes Detail.
            /// </summary>
            private bool _completedSuccessfully;
            public bool CompletedSuccessfully
            {
                get => _completedSuccessfully;
                set
                {
                    _completedSuccessfully = value;
                    if (_completedSuccessfully)
                    {
                        DetailTextColor = Color.Green;
                        OnPropertyChanged("Detail");
                    }
                }
            }

            private int _pointsDownloaded;
            public int PointsDownloaded
            {
                get => _pointsDownloaded;
                set
                {
                    _pointsDownloaded = value;
                    OnPropertyChanged(nameof(Text));
                    OnPropertyChanged("Detail");
                }
            }

            private string _sensorName;
            public string SensorName
            {
                get => _sensorName;
                set
                {
                    _sensorName = value;
                    OnPropertyChanged(nameof(Text));
                }
            }

            private DateTime _startedAt;
            public DateTime StartedAt
            {
                get => _startedAt;
                set
                {
                    _startedAt = value;
                    OnPropertyChanged("Detail");
                }
            }

            /// <summary>
            /// Any assignment, even of the default value, also marks the row successful; that
            /// setter turns it green and refreshes Detail.
            /// </summary>
            private DateTime _completedAt;
            public DateTime CompletedAt
            {
                get => _completedAt;
                set
                {
                    _completedAt = value;
                    CompletedSuccessfully = true;
                }
            }

            public string Text => SensorName;

            /// <summary>
            /// The message depends on which timestamps are set. With no start it reads as detected.
            /// With a start but no completion it reads as failed or as started, for example the
            /// start time shown through the start-at template. Once completed, it shows points and
            /// completion time.
            /// </summary>
            public string Detail
            {
                get
                {
                    if (StartedAt == default(DateTime))
                        return StringService.GetLocalizedString("smarthub_detected");
                    if (CompletedAt == default(DateTime))
                    {
                        if (Failed)
                            return StringService.GetLocalizedString("smarthub_download_failed");
                        return StringService.GetLocalizedString("smarthub_templated_download_start_at", StartedAt);
                    }
                    return StringService.GetLocalizedString("smarthub_templated_datapoint_downloaded", PointsDownloaded, CompletedAt);
                }
            }
        }
    }

    /// <summary>
    /// The process-wide task object. It holds per-run maps keyed by MAC address: Scan fills them,
    /// the discovery handler adds rows, and download reads them.
    /// </summary>
    public class BLEScanningDownloadingTask : ObservableObject
    {
        private static readonly object _lockObj = new object();
        public bool _isBusy;

        public bool IsBusy
        {
            get => _isBusy;
            private set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        private static volatile BLEScanningDownloadingTask _instance;

        /// <summary>
        /// Double-checked locking. The volatile field lets the first, unlocked check see a fully
        /// built object, and the lock ensures only one object is created when two threads arrive
        /// together.
        /// </summary>
        internal static BLEScanningDownloadingTask Instance()
        {
            if (_instance == null)
            {
                lock (_lockObj)
                {
                    if (_instance == null)
                    {
                        _instance = new BLEScanningDownloadingTask();
                    }
                }
            }

            return _instance;
        }
        internal BLEScanningDownloadingTask()
        {

        }

        /// <summary>
        /// The token of the current run. It is stored so the cancel registration, the timer
        /// callback, download and OnProgress all observe the same cancellation.
        /// </summary>
        private CancellationToken _cancellationToken;

        private static readonly object _resultsLocker = new object();

        private GTBLEManager _gtBLEManagerInstance = GTBLEManager.Instance();
        /// <summary>
        /// Maps a MAC address to the UUID of a tagged sensor, which download needs for the data
        /// call. When MACs are duplicated, the first one added wins; sensors are ordered newest
        /// first, so the newest UUID is kept.
        /// </summary>
        private IDictionary<string, string> _mac_uuid = new Dictionary<string, string>();
        public BLEScanningDownloadingTaskLog LastRunLog { get; set; }= new BLEScanningDownloadingTaskLog();
        /// <summary>
        /// Maps a MAC address to its row in LastRunLog. Download also requires an entry here, so
        /// only devices reported by a discovery event during this run are downloaded.
        /// </summary>
        private Dictionary<string, BLEScanningDownloadingTaskLog.DeviceLog> _mac_deviceLog = new Dictionary<string, BLEScanningDownloadingTaskLog.DeviceLog>();

        /// <summary>
        /// Returns once scanning has started (true) or failed (false). The download happens later
        /// from a timer, so true does not mean data was fetched. Throws when a run is still marked
        /// busy. scanPeriod goes to Scan and is also read as seconds by the timer.
        /// </summary>
        internal async Task<bool> ScanAndDownloadDataAsync(int scanPeriod = 2000000, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (IsBusy)
            {
                OnProgress(null, StringService.GetLocalizedString("smarthub_busy"));
                Logger.Debug("SmartHub-ScanAndDownload background task is at busy", "ScanAndDownloadDataAsync");
                throw new InvalidOperationException(StringService.GetLocalizedString("smarthub_busy"));
            }

            try
            {
                _cancellationToken = cancellationToken;

                DiagnosticTool.TrackEvent("SmartHubService->Scanning Starting");

                // The previous completion time is read first and written back, so the log shows
                // the new start beside the last finish until Complete overwrites it.
                var completedAt = LastRunLog?.CompletedAt ?? default(DateTime);
                LastRunLog.StartedAt = DateTime.Now;
                LastRunLog.Status = StringService.GetLocalizedString("smarthub_status_running");
                LastRunLog.CompletedAt = completedAt;

                IsBusy = true;

                if (LastRunLog?.DeviceLogs?.Any() == true)
                {
                    LastRunLog.DeviceLogs.Clear();
                }

                // Subscribed before scanning so devices reported as soon as the scan begins get a
                // row. The cancel, timer and scan-failure paths below remove the handler again.
                _gtBLEManagerInstance.DeviceDiscovered += Handle_DeviceDiscovered;
                Logger.Debug("SmartHub-before the background task started for scanning", "ScanAndDownloadDataAsync");

                var scanned = await Scan(scanPeriod);
                if (scanned)
                {
                    DiagnosticTool.TrackEvent("SmartHubService->Scanning Started");
                    Logger.Debug("SmartHub-the background task started for scanning", "ScanAndDownloadDataAsync");

                    // If cancelled during the scan window, this stops scanning, detaches the
                    // handler, finishes the run and marks it cancelled. A token that is already
                    // cancelled runs the callback at once inside Register.
                    var scanCancelRegistration = _cancellationToken.Register(() =>
                    {
                        _gtBLEManagerInstance.StopScanning();
                        _gtBLEManagerInstance.DeviceDiscovered -= Handle_DeviceDiscovered;

                        Complete();
                        LastRunLog.Status = StringService.GetLocalizedString("smarthub_status_cancelled");
                    });

                    // A Xamarin.Forms timer whose callback returns false, so it fires once. With
                    // the manager's value of 15, the download starts 15 seconds after scanning
                    // started. The registration is disposed first, so a later cancel reaches the
                    // download only through token checks.
                    Device.StartTimer(TimeSpan.FromSeconds(scanPeriod), () =>
                    {
                        scanCancelRegistration.Dispose();
                        // The download runs on the thread pool. Because the token is passed to
                        // Task.Run, a cancellation just before it starts can stop the body from
                        // running at all.
                        Task.Run(async () =>
                        {
                            DiagnosticTool.TrackEvent("SmartHubService->Download Starting");

                            Logger.Debug("SmartHub-the background task completed for scanning", "ScanAndDownloadDataAsync");


                            if (!_cancellationToken.IsCancellationRequested)
                            {
                                _gtBLEManagerInstance.DeviceDiscovered -= Handle_DeviceDiscovered;
                                try
                                {
                                    Logger.Debug("SmartHub-before the background task started for downloading", "ScanAndDownloadDataAsync");
                                    await download();

                                    if (_cancellationToken.IsCancellationRequested)
                                    {
                                        LastRunLog.Status = StringService.GetLocalizedString("smarthub_status_cancelled");

                                        DiagnosticTool.TrackEvent("SmartHubService->Download Cancelled");

                                        Logger.Debug("SmartHub-the background task cancelled for downloading", "ScanAndDownloadDataAsync");
                                    }
                                    else
                                    {
                                        DiagnosticTool.TrackEvent("SmartHubService->Download Completed");

                                        Logger.Debug("SmartHub-the background task completed for downloading", "ScanAndDownloadDataAsync");

                                        LastRunLog.Status = StringService.GetLocalizedString("smarthub_status_completed");
                                    }

                                    // Cloud sync is started after the download pass whether it
                                    // finished or was cancelled part way. Exceptions from the
                                    // download skip it.
                                    SyncCloudTaskManager.SyncProjects(accountType: AccountType.Smart);
                                }
                                catch (Exception e)
                                {
                                    Logger.Debug(e, "ScanAndDownloadDataAsync");
                                    OnProgress("debug - " + e.Message, null);
                                }
                            }

                            // Runs after a download, an error or a skipped download, so IsBusy is
                            // cleared and the BLE list emptied for the next run.
                            Complete();
                        }, _cancellationToken);
                        return false;
                    });
                }
                else
                {
                    // Scanning did not start, either because there are no tagged sensors or
                    // because the scan call failed. The run is finished here and the handler
                    // detached.
                    OnProgress(null, StringService.GetLocalizedString("smarthub_scanning_failed"));
                    Complete();
                    _gtBLEManagerInstance.DeviceDiscovered -= Handle_DeviceDiscovered;

                    if (_cancellationToken.IsCancellationRequested)
                        OnProgress("", StringService.GetLocalizedString("smarthub_scanning_cancelled"));
                }

                return scanned;
            }
            catch (Exception e)
            {
                // Any exception thrown before the timer is set up ends the run with its message in
                // Status, and the method returns false.
                Complete();

                Logger.Debug(e, "ScanAndDownloadDataAsync");
                OnProgress(e.Message, StringService.GetLocalizedString("smarthub_failed"));
                LastRunLog.Status = StringService.GetLocalizedString("smarthub_template_error", e.Message);
            }

            return false;
        }

        /// <summary>
        /// Resets the per-run maps, loads tagged sensors newest first, hands them to the BLE
        /// manager, then starts a scan for downloading. With no tagged sensors it completes the run
        /// itself and returns false without scanning.
        /// </summary>
        internal async Task<bool> Scan(int scanPeriod = 2000000)
        {
            _mac_uuid.Clear();
            _mac_deviceLog.Clear();

            var sensors = new DALServiceManager(AppProperties.Instance().Environment)
                            .GetSmartHubSensors()
                            ?.OrderByDescending(sensor => sensor.CreatedAt);

            List<LannelorDevice> deviceInApp = new List<LannelorDevice>();
            if (sensors != null && sensors.Any())
            {
                sensors?.ForEach(sensor =>
                {
                    // Null entries are skipped, so they add neither a device nor a map entry.
                    if (sensor == null)
                        return;

                    deviceInApp.Add(sensor.ToSmartSensor());

                    if (!this._mac_uuid.ContainsKey(sensor.MacAddress))
                        this._mac_uuid.Add(sensor.MacAddress, sensor.UUID);
                });
            }
            else
            {
                OnProgress("No tagging sensor for loggedIn user. You have to login or tag sensors.", "");
                OnProgress(StringService.GetLocalizedString("smarthub_completed"), "");

                LastRunLog.Status = StringService.GetLocalizedString("smarthub_status_completed");
                Complete();

                return false;
            }

            // The tagged sensors must be handed over before the scan starts so the BLE manager has
            // them during discovery.
            _gtBLEManagerInstance?.SetDevicesIncludedByApp(deviceInApp, true);

            var result = await BLEScanningTaskManager.ScanningAsync(scanPeriod, mode: ScanningType.ScanningForDownloading, AppType.SmartHub);
            if (!result)
                OnProgress("", StringService.GetLocalizedString("smarthub_scanning_failed"));

            return result;
        }
        /// <summary>
        /// Each event carries the full discovered list plus the newly found device. The list count
        /// overwrites DevicesScannedCount. A row, labelled path then name, for example "Floor1 &gt;
        /// Fridge", is added only for a smart sensor with a non-empty MAC not already logged, so
        /// repeat sightings add no duplicates.
        /// </summary>
        private void Handle_DeviceDiscovered(object sender, DevicesDiscoveredEventArgs e)
        {
            var tmpDiscoveredComfortDevices = e.DiscoveredDevices;
            OnProgress(StringService.GetLocalizedString("smarthub_template_scan_sensor_detected", tmpDiscoveredComfortDevices.Count()), null);

            LastRunLog.DevicesScannedCount = tmpDiscoveredComfortDevices.Count();

            var discoveredSensor = e.NewDevice as SmartSensorDevice;
            if (discoveredSensor != null &&
                !string.IsNullOrEmpty(discoveredSensor.MacAddress) &&
                !_mac_deviceLog.ContainsKey(discoveredSensor.MacAddress))
            {
                var deviceLog = new BLEScanningDownloadingTaskLog.DeviceLog
                {
                    SensorName = discoveredSensor.SensorPath + " > " + discoveredSensor.SensorName
                };

                LastRunLog.DeviceLogs.Add(deviceLog);
                _mac_deviceLog.Add(discoveredSensor.MacAddress, deviceLog);
            }
        }

        /// <summary>
        /// Shared end-of-run step. It stamps the finish time, clears the busy flag so a new run may
        /// start, empties the BLE manager's device list and posts a completed-at message, which
        /// OnProgress drops after cancellation.
        /// </summary>
        private void Complete()
        {
            LastRunLog.CompletedAt = DateTime.Now;
            IsBusy = false;
            GTBLEManager.Instance().ClearList();
            OnProgress(null, StringService.GetLocalizedString("smarthub_template_completed_at", DateTimeTool.GetLocalDateTime()));
        }

        /// <summary>
        /// Walks the devices the BLE manager holds after the scan, one at a time, and downloads
        /// only those whose MAC is in both maps. Per-device handlers are attached only while that
        /// device downloads, so progress text names the right sensor.
        /// </summary>
        private async Task download()
        {
            DiagnosticTool.TrackEvent("SmartHubService->Download Starting");

            if (_cancellationToken.IsCancellationRequested)
            {
                LastRunLog.Status = StringService.GetLocalizedString("smarthub_status_completed");
                Logger.Debug("SmartHub-ScanAndDownloadDataAsync download cancelled", "download");
                DiagnosticTool.TrackEvent("SmartHubService->Download Cancelled");
                return;
            }

            var devices = _gtBLEManagerInstance.GetBLEDevices();

            if (devices?.Any() == true)
            {
                Logger.Debug("SmartHub-the background task started for downloading", "download");

                int successCount = 0;
                foreach (var discoveredDevice in devices)
                {
                    // Leaves mid-loop on cancellation, so no summary message is posted.
                    if (_cancellationToken.IsCancellationRequested)
                        return;

                    var smartSensor = discoveredDevice as SmartSensorDevice;
                    var macAddress = smartSensor?.MacAddress;
                    if (!string.IsNullOrEmpty(macAddress) &&
                        _mac_uuid.TryGetValue(macAddress, out string uuid) &&
                        _mac_deviceLog.TryGetValue(macAddress, out var deviceLog))
                    {
                        deviceLog.StartedAt = DateTime.Now;

                        OnProgress(StringService.GetLocalizedString("smarthub_template_connecting", smartSensor.SensorName), null);

                        smartSensor.PropertyChanged += Device_PropertyChanged;
                        smartSensor.DeviceStateChanged += Device_DeviceStateChanged;

                        if (await BLEDataDowloadingTaskManager.DownloadDataAndSaveToBDAsync(uuid, smartSensor))
                        {
                            deviceLog.CompletedAt = DateTime.Now;
                            // Points for this run are DownloadCount minus StartingLogCount; for
                            // example, 1250 and 1000 give 250.
                            deviceLog.PointsDownloaded = smartSensor.DownloadCount - smartSensor.StartingLogCount;

                            smartSensor.Disconnect();
                            successCount++;
                        }
                        else
                        {
                            // A failure caused by cancellation is not marked red; the row keeps
                            // its started text.
                            deviceLog.Failed = !_cancellationToken.IsCancellationRequested;
                        }

                        smartSensor.PropertyChanged -= Device_PropertyChanged;
                        smartSensor.DeviceStateChanged -= Device_DeviceStateChanged;
                    }
                }

                // Successes are counted against every device in the BLE list, including those
                // skipped as untagged or unlogged; for example, 2 of 5.
                OnProgress(StringService.GetLocalizedString("smarthub_template_dowloaded_sensor", successCount, devices.Count), null);
            }
            else
            {
                OnProgress(StringService.GetLocalizedString("smarthub_template_scan_no_sensor"), StringService.GetLocalizedString("smarthub_completed"));
            }
        }

        public event EventHandler<BackgroundSensorScanningProgressEventArgs> Progress;

        /// <summary>
        /// Drops every message once the run's token is cancelled, so a cancelled run goes quiet,
        /// including Complete's message.
        /// </summary>
        internal void OnProgress(string message, string title = null)
        {
            if (_cancellationToken.IsCancellationRequested)
                return;

            Progress?.Invoke(this, new BackgroundSensorScanningProgressEventArgs { Title = title, Message = message });
        }

        /// <summary>
        /// Reports only the DataReadCompleted and Disconnected states, as the sensor name followed
        /// by the state name.
        /// </summary>
        private void Device_DeviceStateChanged(object sender, DeviceStateChangedEventArgs e)
        {
            var smartSensor = sender as SmartSensorDevice;
            if (smartSensor != null)
            {
                if (e.deviceState == Core.BLE.Enum.DeviceState.DataReadCompleted ||
                    e.deviceState == Core.BLE.Enum.DeviceState.Disconnected)
                {
                    OnProgress($"{smartSensor.SensorName} {e.deviceState}", null);
                }
            }
        }

        /// <summary>
        /// Turns LogCount and DownloadCount changes into progress text; other property changes are
        /// ignored.
        /// </summary>
        private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var smartSensor = sender as SmartSensorDevice;
            if (smartSensor != null)
            {
                switch (e.PropertyName)
                {
                    case nameof(SmartSensorDevice.LogCount):
                        OnProgress(StringService.GetLocalizedString("smarthub_template_connecting_logcount", smartSensor.SensorName, smartSensor.LogCount), null);
                        break;
                    case nameof(SmartSensorDevice.DownloadCount):
                        OnProgress(StringService.GetLocalizedString("smarthub_template_connecting_downloadcount", smartSensor.SensorName, smartSensor.DownloadCount, smartSensor.LogCount), null);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Static entry point that owns the cancellation source of the current run.
    /// </summary>
    public static class BLEScanningDownloadingTaskManager
    {
        /// <summary>
        /// Set once when the class is first used; it is the same object that Instance returns.
        /// </summary>
        public static BLEScanningDownloadingTask ScanDownloadTaskInstance { get; } = BLEScanningDownloadingTask.Instance();

        private static CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Runs the whole pass as a TaskManager background task. scanAndDownloadPeriod goes only to
        /// TaskManager, while the scan uses 15. Any exception, including the busy
        /// InvalidOperationException, is returned as false.
        /// </summary>
        public static async Task<bool> ScanAndDownloadDataAsync(int scanAndDownloadPeriod = 2000000)
        {
            try
            {
                return (bool)await TaskManager.StartBackgroundTask(async (token) =>
                {
                    Logger.Debug("SmartHub-the background task started for whole process", "ScanAndDownloadDataAsync");

                    try
                    {
                        var backgroundToken = token.Value;

                        // A source from an earlier call that is still active is cancelled before
                        // it is replaced, so that run's token stops it.
                        if (_cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested)
                            _cancellationTokenSource.Cancel();

                        // Linked, so cancelling either the background token or CancelAll stops the
                        // run.
                        _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(backgroundToken);
                    }
                    catch (Exception e)
                    {
                        // token.Value throws when the nullable token has no value. A standalone
                        // source is used instead, so CancelAll can still stop the run.
                        _cancellationTokenSource = new CancellationTokenSource();
                        Logger.Debug(e, "ScanAndDownloadDataAsync");
                    }

                    var cancellationToken = _cancellationTokenSource.Token;

                    // 15 is the scan period, which the timer in the task reads as seconds.
                    return await BLEScanningDownloadingTaskManager.ScanDownloadTaskInstance.ScanAndDownloadDataAsync(15, cancellationToken);
                }, null, scanAndDownloadPeriod);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Cancels the current run's token and, separately, asks the download manager to cancel any
        /// sensor connection.
        /// </summary>
        internal static void CancelAll()
        {
            _cancellationTokenSource?.Cancel();

            BLEDataDowloadingTaskManager.CancelConnectSensor();
        }


    }
}
