/*
 * Controls the background hub service that scans for and downloads sensor data, and reports the
 * hub device's status to the cloud. Platform code supplies the start, schedule and stop behaviour
 * through the static Action properties; when a hook is null, the matching call does nothing.
 * StartAndSchedule applies a chain of guards. It then either scans at once, if the foreground
 * service is marked as running, or hands the interval to the scheduling hook.
 * IsForegroundServiceStarted is shared state that StopForegroundSmartHubService reads and clears,
 * and SyncHubInformation gathers battery, GPS and platform details and posts them through the
 * platform API service.
 */
using Core.UI.Models;
using Core.Utility;
using Core.Utility.Properties;
using Core.Utility.Services;
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Core.UI.SyncTasks
{
    public static class SyncHubTaskManager
    {
        /// <summary>
        /// Receives the schedule interval in seconds; StartAndSchedule invokes it only when the
        /// foreground service is not marked as started.
        /// </summary>
        public static Action<long> StartAndScheduleAction { get; set; }
        public static Action StopScheduleAction { get; set; }

        public static void StopSmartHubServiceSchedule()
        {
            StopScheduleAction?.Invoke();
        }

        public static void StartAndSchedule(long scheduleSeconds)
        {
            // Guards run in this order and each returns silently: model not in the supported list
            // (matched ignoring case), anonymous account, hub disabled in app properties, then a
            // scan already in progress.
            if (GTConstant.HubSupportedModel.Any(s => DeviceManager.GetModel().Equals(s, StringComparison.OrdinalIgnoreCase)) == false)
            {
                return;
            }
            if (Authentication.Model.Account.Current.IsAnonymous)
            {
                return;
            }
            var isSmartHubEnabled = AppProperties.Instance().IsSmartHubEnabled;
            if (isSmartHubEnabled == false)
            {
                return;
            }
            if (BLEScanningDownloadingTaskManager.ScanDownloadTaskInstance.IsBusy)
            {
                Logger.Debug("SmartHubService::OnStartCommand Background Sensor Scanning Task Manager is busy");
                return;
            }

            // With the foreground service running, a scan-and-download starts immediately with a
            // fixed argument of 840 and is not awaited; otherwise the platform hook schedules the
            // service with scheduleSeconds.
            if (IsForegroundServiceStarted)
            {
                BLEScanningDownloadingTaskManager.ScanAndDownloadDataAsync(840);
            }
            else
            {
                StartAndScheduleAction?.Invoke(scheduleSeconds);
            }
        }

        /// <summary>
        /// Public mutable flag shared with platform code; StopForegroundSmartHubService calls its
        /// hook only while this is true and resets it afterwards, so a second stop does nothing.
        /// </summary>
        public static bool IsForegroundServiceStarted = false;

        public static Action StartForegroundSmartHubServiceAction { get; set; }
        public static Action StopForegroundSmartHubServiceAction { get; set; }

        /// <summary>
        /// Stops the foreground service first, then the schedule.
        /// </summary>
        public static void StopAll()
        {
            StopForegroundSmartHubService();
            StopSmartHubServiceSchedule();
        }

        public static void StopForegroundSmartHubService()
        {
            if (IsForegroundServiceStarted == false)
            {
                return;
            }
            StopForegroundSmartHubServiceAction?.Invoke();
            IsForegroundServiceStarted = false;
        }


        public static async Task SyncHubInformation()
        {
            await TaskManager.StartNetworkBackgroundTask(async token =>
            {
                DiagnosticTool.TrackEvent("SmartHubService->SyncHubInformation");
                Position position = null;
                HubStatus hubStatus = null;
                OSType osType = OSType.Unknown;
                // Exceptions here are logged and swallowed, so the hub record is still sent;
                // depending on where the throw happens, hubStatus may be null and osType may
                // remain Unknown.
                try
                {
                    position = await GPS.GetCurrentLocation();
                    // A null location gives coordinates 0,0 rather than failing; battery level and
                    // health become strings, and status and health are lowercased.
                    hubStatus = new HubStatus()
                    {
                        BatteryLevel = DeviceManager.GetDeviceBatteryLeval().ToString(),
                        BatteryTemperature = DeviceManager.GetDeviceBatteryTemerature(),
                        BatteryVoltage = DeviceManager.GetDeviceBatteryVoltage(),
                        ChangingStatus = DeviceManager.GetDeviceBatteryStatus().ToLower(),
                        GPS = new Models.Location { Latitude = (float)(position?.Latitude ?? 0), Longitude = (float)(position?.Longitude ?? 0) },
                        BatteryHealth = DeviceManager.GetDeviceBatteryHealth().ToString().ToLower(),
                        BatteryCurrentAverage = DeviceManager.GetDeviceBatteryCurrentAverage(),
                        BatteryCurrentNow = DeviceManager.GetDeviceBatteryCurrentNow(),
                    };
                    var platform = DeviceManager.GetPlatform();
                    // A platform name other than iOS or Android, in any letter case, leaves osType
                    // as Unknown.
                    if (platform.Equals("iOS", StringComparison.OrdinalIgnoreCase))
                    {
                        osType = OSType.Iphone;
                    }
                    else if (platform.Equals("Android", StringComparison.OrdinalIgnoreCase))
                    {
                        osType = OSType.Android;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex.Message);
                }
                // OSType and the app type are sent as their integer enum values in string form.
                var hubData = new Hub
                {
                    DeviceID = ServiceLocator.GetService<IDeviceInformation>().DeviceUUID,
                    Name = DeviceManager.GetModel(),
                    OSType = ((int)osType).ToString(),
                    OSVersion = DeviceManager.GetOSVersion(),
                    AppVersion = ServiceLocator.GetService<IAppInfo>().AppVersion,
                    AppName = ((int)GlobalValues.App).ToString(),
                    HubStatus = hubStatus
                };
                var json = JsonConvert.SerializeObject(hubData);
                // The API result goes back to the task manager; SyncHubInformation awaits it but
                // discards the value.
                return await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().PlatformApiService.RequestUpdateDeviceInfo(hubData, default(CancellationToken)); 
                
            });
        }
    }
}
