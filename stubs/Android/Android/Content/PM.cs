// Stand-in for Mono.Android's Android.Content.PM: the package of the headless app (named after
// the entry assembly) and the manifest enums the app's attributes use.
using System;
using System.Reflection;

namespace Android.Content.PM
{
    public enum Permission
    {
        Granted = 0,
        Denied = -1,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x0080,
        ScreenSize = 0x0400,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }

        public string VersionName { get; internal set; }

        public long LongVersionCode { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureBluetoothLe = "android.hardware.bluetooth_le";

        internal static readonly PackageManager Instance = new PackageManager();

        static Assembly App => Assembly.GetEntryAssembly() ?? typeof(PackageManager).Assembly;

        internal static string HostPackageName => App.GetName().Name.ToLowerInvariant();

        // The headless device has a Bluetooth LE radio (its devices are simulated).
        public bool HasSystemFeature(string name) => name == FeatureBluetoothLe;

        // The version of the app is the version of its head: the assembly of its MAIN/LAUNCHER
        // activity (else the assembly that started the process).
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (packageName != HostPackageName)
                throw new NameNotFoundException(packageName);
            var head = Android.App.ActivityThread.ResolveActivity(new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher))?.Assembly ?? App;
            var version = head.GetName().Version ?? new Version(1, 0);
            var informational = head.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = informational?.Split('+')[0] ?? $"{version.Major}.{version.Minor}.{Math.Max(0, version.Build)}",
                LongVersionCode = Math.Max(0, version.Revision),
            };
        }

        public class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}
