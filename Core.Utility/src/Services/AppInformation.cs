/*
 * Supplies device details, a persistent per-install identifier and runtime permission checks, plus
 * mock classes that return fixed values. DeviceInformation reads Xamarin.Essentials DeviceInfo and
 * caches the identifier in a static field backed by secure storage, so it is generated once and
 * reused across launches. DevicePermission routes each Check...Async call through one private
 * helper. That helper checks the permission, requests it if needed and, on denial, posts a
 * confirmation message through MessagingCenter whose OK action opens the app settings. Location
 * accuracy comes from a static function assigned from outside this class.
 */
using System;
using Plugin.SecureStorage;
using Plugin.Messaging;

using Xamarin.Essentials;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Plugin.Permissions;

namespace Core.Utility.Services
{
    public class AppInfoMock : IAppInfo
    {
        public string AppVersion => "";

        public int TargetSDKVersion => 0;
    }

    public class DeviceInformation : IDeviceInformation
    {
        /// <summary>
        /// The text of this constant is only the secure storage key the identifier is saved under;
        /// changing it makes existing installs generate a new identifier.
        /// </summary>
        const string KeyDeviceUUID = "Core.Utility.ServiceLocator.GetService<IDeviceInformation>().DeviceUUID";
        /// <summary>
        /// Static, so every instance shares the one cached identifier after the first read.
        /// </summary>
        static string _deviceUUID;

        public string Model
        {
            get { return DeviceInfo.Model; }
        }

        public string Version
        {
            get { return DeviceInfo.VersionString; }
        }

        public string Platform
        {
            get { return DeviceInfo.Platform.ToString(); }
        }

        public string DeviceType
        {
            get { return DeviceInfo.Idiom.ToString(); }
        }

