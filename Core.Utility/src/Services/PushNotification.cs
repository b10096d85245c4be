/*
 * Wraps the Firebase push plugin. InitializeAsync registers for notifications and subscribes to
 * the plugin's events, re-raising each one as an event of this class. Received and opened payloads
 * are copied into a string-to-string dictionary that drops non-string values, and empty payloads
 * raise nothing. Token is updated both on a plugin refresh and by DeviceTokenRegistered, which
 * takes the token from its caller. Each call to InitializeAsync adds another set of handlers to
 * the plugin.
 */
using System;
using System.Collections.Generic;
using Plugin.FirebasePushNotification;
using System.Threading.Tasks;

namespace Core.Utility.Services
{
    public class PushNotification : IPushNotification
    {
        public string Token { get; private set; }

        public async Task InitializeAsync()
        {
            CrossFirebasePushNotification.Current.RegisterForPushNotifications();

            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
            {
                // Reads the token from the plugin rather than the event args, and sets it before
                // raising OnTokenRefresh so handlers see the new value.
                Token = CrossFirebasePushNotification.Current.Token;
                OnTokenRefresh?.Invoke(this, new System.EventArgs());
            };

            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
                // An empty payload ends here without raising OnNotificationReceived.
                if (p.Data.Count == 0)
                    return;
                Dictionary<string, string> notificationDataCol = new Dictionary<string, string>();
                foreach (var notificationdata in p.Data)
                {
                    // Only string values are kept; a payload of title "Hi" and count 3 as an int
                    // yields a dictionary holding only title.
                    if (notificationdata.Value is string)
                    {
                        string pstring = notificationdata.Value as string;
                        notificationDataCol.Add(notificationdata.Key, pstring);
                    }
                }
                OnNotificationReceived?.Invoke(this, new EventArgs.NotificationReceivedEventArgs { Data = notificationDataCol });
            };

            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
                if (p.Data.Count == 0)
                    return;
                Dictionary<string, string> notificationDataCol = new Dictionary<string, string>();
                foreach (var notificationdata in p.Data)
                {
                    if (notificationdata.Value is string)
                    {
                        string pstring = notificationdata.Value as string;
                        notificationDataCol.Add(notificationdata.Key, pstring);
                    }
                }

                // Uses the same string filtering as received notifications before raising
                // OnNotificationOpened.
                OnNotificationOpened?.Invoke(this, new EventArgs.NotificationReceivedEventArgs { Data = notificationDataCol });

            };

            CrossFirebasePushNotification.Current.OnNotificationDeleted += (s, p) =>
            {
                OnNotificationDeleted?.Invoke(this, new System.EventArgs());
            };
        }

        /// <summary>
        /// Each event starts with an empty delegate, so the direct Invoke in DeviceTokenRegistered
        /// always has a target.
        /// </summary>
        public event EventHandler OnTokenRegistered = delegate
        {
        };
        
        public event EventHandler OnTokenRefresh = delegate
        {
        };
        
        public event EventHandler<EventArgs.NotificationReceivedEventArgs> OnNotificationReceived = delegate
        {
        };
        
        public event EventHandler<EventArgs.NotificationReceivedEventArgs> OnNotificationOpened = delegate
        {
        };

        public event EventHandler OnNotificationDeleted = delegate
        {
        };

        public void DeviceTokenRegistered(string token)
        {
            // The token is stored before the event is raised so handlers can read it.
            Token = token;
            OnTokenRegistered.Invoke(this, new System.EventArgs());
        }
    }
}
