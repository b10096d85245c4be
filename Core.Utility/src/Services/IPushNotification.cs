using System;
using System.Threading.Tasks;

namespace Core.Utility.Services
{
    /// <summary>
    /// Push notification channel of the app. Token is the device token the server sends pushes
    /// to; notification data reaches handlers as string pairs.
    /// </summary>
    public interface IPushNotification
    {
        string Token { get; }

        Task InitializeAsync();

        void DeviceTokenRegistered(string token);

        event EventHandler OnTokenRegistered;

        event EventHandler OnTokenRefresh;

        event EventHandler<Core.Utility.EventArgs.NotificationReceivedEventArgs> OnNotificationReceived;

        event EventHandler<Core.Utility.EventArgs.NotificationReceivedEventArgs> OnNotificationOpened;

        event EventHandler OnNotificationDeleted;
    }
}