        /// <summary>
        /// Tries the cached value, then the stored one, and only when both are blank creates a new
        /// GUID and saves it. On a first launch a fresh GUID is stored, and later launches read
        /// that same value back.
        /// </summary>
        public string DeviceUUID
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_deviceUUID))
                {
                    return _deviceUUID;
                }

                _deviceUUID = CrossSecureStorage.Current.GetValue(KeyDeviceUUID);
                if (string.IsNullOrWhiteSpace(_deviceUUID))
                {
                    _deviceUUID = Guid.NewGuid().ToString();
                    CrossSecureStorage.Current.SetValue(KeyDeviceUUID, _deviceUUID);
                }

                return _deviceUUID;
            }
        }

        public bool IsAndroid
        {
            get { return DeviceInfo.Platform == DevicePlatform.Android; }
        }
    }

    /// <summary>
    /// Every property returns an empty string or false.
    /// </summary>
    public class DeviceInformationMock : IDeviceInformation
    {
        public string Model => "";

        public string Version => "";

        public string Platform => "";

        public string DeviceType => "";

        public string DeviceUUID => "";

        public bool IsAndroid => false;
    }

    public class DevicePermission : IDevicePermission
    {
        /// <summary>
        /// Assigned externally; IsHighLocationAccuracy awaits whatever task this function returns.
        /// </summary>
        public static Func<Task<bool>> FuncCheckLocationAccuracy;
        public async Task<bool> CheckCameraPermissionsAsync()
        {
            return await CheckPermissionsAsync( Permission.Camera);
        }

        public async Task<bool> IsHighLocationAccuracy()
        {
            return await FuncCheckLocationAccuracy?.Invoke();
        }

        public async Task<bool> CheckLocationPermissionsAsync()
        {
            // Android requests general location access, while every other platform requests only
            // when-in-use access.
            if(Device.RuntimePlatform == "Android")
                return await CheckPermissionsAsync(Permission.Location);

            return await CheckPermissionsAsync(Permission.LocationWhenInUse);
        }

        public async Task<bool> CheckPhotosPermissionsAsync()
        {
            return await CheckPermissionsAsync( Permission.Photos);
        }

        public async Task<bool> CheckStoragePermissionsAsync()
        {
            return await CheckPermissionsAsync( Permission.Storage);
        }

        /// <summary>
        /// Only reads the status and never prompts, unlike CheckLocationPermissionsAsync, and
        /// always checks when-in-use access.
        /// </summary>
        public async Task<bool> IsLocationPermissionGrantedAsync()
        {
            return await IsPermissionGrantedAsync(Permission.LocationWhenInUse);
        }

        /// <summary>
        /// Virtual so a subclass can supply a real check; the base answers true on Android and
        /// false elsewhere after logging.
        /// </summary>
        public virtual Task<bool> IsPushNotificationPermissionGrantedAsync()
        {
            if(Device.RuntimePlatform == "Android")
                return Task.FromResult(true);

            Logger.Debug("IsPushNotificationPermissionGrantedAsync is not implemented!");
            return Task.FromResult(false);
        }

        /// <summary>
        /// Returns true at once if already granted. Otherwise it requests the permission and
        /// returns false only when the result map has an entry for it that is not Granted. A result
        /// map without that entry falls through to true.
        /// </summary>
        private async Task<bool> CheckPermissionsAsync(Permission permission)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                if(results.ContainsKey(permission) && results[permission] != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    // 36 stays as the code for permissions not listed in the switch below, which
                    // also leaves the message text empty.
                    int code = 36;
                    string text = "";
                    string appName = "";
                    // The app name is inserted into the localized message through string.Format;
                    // unknown app types leave it empty.
                    switch (GlobalValues.App)
                    {
                        case AppType.SmartRock:
                            appName = "SmartRock2";
                            break;
                        case AppType.SmartConcrete:
                            appName = "SmartConcrete";
                            break;
                        case AppType.EvraVel:
                            appName = "EvraVel";
                            break;
                        default:
                            break;
                    }
                    switch (permission)
                    {
                        case Permission.Camera:
                            code = 40;
                            text = string.Format(StringService.GetLocalizedString("permission_msg_camera"), appName);
                            break;
                        case Permission.Photos:
                            code = 39;
                            text = string.Format(StringService.GetLocalizedString("permission_msg_photo"), appName);
                            break;
                        case Permission.Location:
                        case Permission.LocationAlways:
                        case Permission.LocationWhenInUse:
                            code = 38;
                            text = string.Format(StringService.GetLocalizedString("permission_msg_location"), appName);
                            break;
                        case Permission.Storage:
                            code = 37;
                            text = string.Format(StringService.GetLocalizedString("permission_msg_writestorage"), appName);
                            break;
                        default:
                            break;
                    }

                    // A denied location permission on iOS returns false quietly, without posting
                    // any message.
                    if(code == 38 && Device.RuntimePlatform == "iOS")
                        return false;

                    // Sent with sender type object, sender "DevicePermissionManager" and message
                    // name "message", so subscribers must use the same types and name. The title
                    // is localized using the permission's enum name as the key.
                    MessagingCenter.Send<object, Messages.Message>("DevicePermissionManager", "message", new Messages.Message()
                    {
                        Title = StringService.GetLocalizedString(permission.ToString()),
                        Text = text,
                        Code = code,
                        Type = Messages.MessageType.Confirmation,
                        OkText = StringService.GetLocalizedString("all_settings"),

                        ConfirmAction = (arg) =>
                        {
                            // The confirm callback posts the settings call to the main thread
                            // instead of running it inline.
                            Device.BeginInvokeOnMainThread(() => CrossPermissions.Current.OpenAppSettings());
                        }
                    });

                    return false;
                }
            }
            return true;
        }

        private async Task<bool> IsPermissionGrantedAsync(Permission permission)
        {
            return await CrossPermissions.Current.CheckPermissionStatusAsync(permission) == Plugin.Permissions.Abstractions.PermissionStatus.Granted;
        }
        
    }

    /// <summary>
    /// Reports every permission as granted.
    /// </summary>
    public class DevicePermissionMock : IDevicePermission
    {
        public Task<bool> CheckCameraPermissionsAsync()
        {
            return Task.FromResult(true);
        }

        public Task<bool> CheckLocationPermissionsAsync()
        {
            return Task.FromResult(true);
        }

        public Task<bool> CheckPhotosPermissionsAsync()
        {
            return Task.FromResult(true);
        }

        public Task<bool> CheckStoragePermissionsAsync()
        {
            return Task.FromResult(true);
        }

        public Task<bool> IsHighLocationAccuracy()
        {
            return Task.FromResult(true);
        }

        public Task<bool> IsLocationPermissionGrantedAsync()
        {
            return Task.FromResult(true);
        }
        public Task<bool> IsPushNotificationPermissionGrantedAsync()
        {
            return Task.FromResult(true);
        }
    }
    
}
