/*
 * Runs a one-shot background job that scans BLE for the database's active sensors, downloads data
 * from each sensor it finds in turn, and then starts a cloud project sync.
 * ScanAndDownloadKnownSensors sets the busy flag, arms a fresh cancellation source, registers the
 * known sensors with a private GTBLEManager, and subscribes to its discovery and scan-state
 * events. When the scan reaches the StoppedScanning state, ProcessScanResults is started on a pool
 * thread and passes each discovered device through ProcessDevice. The caller's task comes from a
 * TaskCompletionSource, set to true by the success path or canceled by the token callback.
 * Progress text goes out through the Progress event, each step is appended to TaskStringLogs, and
 * LastRunLog keeps per-device results.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Core.BLE;
using Core.BLE.Enum;
using Core.BLE.EventArgs;
using Core.BLE.Models;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Utility;
using Core.Utility;
using Core.Utility.Properties;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Threading;
using Core.BLE.Services;
using System.Runtime.CompilerServices;
using Core.Authentication.Model;

namespace Core.UI.SyncTasks
{
    public class BackgroundSensorScanningTaskManager
    {
        /// <summary>
        /// Created eagerly and reached only through Instance, since the constructor is private.
        /// </summary>
        private static BackgroundSensorScanningTaskManager instance = new BackgroundSensorScanningTaskManager();
        /// <summary>
        /// Replaced at the start of each run. The callback registered on its token unsubscribes the
        /// handlers, cancels the completion source and clears IsBusy.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// Replaced by each DeviceDiscovered event. It holds a deferred LINQ query over the event's
        /// collection, so each Count() or foreach evaluates it again.
        /// </summary>
        private IEnumerable<SmartSensorDevice> devices;
        private TaskCompletionSource<bool> taskCompletionSource;

        /// <summary>
        /// A manager of its own, created with new rather than taken from GTBLEManager.Instance().
        /// The known-device list and event subscriptions are set on this object.
        /// </summary>
        private GTBLEManager bleManager = new GTBLEManager();

        private BackgroundSensorScanningTaskManager()
        {
        }

        /// <summary>
        /// Progress event published while scanning
        /// </summary>
        public event EventHandler<BackgroundSensorScanningProgressEventArgs> Progress;

        /// <summary>
        /// The shared instance
        /// </summary>
        public static BackgroundSensorScanningTaskManager Instance => instance;

        /// <summary>
        /// The log of all processing done in the managed task
        /// </summary>
        public List<string> TaskStringLogs { get; }= new List<string>();

        /// <summary>
        /// The log of all processing
        /// </summary>
        public TaskLog LastRunLog { get; private set; }

        /// <summary>
        /// Task lock to not run other tasks until scan is either complete or cancelled
        /// </summary>
        public bool IsBusy { get; private set; }

        /// <summary>
        /// Begin a scan for compatible Smart Sensors and download any new logs to the database
        /// </summary>
        /// <param name="mode">The scan mode (<see cref="ScanFilterMode"/>)</param>
        /// <param name="filter">[BLE only] The automatic scan filter.</param>
        /// <param name="maximumRunTime">The maximum run time in seconds</param>
        public Task<bool> ScanAndDownloadKnownSensors(ScanFilterMode mode, List<string> filter, int maximumRunTime = 0)
        {
            // IsBusy is cleared only by the token callback or by the success path in
            // ProcessScanResults, so a run that never ends keeps this guard closed.
            if (IsBusy)
                throw new InvalidOperationException("Task is busy");

            IsBusy = true;

            // The previous run's source is disposed and replaced, so Cancel and the time limit act
            // only on this run.
            cts.Dispose();
            cts = new CancellationTokenSource();

            // The limit is given in seconds and converted to milliseconds: 60 becomes
            // CancelAfter(60000). A value of zero or less sets no time limit.
            if (maximumRunTime > 0)
                cts.CancelAfter(maximumRunTime * 1000);

            // The callback reads taskCompletionSource when it fires, not now, so it cancels the
            // source created just below.
            cts.Token.Register(() =>
            {
                bleManager.DeviceDiscovered -= Handle_DeviceDiscovered;
                bleManager.BLEService.BLEServiceStateChanged -= Handle_BLEManagerStateChanged;
                taskCompletionSource?.TrySetCanceled();
                IsBusy = false;
            });

            taskCompletionSource = new TaskCompletionSource<bool>();
            // The device list is reset, so a run with no discovery events processes zero devices.
            devices = Enumerable.Empty<SmartSensorDevice>();

            LastRunLog = new TaskLog()
            {
                StartedAt = DateTime.Now,
                Status = "is running"
            };
            ClearLog();
            Log("Begin");

            try
            {
                DALServiceManager dalService = new DALServiceManager(AppProperties.Instance().Environment);
                var knownSensors = dalService.GetAllActiveSensors();
                Log($"Retrieved {knownSensors.Count()} active sensors from database");

                // Important, else GTBLEManager will scan for ALL SmartSensors
                UpdateKnownDevices(knownSensors);

                // Subscribe to device found event
                bleManager.DeviceDiscovered += Handle_DeviceDiscovered;

                // Subscribe to scanning state event
                bleManager.BLEService.BLEServiceStateChanged += Handle_BLEManagerStateChanged;

                // The scan length is fixed here and does not depend on maximumRunTime.
                int scanTime = 30;
                Log($"Starting BLE scan for {scanTime} seconds");

                // Begin scan
                bleManager.ScanAsync(mode, filter, null, scanTime);
            }
            catch (Exception e)
            {
                Log(e);

                // Cancel runs the token callback, which unsubscribes the handlers and clears
                // IsBusy before this method returns.
                Cancel();
                taskCompletionSource?.TrySetException(e);
            }

            // The task is returned even when setup failed, so the caller always awaits a task.
            return taskCompletionSource.Task;
        }

        /// <summary>
        /// Cancel any ongoing automatic downloading task, leaving connection if opened
        /// </summary>
        public void Cancel()
        {
            Log("Cancelling");

            // LastRunLog is null until the first scan, so there is no status to set before then.
            if (LastRunLog != null)
                LastRunLog.Status = "was cancelled";

            // Callbacks run only on the first cancellation of a source. Calling Cancel again on
            // the same source just adds a log entry.
            cts.Cancel();
        }

        /// <summary>
        /// Set the app's list of sensors for connection and downloading
        /// </summary>
        private void UpdateKnownDevices(IEnumerable<Sensor> sensors)
        {
            List<LannelorDevice> knownDevices = new List<LannelorDevice>();
            // A null or empty sensor list still calls SetDevicesIncludedByApp, passing an empty
            // list.
            if (sensors != null && sensors.Any())
            {
                foreach (Sensor sensor in sensors)
                {
                    knownDevices.Add(sensor.ToSmartSensor());
                }
            }

            bleManager.SetDevicesIncludedByApp(knownDevices);
        }

        private async Task ProcessScanResults()
        {
            // The token and the completion source are captured at the start, so the rest of the
            // method works against this run even if the fields change.
            var token = cts.Token;
            var tcs = taskCompletionSource;
            Log($"Start processing scan results ({devices.Count()} devices)");
            LastRunLog.DevicesScannedCount = devices.Count();

            // Unsubscribe from device discovered event
            bleManager.DeviceDiscovered -= Handle_DeviceDiscovered;

            // Unsubscribe from scanning state event
            bleManager.BLEService.BLEServiceStateChanged -= Handle_BLEManagerStateChanged;

            try
            {
                // Display details on SmartHub Notification
                OnProgress(null, "SmartHub - Downloading");

                // A cancellation during scanning leaves here. The token callback has already
                // canceled the task.
                if (token.IsCancellationRequested)
                    return;

                // Process the found devices
                foreach (SmartSensorDevice device in devices)
                {
                    TaskLog.DeviceLog deviceLog = new TaskLog.DeviceLog()
                    {
                        SensorName = $"{device.SensorPath} {device.SensorName}",
                        StartedAt = DateTime.Now
                    };
                    LastRunLog.DeviceLogs.Add(deviceLog);

                    // Devices are processed one at a time, and a failure is recorded without
                    // stopping the loop.
                    if (!await ProcessDevice(device))
                    {
                        Log($"{device.SensorPath} {device.SensorName} Device processing failed");
                        deviceLog.CompletedSuccessfully = false;
                    }
                    else
                    {
                        deviceLog.CompletedSuccessfully = true;
                    }
                    deviceLog.CompletedAt = DateTime.Now;
                    // The count covers only this session's download. Example: StartingLogCount 100
                    // and DownloadCount 250 give 150 points.
                    deviceLog.PointsDownloaded = device.DownloadCount - device.StartingLogCount;

                    // Cancellation is checked after each device, so the current device's download
                    // finishes first.
                    if (token.IsCancellationRequested)
                        return;
                }

                OnProgress($"Done - {devices.Count()} downloaded");

                Log("Completed processing all devices");
                LastRunLog.Status = "has completed";

                // Run SyncTask
                SyncCloudTaskManager.SyncProjects(false, AccountType.SmartRock);

                // IsBusy is cleared before the result is set, so code continuing from the returned
                // task can start a new run.
                IsBusy = false;
                // SetResult throws if cancellation already completed the task; the catch then
                // leaves it as cancelled.
                tcs.SetResult(true);
            }
            catch (Exception e)
            {
                Log(e);

                // When cancellation has already happened, the token callback has done the cleanup,
                // and the "was cancelled" status is kept.
                if (token.IsCancellationRequested)
                    return;

                // Cancel sets the status to "was cancelled", and the next line replaces it with
                // the error text.
                Cancel();
                LastRunLog.Status = "had an error: " + e.Message;
                tcs.TrySetException(e);
            }
        }

        /// <summary>
        /// Returns true after the download, the database save and the disconnect. It returns false
        /// on any exception, after removing the device's handlers, so the caller's loop can go on.
        /// </summary>
        private async Task<bool> ProcessDevice(SmartSensorDevice device)
        {
            try
            {
                // preload log before connection
                DALServiceManager dalService = new DALServiceManager(AppProperties.Instance().Environment);

                Log($"{device.SensorPath} {device.SensorName} Fetching Sensor from database");
                var sensor = dalService.GetSensorByUUID(device.UUID);

                // An unknown UUID gives a null sensor, which counts as 0 known points. This value
                // is only used in the log.
                var knownPointCounts = sensor?.TemperaturesData.Count ?? 0;
                Log($"{device.SensorPath} {device.SensorName} Sensor has firmware {sensor?.FirmwareVersion} and {knownPointCounts} data points");

                // Subscribe to device property changed
                device.PropertyChanged += Device_PropertyChanged;

                // Subscribe to device state changed
                device.DeviceStateChanged += Device_DeviceStateChanged;

                // Connect to device and poll data - will update device property as the download progresses
                OnProgress(device.SensorName + " Connecting...");
                // The handlers are subscribed before this call, so LogCount and DownloadCount
                // changes during the download reach the Progress event.
                await BLEDataDowloadingTaskManager.DownloadDataAndSaveToBDAsync(device.UUID, device);

                Log($"{device.SensorPath} {device.SensorName} Downloaded {device.Data.Count} samples and saved Sensor to database");

                OnProgress($"{device.SensorName} Downloaded {device.Data.Count} data points");

                device.Disconnect();

                // Unsubscribe from device state changed
                device.DeviceStateChanged -= Device_DeviceStateChanged;

                // Unsubscribe from device property changed
                device.PropertyChanged -= Device_PropertyChanged;

                Log($"{device.SensorPath} {device.SensorName} Device disconnected");
                return true;
            }
            catch (Exception e)
            {
                Log(e);

                // Unsubscribe from device state changed
                device.DeviceStateChanged -= Device_DeviceStateChanged;

                // Unsubscribe from device property changed
                device.PropertyChanged -= Device_PropertyChanged;

                return false;
            }
        }

        /// <summary>
        /// Each event replaces the list instead of adding to it, so the last event's collection
        /// decides which devices are processed.
        /// </summary>
        private void Handle_DeviceDiscovered(object sender, DevicesDiscoveredEventArgs e)
        {
            // Get the sensor devices that have completed a parse already
            devices = e.DiscoveredDevices
                .Where(kv => kv.Value is SmartSensorDevice ssDevice && !string.IsNullOrEmpty(ssDevice.SensorPath))
                .Select(kv => kv.Value as SmartSensorDevice);

            OnProgress($"Devices Found: {devices.Count()}");
        }

        private void Handle_BLEManagerStateChanged(object sender, BLEServiceStateChangedEventArgs e)
        {
            switch (e.BLEServiceState)
            {
                case BLEServiceState.StartedScanning:
                    Log($"BLE Manager state changed: StartScanning");
                    OnProgress(null, "SmartHub - Scanning");
                    break;

                case BLEServiceState.StoppedScanning:
                    Log($"BLE Manager state changed: StopScanning");
                    // If the token is already canceled, Task.Run never starts ProcessScanResults.
                    Task.Run(ProcessScanResults, cts.Token);
                    break;

                default:
                    break;
            }
        }

        private void Device_DeviceStateChanged(object sender, DeviceStateChangedEventArgs e)
        {
            if (sender is SmartSensorDevice device)
            {
                Log($"Device {device.SensorName} state changed: {e.deviceState}");

                // Only connection success and connection failure are passed on as progress. Other
                // states go to the log only.
                switch (e.deviceState)
                {
                    // Connection success/fail
                    case DeviceState.ConnectionFail:
                    case DeviceState.ConnectionSuccess:
                        OnProgress($"{device.SensorName} {e.deviceState}");
                        break;
                }
            }
        }

        private void Device_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is SmartSensorDevice device)
            {
                // LogCount reports the total, and DownloadCount reports progress against it.
                // Example: "Reading S1 - 40/200 data points".
                switch (e.PropertyName)
                {
                    case nameof(SmartSensorDevice.LogCount):
                        OnProgress($"Reading {device.SensorName} - {device.LogCount} data points");
                        break;

                    case nameof(SmartSensorDevice.DownloadCount):
                        OnProgress($"Reading {device.SensorName} - {device.DownloadCount}/{device.LogCount} data points");
                        break;

                    default:
                        break;
                }
            }
        }

        private void OnProgress(string message, string title = null)
        {
            // The event is raised synchronously on the calling thread, which may be a pool thread
            // while ProcessScanResults runs.
            Progress?.Invoke(this, new BackgroundSensorScanningProgressEventArgs()
            {
                Title = title,
                Message = message
            });
        }

        private void Log(string message, [CallerMemberName]string caller = null)
        {
            // Each entry holds a millisecond timestamp, the calling member's name and the managed
            // thread id.
            TaskStringLogs.Add($"{DateTime.Now:yyyyMMdd HH:mm:ss.fff} [{caller}:{Environment.CurrentManagedThreadId}] {message}");
        }

        private void Log(Exception ex, [CallerMemberName]string caller = null)
        {
            // The original caller name is passed on, so the entry names the failing method rather
            // than this overload.
            Log("ERROR " + ex.Message, caller);
            Logger.Debug(ex);
        }

        private void ClearLog()
        {
            TaskStringLogs.Clear();
        }

        /// <summary>
        /// A summary of one run, read through LastRunLog. StartedAt, Status, DeviceLogs and
        /// DevicesScannedCount are filled in by the methods above.
        /// </summary>
        public class TaskLog
        {
            public DateTime StartedAt { get; set; }
            public DateTime CompletedAt { get; set; }
            public List<DeviceLog> DeviceLogs { get; set; } = new List<DeviceLog>();
            public int DevicesScannedCount { get; set; }
            public string Status { get; set; }

            public class DeviceLog
            {
                public bool CompletedSuccessfully { get; set; }
                public int PointsDownloaded { get; set; }
                public string SensorName { get; set; }
                public DateTime StartedAt { get; set; }
                public DateTime CompletedAt { get; set; }
            }
        }
    }

    public class BackgroundSensorScanningProgressEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
