using Android.App;
using Android.Content;
using Core.Utility;

namespace SharedCode.SmartHub
{
    /// <summary>
    /// Smart Hub service provider.
    /// </summary>
    public static class SmartHubServiceProvider
    {
        /// <summary>
        /// Starts the smart hub service.
        /// </summary>
        public static void StartSmartHubService()
        {
            var context = Application.Context;
            Intent startService = new Intent(context, typeof(SmartHubService));
            startService.SetAction("STARTFOREGROUND_ACTION");

            // From API 26 a background app must use StartForegroundService, which obliges the
            // service to call StartForeground soon.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                context.StartForegroundService(startService);
            }
            else
            {
                context.StartService(startService);
            }
        }

        /// <summary>
        /// Stops the smart hub service.
        /// </summary>
        public static void StopSmartHubService()
        {
            var context = Application.Context;
            Intent startService = new Intent(context, typeof(SmartHubService));
            startService.SetAction("STOPFOREGROUND_ACTION");

            // Below API 26 a stop request is sent as a start command, so the service receives it in
            // OnStartCommand and stops there. From API 26 the service is stopped directly.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                context.StopService(startService);
            }
            else
            {
                context.StartService(startService);
            }
        }
    }
}
