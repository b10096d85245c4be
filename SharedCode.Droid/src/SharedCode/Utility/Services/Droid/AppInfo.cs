using Core.Utility;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

namespace SharedCode.Utility.Services.Droid
{
    public class AppInfo : IAppInfo
    {
        /// <summary>
        /// Creates a new AppInfo instance.
        /// </summary>
        public AppInfo() { }

        /// <summary>
        /// A human-readable, client-facing version number (Ex: 1.2.0).
        /// </summary>
        /// <example>1.2.0</example>
        public string AppVersion { get {
                var context = Android.App.Application.Context;
                // VersionName is re-read from the package manager on every access.
                return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName +" ";
            }
        }

        /// <summary>
        /// Reports the running device's OS API level, not the manifest's target SDK.
        /// </summary>
        public int TargetSDKVersion => (int)Build.VERSION.SdkInt;
    }
}
