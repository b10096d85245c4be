/*
 * Runs the hub's scan-and-download work as a foreground service with an ongoing notification.
 * OnStartCommand dispatches on the intent action. Either start action promotes the service to the
 * foreground and runs DoWork on the thread pool, while the stop action or a null intent stops it.
 * SyncHubTaskManager.IsForegroundServiceStarted is kept in step with these transitions. DoWork
 * initialises the app and syncs hub information. Unless a scan is already busy or the hub is
 * disabled, it routes scan progress into the notification and awaits the scan.
 */
using System;
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using Core.UI.SyncTasks;
using Core.Utility;
using Core.Utility.Properties;
using Core.Utility.Services;
using SharedCode.Launcher;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Intent = Android.Content.Intent;

namespace SharedCode.SmartHub
{
    [Service]
    public class SmartHubService : Service
    {
        /// <summary>
        /// Null until SetUpAsForeground runs; SetNotification mutates and rebuilds this same
        /// builder, so a start action must come before any notification update.
        /// </summary>
        NotificationCompat.Builder notificationBuilder;
        /// <summary>
        /// Used as the channel id, name and description alike.
        /// </summary>
        const string CHANNEL_ID = "smartsensor";
        public override void OnCreate()
        {
            base.OnCreate();
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // A null intent is handled the same way as an explicit stop request.
            if (intent == null)
            {
                Logger.Debug("SmartHub-intent is null");
                StopForeground(true);
                StopSelf();
                SyncHubTaskManager.IsForegroundServiceStarted = false;
            }
            else
            {
                // Both start actions take the same path, so each start command launches a further
                // DoWork run.
                if (intent.Action.Equals("STARTFOREGROUND_RESCAN_ACTION") || intent.Action.Equals("STARTFOREGROUND_ACTION"))
                {
                    Logger.Debug("SmartHub-STARTFOREGROUND_ACTION");
                    SetUpAsForeground();
                    // Runs DoWork off the main thread so OnStartCommand returns at once; the
                    // returned task is discarded.
                    _ = System.Threading.Tasks.Task.Run(DoWork);
                    SyncHubTaskManager.IsForegroundServiceStarted = true;
                }
                else if (intent.Action.Equals("STOPFOREGROUND_ACTION"))
                {
                    Logger.Debug("SmartHub-STOPFOREGROUND_ACTION");
                    StopForeground(true);
                    StopSelf();
                    SyncHubTaskManager.IsForegroundServiceStarted = false;
                }
            }
            // NotSticky: if the process is killed, the system does not recreate the service until
            // a new start command arrives.
            return StartCommandResult.NotSticky;
        }

        void SetUpAsForeground()
        {
            CreateNotificationChannel();
            // Tapping the notification opens MainActivity.
            PendingIntent pendingIntent = PendingIntent.GetActivity(ApplicationContext, 0, new Intent(ApplicationContext, typeof(MainActivity)), PendingIntentFlags.UpdateCurrent);
            var stopSelf = new Intent(ApplicationContext, typeof(SmartHubService));
            stopSelf.SetAction("STARTFOREGROUND_ACTION");
            PendingIntent pStopSelf = PendingIntent.GetService(ApplicationContext, 0, stopSelf, PendingIntentFlags.UpdateCurrent);

            notificationBuilder = new NotificationCompat.Builder(ApplicationContext, CHANNEL_ID)
            .SetContentTitle(StringService.GetLocalizedString("smarthub_template_start_at", DateTimeTool.GetLocalDateTime()))
            .SetSmallIcon(Resource.Drawable.app_icon)
            .SetColor(GTColor.getLannelorBaseColor().ToAndroid().ToArgb())
            .SetWhen(Java.Lang.JavaSystem.CurrentTimeMillis())
            .SetContentIntent(pendingIntent)
            .SetOngoing(true);
            // Notification id 1 matches the Notify call in SetNotification, so progress updates
            // replace this notification instead of posting new ones.
            StartForeground(1, notificationBuilder.Build());
        }

        void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification 
                // channel on older versions of Android.
                return;
            }

            var channel = new NotificationChannel(CHANNEL_ID, CHANNEL_ID, NotificationImportance.Default) { Description = CHANNEL_ID };

            var notificationManager = (NotificationManager)ApplicationContext.GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }

        public override IBinder OnBind(Intent intent)
        {
            // Return null because this is a pure started service.
            return null;
        }

        public override void OnDestroy()
        {
            // Detaches from the shared scan task so it stops calling into this destroyed service.
            BLEScanningDownloadingTaskManager.ScanDownloadTaskInstance.Progress -= Instance_Progress;
            base.OnDestroy();
        }

        async System.Threading.Tasks.Task DoWork()
        {
            // Global scanning type and app type are set before SetupApplication initialises
            // services.
            AppSettingValues.SetScanningType(ScanningType.SmartHub);
            GlobalValues.App = AppType.Smartrock;

            // Starting app if the app is not launched.
            Logger.Debug("SmartHub-Initializing Services");
            ApplicationManager.SetupApplication(ApplicationContext);

            Logger.Debug("SmartHub-Syncing HubInformation");
            SyncHubTaskManager.SyncHubInformation();

            // When a scan is already running, this run returns without changing the notification
            // or the subscription.
            if (BLEScanningDownloadingTaskManager.ScanDownloadTaskInstance.IsBusy)
            {
                Logger.Debug("SmartHub-Starting at busy");
                return;
            }

            // If Manual status 
            if (!AppProperties.Instance().IsSmartHubEnabled)
            {
                // string.Empty is not null, so the title is cleared and only the disabled message
                // shows.
                SetNotification(string.Empty, StringService.GetLocalizedString("smarthub_disabled"));
                Logger.Debug("SmartHub-Starting at disable");
                return;
            }

            // The handler is detached before attaching, so repeated runs keep a single
            // subscription.
            BLEScanningDownloadingTaskManager.ScanDownloadTaskInstance.Progress -= Instance_Progress;
            BLEScanningDownloadingTaskManager.ScanDownloadTaskInstance.Progress += Instance_Progress;

            Logger.Debug("SmartHub-before the background task started for whole process");
            await BLEScanningDownloadingTaskManager.ScanAndDownloadDataAsync(840);
        }

        private void Instance_Progress(object sender, BackgroundSensorScanningProgressEventArgs e)
        {
            // Each progress event overwrites both title and text when they are non-null.
            SetNotification(e.Title, e.Message);
        }

        void SetNotification(string title = null, string text = null)
        {
            // Progress can arrive from a background thread, so builder changes and Notify are
            // marshalled to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // A null argument leaves that field as it was; an empty string replaces it.
                if (title != null)
                {
                    notificationBuilder.SetContentTitle(title);
                }
                if (text != null)
                {
                    notificationBuilder.SetContentText(text);
                }
                NotificationManagerCompat.From(ApplicationContext).Notify(1, notificationBuilder.Build());
            });
        }
    }
}
