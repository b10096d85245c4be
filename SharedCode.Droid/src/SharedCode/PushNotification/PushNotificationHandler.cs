/*
 * Push handler registered with the Firebase plugin that wraps the custom default handler; errors
 * and opens pass straight through. Before each received message is passed on, a notification
 * channel named in its data may be created. A silent message that arrives while the app status is
 * Init also raises a stored badge count. The wrapped handler then builds the notification from the
 * message data.
 */
using System.Collections.Generic;
using Core.Utility;
using Core.Utility.Services;
using Plugin.FirebasePushNotification;
using SharedCode.Utility.Services;

namespace SharedCode.PushNotification {
    public class PushNotificationHandler : IPushNotificationHandler {
        MyDefaultPushNotificationHandler _handler;

        public PushNotificationHandler(int notificationIcon, System.Type typeMainActivity) {
            _handler = new MyDefaultPushNotificationHandler(notificationIcon, typeMainActivity);
        }

        public void OnError(string error) {
            _handler.OnError(error);
        }

        public void OnOpened(NotificationResponse response) {
            _handler.OnOpened(response);
        }

        Android.App.NotificationImportance GetImportantFromString(string priorityValue) {
            // Matches case-insensitively, and any unknown text falls back to Default; for example,
            // "HIGH" gives High and "urgent" gives Default.
            switch (priorityValue.ToLower()) {
                case "max":
                    return Android.App.NotificationImportance.Max;
                case "high":
                    return Android.App.NotificationImportance.High;
                case "default":
                    return Android.App.NotificationImportance.Default;
                case "low":
                    return Android.App.NotificationImportance.Low;
                case "min":
                    return Android.App.NotificationImportance.Min;
                default:
                    return Android.App.NotificationImportance.Default;
            }
        }

        /// <summary>
        /// Creates a channel only for a non-empty string channel_id. Its display name is the id in
        /// upper case, and its importance comes from an optional string priority, otherwise
        /// Default. Android accepts an id that already exists and keeps that channel's importance.
        /// </summary>
        void CreateNewChannel(IDictionary<string, object> parameters) {
            if (parameters.ContainsKey("channel_id")) {
                var newChannelId = parameters["channel_id"] as string;
                if (newChannelId != null && newChannelId.Length > 0) {
                    var priority = Android.App.NotificationImportance.Default;
                    object priorityParam;
                    if (parameters.TryGetValue("priority", out priorityParam) && priorityParam != null) {
                        var priorityValueString = priorityParam as string;
                        if (priorityValueString != null) {
                            priority = GetImportantFromString(priorityValueString);
                        }
                    }

                    var applicationContext = Android.App.Application.Context;
                    var chan1 = new Android.App.NotificationChannel(newChannelId, newChannelId.ToUpper(), priority);
                    var notificationManager = applicationContext.GetSystemService(Android.Content.Context.NotificationService) as Android.App.NotificationManager;
                    notificationManager.CreateNotificationChannel(chan1);
                }
            }
        }

        public void OnReceived(IDictionary<string, object> parameters) {
            // Channels exist only from API 26, so messages on older devices skip channel creation.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 26) {
                CreateNewChannel(parameters);
            }

            // Background push notifications that are using badge, rely on the client to provide the received badge number to be applied as the app's icon badge number
            if (GlobalValues.AppStatus == AppStatus.Init && parameters.ContainsKey("silent")) {
                // Adds one to the stored badge count for each such silent message, so a stored 2
                // becomes 3, and commits it right away.
                var preferences = new LocalStorage();
                var badgeValue = preferences.GetInt("KeyBadgeCount");
                badgeValue += 1;
                preferences.Save("KeyBadgeCount", badgeValue);
                preferences.Commit();

                // Removes the key from the caller's dictionary, so the wrapped handler sees the
                // message without it.
                parameters.Remove("silent");
            }
            _handler.OnReceived(parameters);
        }
    }
}
