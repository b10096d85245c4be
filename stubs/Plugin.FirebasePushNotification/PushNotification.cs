// Stand-in for the Plugin.FirebasePushNotification package, shared part: CrossFirebasePushNotification
// .Current with its device token and events, the handler interface and the default handler. There is
// no push service here: the host delivers a pushed message by calling ReceiveNotification (and
// OpenNotification / DeleteNotification for a tap on it or its dismissal) on
// FirebasePushNotificationImplementation. The Android-only members (FirebasePushNotificationManager,
// DefaultPushNotificationHandler.OnBuildNotification) belong to the Android stand-in.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier = "")
        {
            Data = data;
            Identifier = identifier;
        }

        public IDictionary<string, object> Data { get; }

        public string Identifier { get; }
    }

    /// <summary>
    /// A tap on a notification: its data, and the action tapped (empty for the notification itself).
    /// </summary>
    public class NotificationResponse
    {
        public NotificationResponse(IDictionary<string, object> data, string identifier = "")
        {
            Data = data;
            Identifier = identifier;
        }

        public IDictionary<string, object> Data { get; }

        public string Identifier { get; }
    }

    public interface IPushNotificationHandler
    {
        void OnError(string error);

        void OnOpened(NotificationResponse response);

        void OnReceived(IDictionary<string, object> parameters);
    }

    public interface IFirebasePushNotification
    {
        /// <summary>The device token, null until RegisterForPushNotifications has run.</summary>
        string Token { get; }

        /// <summary>The app's handler, set when the platform part is initialized.</summary>
        IPushNotificationHandler NotificationHandler { get; set; }

        event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;

        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;

        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationDeleted;

        void RegisterForPushNotifications();
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new FirebasePushNotificationImplementation();
    }

    public class FirebasePushNotificationImplementation : IFirebasePushNotification
    {
        internal const string FileName = "pushnotification.json";
        internal const string KeyToken = "token";

        public string Token { get; private set; }

        public IPushNotificationHandler NotificationHandler { get; set; }

        EventHandler<FirebasePushNotificationTokenEventArgs> onTokenRefresh;

        /// <summary>
        /// A handler that subscribes once the token is known is given it afterwards, as the push
        /// service reports the current token to its listener after registration.
        /// </summary>
        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh
        {
            add
            {
                onTokenRefresh += value;
                if (!string.IsNullOrEmpty(Token))
                {
                    Report(value);
                }
            }
            remove => onTokenRefresh -= value;
        }

        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;

        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationDeleted;

        /// <summary>
        /// Loads the device token kept in the data folder. On the first registration a new token is
        /// made and kept, and the handlers subscribed by then are given it afterwards.
        /// </summary>
        public void RegisterForPushNotifications()
        {
            var token = DataFiles.Get(FileName, KeyToken);
            if (!string.IsNullOrEmpty(token))
            {
                Token = token;
                return;
            }

            Token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            DataFiles.Set(FileName, KeyToken, Token);
            Report(onTokenRefresh);
        }

        // Raises handlers with the current token some time later (on the caller's main loop when
        // it has one), as the push service reports a token.
        void Report(EventHandler<FirebasePushNotificationTokenEventArgs> handlers)
        {
            var args = new FirebasePushNotificationTokenEventArgs(Token);
            var context = SynchronizationContext.Current;
            if (context != null)
            {
                context.Post(_ => handlers?.Invoke(this, args), null);
            }
            else
            {
                Task.Run(() => handlers?.Invoke(this, args));
            }
        }

        /// <summary>
        /// Host side: a pushed message arrives with this data. The app's events run first, then the
        /// handler, which shows the notification.
        /// </summary>
        public void ReceiveNotification(IDictionary<string, object> data)
        {
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
            NotificationHandler?.OnReceived(data);
        }

        /// <summary>
        /// Host side: the user taps the notification that carried this data (identifier: the action
        /// tapped, empty for the notification itself).
        /// </summary>
        public void OpenNotification(IDictionary<string, object> data, string identifier = "")
        {
            NotificationHandler?.OnOpened(new NotificationResponse(data, identifier));
            OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data, identifier));
        }

        /// <summary>
        /// Host side: the user dismisses the notification that carried this data.
        /// </summary>
        public void DeleteNotification(IDictionary<string, object> data)
        {
            OnNotificationDeleted?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
        }
    }

    /// <summary>
    /// Shows a received message as a notification: here a line on the host's output with its
    /// title and body (a data-only message shows nothing). The Android stand-in implements
    /// BuildPlatformNotification in a partial file of this project to build the Android
    /// notification (OnBuildNotification).
    /// </summary>
    public partial class DefaultPushNotificationHandler : IPushNotificationHandler
    {
        partial void BuildPlatformNotification(IDictionary<string, object> parameters);

        public virtual void OnError(string error)
        {
            Console.Error.WriteLine($"[push] error: {error}");
        }

        public virtual void OnOpened(NotificationResponse response)
        {
        }

        public virtual void OnReceived(IDictionary<string, object> parameters)
        {
            string Text(string key) => parameters.TryGetValue(key, out var value) ? value as string : null;

            var title = Text("title");
            var body = Text("body") ?? Text("message");
            if (title != null || body != null)
            {
                Console.WriteLine($"[notification] {title}: {body}");
            }

            BuildPlatformNotification(parameters);
        }
    }
}
