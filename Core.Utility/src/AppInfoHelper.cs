/*
 * Exposes the app version and target SDK version, read from the IAppInfo service on every access.
 */
namespace Core.Utility
{
    public class AppInfoHelper
    {
        public static string AppVersion => ServiceLocator.GetService<IAppInfo>().AppVersion;
        public static int TargetSDKVersion => ServiceLocator.GetService<IAppInfo>().TargetSDKVersion;
    }
}
