// Stand-in for the Plugin.FirebasePushNotification package, Android part: FirebasePushNotificationManager
// (Initialize gives CrossFirebasePushNotification.Current the app's handler and registers for a token;
// ProcessIntent reports the notification tap that started an activity) and the default handler's
// Android notification, posted to the host's NotificationManager.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using Xamarin.Essentials;

namespace Plugin.FirebasePushNotification
{
    public static class FirebasePushNotificationManager
    {
        public static string DefaultNotificationChannelId { get; set; } = "FirebasePushNotificationChannel";

        public static string DefaultNotificationChannelName { get; set; } = "General";

        /// <summary>
        /// Sets the handler that shows received messages, creates the default channel (API 26 and
        /// later) and, with autoRegistration, registers for a device token; resetToken drops the
        /// stored token first, so a new one is made.
        /// </summary>
        public static void Initialize(Context context, IPushNotificationHandler pushNotificationHandler, bool resetToken,
            bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            CrossFirebasePushNotification.Current.NotificationHandler = pushNotificationHandler;

            if (createDefaultNotificationChannel && Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
                manager.CreateNotificationChannel(new NotificationChannel(DefaultNotificationChannelId, DefaultNotificationChannelName, NotificationImportance.Default));
            }

            if (resetToken)
            {
                DataFiles.Set(FirebasePushNotificationImplementation.FileName, FirebasePushNotificationImplementation.KeyToken, null);
            }

            if (autoRegistration)
            {
                CrossFirebasePushNotification.Current.RegisterForPushNotifications();
            }
        }

        /// <summary>
        /// An activity started by a tap on a notification carries the message's data as extras;
        /// they are reported as the opened notification. An intent without extras is no tap.
        /// </summary>
        public static void ProcessIntent(Activity activity, Intent intent, bool enableDelayedResponse = true)
        {
            var extras = intent?.Extras;
            if (extras == null || extras.KeySet().Count == 0)
            {
                return;
            }

            var data = extras.KeySet().ToDictionary(key => key, key => extras.Get(key));
            ((FirebasePushNotificationImplementation)CrossFirebasePushNotification.Current).OpenNotification(data);
        }
    }

    public partial class DefaultPushNotificationHandler
    {
        static int lastNotificationId;

        /// <summary>
        /// Called with the notification built for a received message, before it is shown.
        /// </summary>
        public virtual void OnBuildNotification(NotificationCompat.Builder notificationBuilder, IDictionary<string, object> parameters)
        {
        }

        // The notification shows the title and body; a tap starts the app's launcher activity with
        // the message's data as extras.
        partial void BuildPlatformNotification(IDictionary<string, object> parameters)
        {
            string Text(string key) => parameters.TryGetValue(key, out var value) ? value as string : null;

            var title = Text("title");
            var body = Text("body") ?? Text("message");
            if (title == null && body == null)
            {
                return;
            }

            var context = Application.Context;
            var intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            foreach (var pair in parameters)
            {
                intent.PutExtra(pair.Key, pair.Value?.ToString());
            }

            var id = Interlocked.Increment(ref lastNotificationId);
            var builder = new NotificationCompat.Builder(context, Text("android_channel_id") ?? FirebasePushNotificationManager.DefaultNotificationChannelId)
                .SetContentTitle(title)
                .SetContentText(body)
                .SetAutoCancel(true)
                .SetContentIntent(PendingIntent.GetActivity(context, id, intent, PendingIntentFlags.UpdateCurrent));

            OnBuildNotification(builder, parameters);

            NotificationManagerCompat.From(context).Notify(id, builder.Build());
        }
    }
}
