/*
 * Keeps one shared instance that registers two MessagingCenter handlers, keyed by string messages,
 * and registers them at most once until they are unsubscribed. An "invalid_token" message logs a
 * cloud account out, calls SyncCloudTaskManager.InitialPeriodicSync and returns the UI to the
 * login page. An "i_update_data" message starts the cloud sync timer, or for other account types
 * syncs projects as shared offline. SubscribeAll and UnsubscribeAll share the _subscribed flag, so
 * a new subscription only takes effect after an unsubscribe.
 */
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.UI.SyncTasks;
using Core.Utility;
using Core.Utility.Services;
using SharedCode.UI.Scene.LoginAccount;
using System;
using System.Threading;
using Xamarin.Forms;

namespace Core.UI.Utility
{
    public class AppMessageSubscriptionCenter
    {
        /// <summary>
        /// Static lock object that guards the lazy creation of the single instance in Instance().
        /// </summary>
        private static readonly object _lockObj = new object();
        /// <summary>
        /// Set before the handlers are registered, so a repeated SubscribeAll call returns early
        /// instead of registering the handlers twice; only UnsubscribeAll clears it.
        /// </summary>
        private bool _subscribed;

        public INavigation Navigation { get; private set; }

        private static volatile AppMessageSubscriptionCenter _instance;
        /// <summary>
        /// Double-checked locking: the outer null check skips the lock once the instance exists,
        /// and the inner check stops two threads that both saw null from each creating an instance;
        /// volatile makes the published reference visible to other threads.
        /// </summary>
        public static AppMessageSubscriptionCenter Instance()
        {
            if (_instance == null)
            {
                lock (_lockObj)
                {
                    if (_instance == null)
                    {
                        _instance = new AppMessageSubscriptionCenter();
                    }
                }
            }
            return _instance;
        }

        public void SubscribeAll()
        {
            if (_subscribed)
            {
                return;
            }
            _subscribed = true;
            // Both handlers use this instance as the subscriber, which is the key UnsubscribeAll
            // passes to remove them; accounts that are not cloud accounts ignore this message.
            MessagingCenter.Subscribe<object, object>(this, "invalid_token", async (sender, args) =>
            {
                if (Account.Current.AccountType == AccountType.Cloud)
                {
                    ServiceLocator.GetService<ICloudAuthenticationServiceManager>().LogoutSmartRockAsync();
                    SyncCloudTaskManager.InitialPeriodicSync();
                    // Navigation is queued on the UI thread because MessagingCenter runs the
                    // handler on the thread that sent the message.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        LoginAccountPage.Navigate();
                    });
                }
            });

            MessagingCenter.Subscribe<object, object>(this, "i_update_data", (sender, args) =>
            {
                if (Account.Current.AccountType == AccountType.Cloud)
                {
                    SyncCloudTaskManager.StartTimerForSync();
                }
                else
                {
                    // A default CancellationToken can never be cancelled, so this sync cannot be
                    // stopped through its token.
                    SyncCloudTaskManager.SyncProjects(false, AccountType.SharedOffline, new CancellationToken());
                }
            });
        }

        public void UnsubscribeAll()
        {
            MessagingCenter.Unsubscribe<object, object>(this, "invalid_token");
            MessagingCenter.Unsubscribe<object, object>(this, "i_update_data");
            // Cleared after removal so a later SubscribeAll registers both handlers again.
            _subscribed = false;
        }
    }
}
