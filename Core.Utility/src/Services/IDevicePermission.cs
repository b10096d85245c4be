using System.Threading.Tasks;

namespace Core.Utility.Services
{
    /// <summary>
    /// Runtime permissions. The Check* methods ask the user when the permission is missing and
    /// report whether it is granted afterwards; the Is* methods only read the current state.
    /// </summary>
    public interface IDevicePermission
    {
        Task<bool> CheckCameraPermissionsAsync();

        Task<bool> CheckPhotosPermissionsAsync();

        Task<bool> CheckLocationPermissionsAsync();

        Task<bool> CheckStoragePermissionsAsync();

        Task<bool> IsLocationPermissionGrantedAsync();

        Task<bool> IsPushNotificationPermissionGrantedAsync();

        Task<bool> IsHighLocationAccuracy();
    }
}
