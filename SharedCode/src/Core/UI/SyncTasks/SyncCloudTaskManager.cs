/*
 * Schedules and guards cloud sync through static flags shared by every caller. A 60-second
 * repeating timer feeds StartTimerForSync, which collapses bursts of requests within a 5-second
 * window into at most one follow-up run. SyncProjects will not overlap itself and does nothing
 * while paused. Producer sync, project transfer and the fixed SyncAll sequence all go through the
 * network background task runner, which maps exception results to false or null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;

using Core.Authentication;
using Core.Authentication.Model;
using Core.DAL.APICloudServices;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.DAL.JsonModel;
using Core.Utility;
using Core.Utility.DialogUtil;
using Core.Utility.Services;

namespace Core.UI.SyncTasks
{
    public static class SyncCloudTaskManager
    {
        #region Private Variables

        private static bool _isInitialedPeriodicSync;
        /// <summary>
        /// Increments on each InitialPeriodicSync, so a timer from an earlier start can tell it has
        /// been replaced.
        /// </summary>
        private static int _periodicSyncGeneration;
        /// <summary>
        /// Counts the StartTimerForSync calls that arrive while the 5-second window is open.
        /// </summary>
        private static int _countTryToStartedTimerForSync;

        #endregion

        #region Public Variables
        public static bool IsStartTimerForSyncExisting;

        public static bool _pausedSync = false;
        private static bool _syncInProgress = false;

        #endregion

        #region Public Methods

        /// <summary>
        /// Only one periodic timer is started until StopPeriodicSync runs. For example, with Init
        /// (generation 1), then Stop, then Init (generation 2), the first timer's next tick sees
        /// that 1 differs from 2 and ends, so the two timers never both run syncs.
        /// </summary>
        public static void InitialPeriodicSync()
        {
            if (_isInitialedPeriodicSync) return;

            _isInitialedPeriodicSync = true;
            var generation = ++_periodicSyncGeneration;

            Device.StartTimer(TimeSpan.FromSeconds(60), () =>
            {
                if (generation != _periodicSyncGeneration) return false;
                StartTimerForSync();
                // The flag is read after StartTimerForSync, so the tick that follows
                // StopPeriodicSync still starts one sync before the timer ends.
                return _isInitialedPeriodicSync;
            });
        }

        public static void StopPeriodicSync()
        {
            _isInitialedPeriodicSync = false;
        }

        /// <summary>
        /// SyncProjects is started without being awaited, and a one-shot 5-second timer then
        /// reopens the gate. Calls during that window only increment the counter; for example,
        /// three calls within it lead to a single extra StartTimerForSync when the window closes.
        /// </summary>
        public static void StartTimerForSync()
        {
            if (IsStartTimerForSyncExisting)
            {
                _countTryToStartedTimerForSync++;
                return;
            }

            IsStartTimerForSyncExisting = true;

            SyncProjects();

            Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                IsStartTimerForSyncExisting = false;

                if (_countTryToStartedTimerForSync > 0)
                {
                    _countTryToStartedTimerForSync = 0;

                    StartTimerForSync();
                }

                return false;
            });
        }

        public static void PauseSync()
        {
            _pausedSync = true;
        }

        public static void ResumeSync()
        {
            _pausedSync = false;
        }

        /// <summary>
        /// Returns true without syncing while paused, and false if a sync is already running or the
        /// account is unauthenticated. Otherwise it returns the service's bool, false for an
        /// exception result, and true when the runner returns null.
        /// </summary>
        public static async Task<bool> SyncProjects(bool byUser = false, AccountType accountType = AccountType.NOTSET, CancellationToken cancellationToken = new CancellationToken())
        {
            if (_pausedSync)
                return true;

            if (_syncInProgress)
            {
                Logger.Debug("sync already in progress");
                return false;
            }

            _syncInProgress = true;

            var cloudServiceManager = (CloudServiceManager)null;
            if (accountType == AccountType.NOTSET)
            {
                cloudServiceManager = new CloudServiceManager(Account.Current.CurrentAccountType) as CloudServiceManager;
            }
            else
            {
                cloudServiceManager = new CloudServiceManager(accountType) as CloudServiceManager;
            }

            cloudServiceManager.UpdateHttpClientServices();
            if (cloudServiceManager.AuthStatus == Authentication.CloudAuthenticationServices.CloudAuthenticationStatusType.UNAUTHENTICATE)
            {
                _syncInProgress = false; return false;
            }

            var ret = (object)null;
            // User-started syncs use the runner's default limits, while background syncs pass
            // timeOutLimitSecond 30. The runner's own token is unused; the caller's
            // cancellationToken goes to the service instead.
            if (byUser)
            {
                ret = await TaskManager.StartNetworkBackgroundTask(async token => { return (object)(await cloudServiceManager.SyncProjectsAsync(cancellationToken: cancellationToken)); });
            }
            else
            {
                ret = await TaskManager.StartNetworkBackgroundTask(async token => { return (object)(await cloudServiceManager.SyncProjectsAsync(cancellationToken: cancellationToken)); }, timeOutLimitSecond: 30);
            }
             
            _syncInProgress = false;

            if (ret != null && ret is Core.Utility.Exceptions.IException)
            {
                return false;
            }
            else
                return ret as bool? ?? true;
        }

        /// <summary>
        /// Runs, in order, project sync, the app version check, device info sync, a login with
        /// byUser false (so no loading text), and then producer sync. The returned values are
        /// ignored.
        /// </summary>
        public static async Task SyncAll(CancellationToken cancellationToken = new CancellationToken())
        {
            CloudServiceManager.Current.UpdateHttpClientServices();
            await SyncProjects();
            await SyncDeviceInfoTaskManager.CheckAppVersion();
            await SyncDeviceInfoTaskManager.SyncDeviceInformation();
            await LoginTaskManager.Login(null, false);
            await SyncProducers(byUser: false);
        }

        /// <summary>
        /// A given producer is reduced to its UUID with EditedAt 0 before the call. User-started
        /// runs return the service's result; background runs ignore that result and return true
        /// unless the runner reports an exception.
        /// </summary>
        public static async Task<bool> SyncProducers(bool byUser = false, Producer producer = null, CloudServiceManager.SyncProducerScope isFor = CloudServiceManager.SyncProducerScope.ALLPRODUCERS)
        {
            var ret = (object)null;
            Producer simpleProducer = null;
            if (producer != null)
            {
                simpleProducer = new Producer()
                {
                    UUID = producer.UUID,
                    EditedAt = 0
                };
            }

            if (byUser)
            {
                ret = await TaskManager.StartNetworkBackgroundTask(async token => { return (object)(await CloudServiceManager.Current.SyncProducerAsync(simpleProducer, isFor)); }, string.Empty, 180);
            }
            else
            {
                ret = await TaskManager.StartNetworkBackgroundTask(async token => { await CloudServiceManager.Current.SyncProducerAsync(simpleProducer, isFor); return (object)true; }, timeOutLimitSecond: 180);
            }

            if (ret != null && ret is Core.Utility.Exceptions.IException)
            {
                return false;
            }

            return ret as bool? ?? true;
        }

        /// <summary>
        /// Uses a fresh CloudServiceManager for the current account type and returns the raw
        /// transfer result. As in Login, only BadRequestException and InvalidTokenException are
        /// rethrown, and any other exception result becomes null.
        /// </summary>
        public static async Task<object> TransferProjectsSync(SyncTransferRequest request, CancellationToken cancellationToken = new CancellationToken())
        {
            CloudServiceManager cloudServiceManager = null;
            cloudServiceManager = new CloudServiceManager(Account.Current.CurrentAccountType);
            cloudServiceManager.UpdateHttpClientServices();
            var ret = await TaskManager.StartNetworkBackgroundTask(async token => { return (object)(await cloudServiceManager.TransferRequestToBackend(request, cancellationToken)); }, StringService.GetLocalizedString("transfer_projects_loading_text"));

            if (ret != null && ret is Core.Utility.Exceptions.IException)
            {
                if (ret is Core.Utility.Exceptions.BadRequestException)
                    throw ret as Core.Utility.Exceptions.BadRequestException;
                else if (ret is Core.Utility.Exceptions.InvalidTokenException)
                    throw ret as Core.Utility.Exceptions.InvalidTokenException;

                return null;
            }
            else
                return ret;
        }
        #endregion
    }
}
