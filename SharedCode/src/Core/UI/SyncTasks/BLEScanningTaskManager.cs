/*
 * Checks location access on Android and then drives the shared BLE manager for setup and scanning,
 * turning Bluetooth and location problems into user messages. InitBLE and StartScanningAsync first
 * run the same location gate on Android, which mockup mode skips. The gate records its results in
 * session-wide GlobalValues flags, so a warning is sent only while its flag is still unset.
 * StartScanningAsync then hands over to ScanningAsync, which works out the scan mode and name
 * filter and runs the scan as a background task. Every message goes through MessagingCenter under
 * the "message" key, with the class name as sender.
 */
using Core.BLE;
using Core.BLE.Enum;
using Core.BLE.Models;
using Core.BLE.Services;
using Core.Utility;
using Core.Utility.Exceptions;
using Core.Utility.Messages;
using Core.Utility.Properties;
using Core.Utility.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Core.UI.SyncTasks
{
    public static class BLEScanningTaskManager
    {
        /// <summary>
        /// Prepares Bluetooth for use. On Android it first checks location permission and whether
        /// geolocation is on, then initialises and enables the BLE service if that has not been
        /// done. It returns without touching Bluetooth when location was refused earlier in the
        /// session or when the location-off dialog is sent.
        /// </summary>
        public static async Task InitBLE()
        {
            if (Device.RuntimePlatform == "Android" && !GlobalValues.IsMockup)
            {
                // Once permission has been refused in this session, every later call returns here
                // without checking again and without setting up Bluetooth.
                if (GlobalValues.LocationForbiddenInThisSession)
                    return;

                var locationPermissionGranted = await DevicePermissionManager.CheckLocationPermissions();
                // A refusal now does not stop this call: the dialog test below fails and execution
                // falls through to Bluetooth setup. Only later calls return early.
                GlobalValues.LocationForbiddenInThisSession = !locationPermissionGranted;

                var isPermissionGranted = await DevicePermissionManager.IsLocationPermissionGranted();
                var geoLocator = Plugin.Geolocator.CrossGeolocator.Current;
                // The dialog is sent only when permission is granted but the device's location
                // service is turned off.
                if (!GlobalValues.LocationForbiddenInThisSession && !geoLocator.IsGeolocationEnabled && isPermissionGranted)
                {
                    // This flag marks that the location-off dialog has already been sent. Later
                    // calls then return silently and skip Bluetooth setup.
                    if (GlobalValues.LocationDisableInThisSession)
                        return;

                    GlobalValues.LocationDisableInThisSession = true;

                    // The dialog's confirm button opens the system location settings through the
                    // ISettingsService registered with ServiceLocator.
                    MessagingCenter.Send<object, Message>(nameof(BLEScanningTaskManager), "message", new Message()
                    {
                        Title = StringService.GetLocalizedString("location_not_available_title"),
                        Text = StringService.GetLocalizedString("location_not_available"),
                        Code = (int)MessageCode.LocationRequired,
                        Type = MessageType.Dialog,
                        OkText = StringService.GetLocalizedString("all_settings"),
                        ConfirmAction = (arg) => ServiceLocator.GetService<ISettingsService>().OpenLocationSettings()
                    });

                    // Bluetooth is not set up on this path, so InitBLE has to be called again
                    // after the user turns location on.
                    return;
                }
            }

            try
            {
                // If Instance() does not return a GTBLEManager, the cast gives null and the next
                // line throws. The default branch below only logs that exception.
                GTBLEManager bleManager = GTBLEManager.Instance() as GTBLEManager;
                // With a null BLEService, the null-conditional checks read as false and the calls
                // are skipped, so nothing is initialised.
                if (!(bleManager.BLEService?.IsBluetoothInitialized ?? false))
                    bleManager.BLEService?.InitializeBluetooth();

                if (!(bleManager.BLEService?.IsEnabled ?? false))
                    bleManager.BLEService?.EnableBluetooth();
            }
            catch (Exception e)
            {
                switch (e)
                {
                    // Only BluetoothNotAvailableException leads to a user message. Any other
                    // exception is logged and InitBLE then completes normally.
                    case BluetoothNotAvailableException _:
                        if (GlobalValues.BLEDisableInThisSession)
                            return;

                        GlobalValues.BLEDisableInThisSession = true;

                        // On Android this is a dialog whose confirm button tries to enable
                        // Bluetooth. On other platforms it is a prompt with an OK button, and the
                        // confirm action does nothing.
                        MessagingCenter.Send<object, Message>(nameof(BLEScanningTaskManager), "message", new Message()
                        {
                            Title = StringService.GetLocalizedString("ble_not_available_title"),
                            Text = StringService.GetLocalizedString("ble_not_available"),
                            Code = (int)MessageCode.CantUseBluetooth,
                            Type = Device.RuntimePlatform == "Android" ? MessageType.Dialog : MessageType.Prompt,
                            OkText = Device.RuntimePlatform == "Android" ? StringService.GetLocalizedString("all_enable") : StringService.GetLocalizedString("all_ok_uppercase"),
                            ConfirmAction = (arg) =>
                            {
                                if (Device.RuntimePlatform == "Android")
                                    (GTBLEManager.Instance() as GTBLEManager).BLEService.EnableBluetooth();
                            }
                        });
                        return;

                    default:
                        Logger.Debug(e);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true only when ScanningAsync finishes a scan. It returns false when the location
        /// gate blocks the scan or when an exception is caught. Unlike InitBLE, the gate here does
        /// not ask IsLocationPermissionGranted.
        /// </summary>
        public static async Task<bool> StartScanningAsync(int scanPeriod = 2000000, ScanningType mode = ScanningType.Unknown, AppType filter = AppType.AllApps)
        {
            if (Device.RuntimePlatform == "Android" && !GlobalValues.IsMockup)
            {
                if (GlobalValues.LocationForbiddenInThisSession)
                    return false;

                var geoLocator = Plugin.Geolocator.CrossGeolocator.Current;
                var locationPermissionGranted = await DevicePermissionManager.CheckLocationPermissions();
                GlobalValues.LocationForbiddenInThisSession = !locationPermissionGranted;

                // If permission was just refused, the else branch below returns false. InitBLE
                // would go on to Bluetooth setup in the same case.
                if (!GlobalValues.LocationForbiddenInThisSession && !geoLocator.IsGeolocationEnabled)
                {
                    if (GlobalValues.LocationDisableInThisSession)
                        return false;

                    GlobalValues.LocationDisableInThisSession = true;

                    MessagingCenter.Send<object, Message>(nameof(BLEScanningTaskManager), "message", new Message()
                    {
                        Title = StringService.GetLocalizedString("location_not_available_title"),
                        Text = StringService.GetLocalizedString("location_not_available"),
                        Code = (int)MessageCode.LocationRequired,
                        Type = MessageType.Dialog,
                        OkText = StringService.GetLocalizedString("all_settings"),
                        ConfirmAction = (arg) => ServiceLocator.GetService<ISettingsService>().OpenLocationSettings()
                    });

                    return false;
                }
                else if (GlobalValues.LocationForbiddenInThisSession)
                    return false;
            }

            try
            {
                // The catch below also receives exceptions rethrown from inside ScanningAsync's
                // background task.
                return await ScanningAsync(scanPeriod, mode, filter);
            }
            catch (Exception e)
            {
                switch (e)
                {
                    case BluetoothNotAvailableException _:
                        // ScanningAsync sets this flag before it rethrows. So when its inner catch
                        // has already sent the Bluetooth warning, this branch returns false
                        // without sending a second one.
                        if (GlobalValues.BLEDisableInThisSession)
                            return false;

                        GlobalValues.BLEDisableInThisSession = true;

                        MessagingCenter.Send<object, Message>(nameof(BLEScanningTaskManager), "message", new Message()
                        {
                            Title = StringService.GetLocalizedString("ble_not_available_title"),
                            Text = StringService.GetLocalizedString("ble_not_available"),
                            Code = (int)MessageCode.CantUseBluetooth,
                            Type = Device.RuntimePlatform == "Android" ? MessageType.Dialog : MessageType.Prompt,
                            OkText = Device.RuntimePlatform == "Android" ? StringService.GetLocalizedString("all_enable") : StringService.GetLocalizedString("all_ok_uppercase"),
                            ConfirmAction = (arg) =>
                            {
                                if (Device.RuntimePlatform == "Android")
                                    (GTBLEManager.Instance() as GTBLEManager).BLEService.EnableBluetooth();
                            }
                        });
                        break;

                    default:
                        Logger.Debug(e);
                        break;
                }

                // Every caught exception, whether a Bluetooth error or not, ends as false.
                return false;
            }
        }

        /// <summary>
        /// Wrapper around the BLE ScanAsync method that checks the available services in the devices before adding them to the filtered device list.
        /// </summary>
        public static async Task<bool> ScanningAsync(int scanPeriod = 2000000, ScanningType mode = ScanningType.Unknown, AppType appType = AppType.AllApps)
        {
            // Unknown means the stored app setting is used, so an explicit mode from the caller
            // takes priority.
            if (mode == ScanningType.Unknown)
                mode = AppSettingValues.GetScanningType();

            var filter = new List<string>();
            // Only AllApps is replaced by the current app and gets the name filter from
            // PropertyGenerator. For an explicit appType the filter stays an empty list. Example:
            // AllApps with GlobalValues.App set to SmartRock gives the SmartRock app type plus the
            // app's name filter.
            if (appType == AppType.AllApps)
            {
                appType = GlobalValues.App;
                filter = PropertyGenerator.GetAppBLENameFilter();
            }

            // The cast assumes the background task yields a bool; the catch below returns false
            // when the Bluetooth warning was already shown.
            return (bool)await TaskManager.StartBackgroundTask(async (token) =>
            {
                // The cancellation token passed to the lambda is not used, so a scan runs for its
                // full scanPeriod once started.
                GTBLEManager gtBLEManagerInstance = GTBLEManager.Instance() as GTBLEManager;
                try
                {
                    // Auto-connected mode filters by service UUIDs of the app type; app types
                    // other than SmartRock and EvraVel do no scan and still return true.
                    if (mode == ScanningType.AutoConnected)
                    {
                        if (appType == AppType.SmartRock)
                            await gtBLEManagerInstance?.ScanAsync(ScanFilterMode.ByService, null, SmartRockDevice.ServiceIdentifiers, scanPeriod);
                        else if (appType == AppType.EvraVel)
                            await gtBLEManagerInstance?.ScanAsync(ScanFilterMode.ByService, null, EvraVelDevice.ServiceIdentifiers, scanPeriod);
                    }
                    else
                        await gtBLEManagerInstance?.ScanAsync(ScanFilterMode.ByNameOrAgeData, filter, null, scanPeriod);

                    // True means a scan finished, or that auto-connected mode had no matching app
                    // type and no scan ran.
                    return true;
                }
                catch (Exception e)
                {
                    switch (e)
                    {
                        case BluetoothNotAvailableException _:
                            if (GlobalValues.BLEDisableInThisSession)
                                return false;

                            GlobalValues.BLEDisableInThisSession = true;

                            // The confirm action reuses the manager instance captured above
                            // instead of fetching it again.
                            MessagingCenter.Send<object, Message>(nameof(BLEScanningTaskManager), "message", new Message()
                            {
                                Title = StringService.GetLocalizedString("ble_not_available_title"),
                                Text = StringService.GetLocalizedString("ble_not_available"),
                                Code = (int)MessageCode.CantUseBluetooth,
                                Type = Device.RuntimePlatform == "Android" ? MessageType.Dialog : MessageType.Prompt,
                                OkText = Device.RuntimePlatform == "Android" ? StringService.GetLocalizedString("all_enable") : StringService.GetLocalizedString("all_ok_uppercase"),
                                ConfirmAction = (arg) =>
                                {
                                    if (Device.RuntimePlatform == "Android")
                                        gtBLEManagerInstance.BLEService.EnableBluetooth();
                                }
                            });
                            break;

                        default:
                            Core.Utility.Logger.Debug(e);
                            break;
                    }
                    // The exception is rethrown after the message, whatever its type, so it
                    // propagates out of the background task to the caller of ScanningAsync.
                    throw e;
                }
            });
        }
    }
}
