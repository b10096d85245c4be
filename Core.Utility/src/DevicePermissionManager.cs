/*
 * Forwards each permission check to the IDevicePermission service resolved from ServiceLocator at
 * call time, awaiting and returning its boolean. No result is cached, so every call reaches the
 * platform service again.
 */
using System.Threading.Tasks;
using Core.Utility.Services;

namespace Core.Utility
{
    public static class DevicePermissionManager
    {
        public static async Task<bool> CheckCameraPermissions()
        {
            return await ServiceLocator.GetService<IDevicePermission>().CheckCameraPermissionsAsync();
        }
        public static async Task<bool> CheckPhotosPermissions()
        {
            return await ServiceLocator.GetService<IDevicePermission>().CheckPhotosPermissionsAsync();
        }
        public static async Task<bool> CheckLocationPermissions()
        {
            return await ServiceLocator.GetService<IDevicePermission>().CheckLocationPermissionsAsync();
        }
        public static async Task<bool> IsLocationPermissionGranted()
        {
            return await ServiceLocator.GetService<IDevicePermission>().IsLocationPermissionGrantedAsync();
        }
        public static async Task<bool> CheckStoragePermissions()
        {
            return await ServiceLocator.GetService<IDevicePermission>().CheckStoragePermissionsAsync();
        }
        public static async Task<bool> IsPushNotificationPermissionGranted()
        {
            return await ServiceLocator.GetService<IDevicePermission>().IsPushNotificationPermissionGrantedAsync();
        }
        public static async Task<bool> IsHighLocationAccuracy()
        {
            // Only Android asks the service about location accuracy; every other platform reports
            // true without resolving IDevicePermission.
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
            {
                return await ServiceLocator.GetService<IDevicePermission>().IsHighLocationAccuracy();
            }
            // Task.FromResult is already complete, so this await finishes synchronously.
            return await Task.FromResult(true);
        }
    }
}
