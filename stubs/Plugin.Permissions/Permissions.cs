// Stand-in for the Plugin.Permissions package: CrossPermissions.Current checks and requests a
// permission through the host's permission answers (Xamarin.Essentials stand-in, permissions.json of
// the data folder), by the Android permissions that each permission group stands for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using EssentialsStatus = Xamarin.Essentials.PermissionStatus;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera,
        Location,
        LocationAlways,
        LocationWhenInUse,
        Photos,
        Storage
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);

        bool OpenAppSettings();
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new HostPermissions();
    }

    class HostPermissions : IPermissions
    {
        static string[] AndroidPermissions(Permission permission)
        {
            switch (permission)
            {
                case Permission.Camera:
                    return new[] { "android.permission.CAMERA" };
                case Permission.Location:
                case Permission.LocationWhenInUse:
                    return new[] { "android.permission.ACCESS_FINE_LOCATION", "android.permission.ACCESS_COARSE_LOCATION" };
                case Permission.LocationAlways:
                    return new[] { "android.permission.ACCESS_FINE_LOCATION", "android.permission.ACCESS_COARSE_LOCATION", "android.permission.ACCESS_BACKGROUND_LOCATION" };
                case Permission.Photos:
                    return new[] { "android.permission.READ_EXTERNAL_STORAGE" };
                case Permission.Storage:
                    return new[] { "android.permission.READ_EXTERNAL_STORAGE", "android.permission.WRITE_EXTERNAL_STORAGE" };
                default:
                    throw new ArgumentOutOfRangeException(nameof(permission));
            }
        }

        static PermissionStatus ToStatus(EssentialsStatus status)
        {
            // Only three states exist here, so the mapping folds every other answer of the host
            // into Unknown, while the plugin's PermissionStatus also has Disabled and Restricted.
            return status == EssentialsStatus.Granted ? PermissionStatus.Granted
                : status == EssentialsStatus.Denied ? PermissionStatus.Denied
                : PermissionStatus.Unknown;
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(ToStatus(Xamarin.Essentials.PermissionStore.Check(AndroidPermissions(permission))));
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = permissions.Distinct().ToDictionary(p => p, p => ToStatus(Xamarin.Essentials.PermissionStore.Request(AndroidPermissions(p))));
            return Task.FromResult(results);
        }

        /// <summary>
        /// The host's app settings are the permission answers file; its path is printed on the
        /// host's output, where a tester can change an answer.
        /// </summary>
        public bool OpenAppSettings()
        {
            // In this stub nothing opens: the path of the answers file is printed and true
            // returned, where the plugin opens the system settings page of the app.
            Console.WriteLine($"[settings] app permissions: {Xamarin.Essentials.DataFiles.PathOf("permissions.json")}");
            return true;
        }
    }
}
