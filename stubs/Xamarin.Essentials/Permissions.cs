// Stand-in for the Xamarin.Essentials package: Permissions, PermissionStatus and PermissionException.
// Permission answers are kept by Android permission name in the data folder (see PermissionStore).
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message)
            : base(message)
        {
        }
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
            where TPermission : BasePermission, new()
        {
            return new TPermission().CheckStatusAsync();
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>()
            where TPermission : BasePermission, new()
        {
            return new TPermission().RequestAsync();
        }

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();

            public abstract Task<PermissionStatus> RequestAsync();
        }

        /// <summary>
        /// A permission made of Android permissions. Only the runtime ones are asked for; the
        /// others are granted when the app is installed.
        /// </summary>
        public class BasePlatformPermission : BasePermission
        {
            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions
                => new (string androidPermission, bool isRuntime)[0];

            string[] RuntimePermissions()
            {
                return (RequiredPermissions ?? new (string androidPermission, bool isRuntime)[0])
                    .Where(p => p.isRuntime)
                    .Select(p => p.androidPermission)
                    .ToArray();
            }

            public override Task<PermissionStatus> CheckStatusAsync()
            {
                return Task.FromResult(PermissionStore.Check(RuntimePermissions()));
            }

            public override Task<PermissionStatus> RequestAsync()
            {
                return Task.FromResult(PermissionStore.Request(RuntimePermissions()));
            }
        }
    }

    /// <summary>
    /// The host's answers to permission requests, in permissions.json of the data folder, by Android
    /// permission name ("android.permission.CAMERA": "Granted"). A permission never asked for is
    /// Unknown; asking grants it, as a user tapping Allow would. A permission set to "Denied" (by
    /// editing the file) stays denied, as after "Don't ask again".
    /// </summary>
    internal static class PermissionStore
    {
        const string FileName = "permissions.json";

        public static PermissionStatus Check(params string[] androidPermissions)
        {
            var stored = DataFiles.Read(FileName);
            var statuses = androidPermissions.Select(name =>
                stored.TryGetValue(name, out var value) && Enum.TryParse(value, true, out PermissionStatus status)
                    ? status
                    : PermissionStatus.Unknown).ToList();

            if (statuses.Contains(PermissionStatus.Denied))
            {
                return PermissionStatus.Denied;
            }

            return statuses.All(s => s == PermissionStatus.Granted) ? PermissionStatus.Granted : PermissionStatus.Unknown;
        }

        public static PermissionStatus Request(params string[] androidPermissions)
        {
            foreach (var name in androidPermissions)
            {
                if (Check(name) == PermissionStatus.Unknown)
                {
                    DataFiles.Set(FileName, name, PermissionStatus.Granted.ToString());
                }
            }

            return Check(androidPermissions);
        }
    }
}
