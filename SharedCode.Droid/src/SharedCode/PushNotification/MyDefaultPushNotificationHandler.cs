/*
 * Extends the push plugin's default notification builder. Each notification shows the given small
 * icon and, when tapped, reopens the given activity type, carrying the optional action value as an
 * extra that MainActivity reads on resume.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text.Style;
using Android.Text;
using AndroidX.Core.App;
using Plugin.FirebasePushNotification;

namespace SharedCode.PushNotification {
    public class MyDefaultPushNotificationHandler : DefaultPushNotificationHandler {
        public const string OpenActionKey = "action";

        private int _notificationIcon;
        private Type _typeMainActivity;

        public MyDefaultPushNotificationHandler(int notificationIcon, Type type) {
            _notificationIcon = notificationIcon;
            _typeMainActivity = type;
        }

        public override void OnBuildNotification(NotificationCompat.Builder notificationBuilder, IDictionary<string, object> parameters) {
            base.OnBuildNotification(notificationBuilder, parameters);
            notificationBuilder.SetSmallIcon(_notificationIcon);

            var context = global::Android.App.Application.Context;
            var intent = new Intent(context, _typeMainActivity);
            // ClearTop with SingleTop reuses an existing instance of the activity and delivers the
            // intent through OnNewIntent instead of starting another one.
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
            if (parameters.ContainsKey(OpenActionKey)) {
                var openActionValue = parameters[OpenActionKey] as string;
                // Only a string action is forwarded; a missing, null or non-string value gives a
                // plain tap intent without the extra or the lights.
                if (openActionValue != null) {
                    var extras = new Bundle();
                    extras.PutString(OpenActionKey, openActionValue);
                    intent.PutExtras(extras);
                    notificationBuilder.SetLights(Color.Green, 500, 500);
                }
            }

            // Android 12 and later require an explicit mutability flag. With request code 0 and
            // UpdateCurrent, a newer notification's extras replace those of the shared pending
            // intent.
            var pendingIntent = Build.VERSION.SdkInt >= BuildVersionCodes.S ? PendingIntent.GetActivity(context, 0, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Mutable)
                : PendingIntent.GetActivity(context, 0, intent, PendingIntentFlags.UpdateCurrent);

            notificationBuilder.SetContentIntent(pendingIntent);
        }
    }
}
