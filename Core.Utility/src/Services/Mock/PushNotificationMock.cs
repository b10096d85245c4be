/*
 * Raises push notification events on demand, so callers can simulate token refreshes and received,
 * opened or deleted notifications without Firebase. Each trigger method fires the matching event.
 * The events start with empty delegates, so each one always has at least one handler.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;

namespace Core.Utility.Services.Mock
{
    public class PushNotificationMock : IPushNotification
    {
        /// <summary>
        /// Unlike PushNotification, the setter is public, so callers can set the token directly.
        /// </summary>
        public string Token { get; set; }

        public async Task InitializeAsync()
        {
            
        }

        public void RefreshNotificationToken()
        {
            OnTokenRefresh?.Invoke(this, new System.EventArgs());
        }

        public void RecieveNotifications()
        {
            OnNotificationReceived?.Invoke(this, new Core.Utility.EventArgs.NotificationReceivedEventArgs());
        }

        /// <summary>
        /// Builds a payload holding only the key "gcm.notification.action" mapped to the given
        /// action. It has the same string dictionary shape that PushNotification passes on when a
        /// real notification is opened.
        /// </summary>
        public void OpenNotifications(string action)
        {
            // The notification has been opened
            var p = new Dictionary<string, string>();
            p.Add("gcm.notification.action", action);
            Core.Utility.EventArgs.NotificationReceivedEventArgs args = new Core.Utility.EventArgs.NotificationReceivedEventArgs();
            args.Data = p;
            OnNotificationOpened?.Invoke(this, args);
        }

        public void DeleteNotifications()
        {
            OnNotificationDeleted?.Invoke(this, new System.EventArgs());
        }

        public event EventHandler OnTokenRefresh = delegate { };
        public event EventHandler<EventArgs.NotificationReceivedEventArgs> OnNotificationReceived = delegate { };
        public event EventHandler<EventArgs.NotificationReceivedEventArgs> OnNotificationOpened = delegate { };
        public event EventHandler OnNotificationDeleted = delegate { };

        public event EventHandler OnTokenRegistered = delegate
        {
        };

        /// <summary>
        /// Throws, unlike PushNotification, which stores the token and raises OnTokenRegistered.
        /// </summary>
        public void DeviceTokenRegistered(string token)
        {
            throw new NotImplementedException();
        }
    }
}
