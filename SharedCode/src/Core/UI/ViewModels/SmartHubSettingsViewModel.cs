/*
 * Binds a SmartHub settings screen to the app-wide IsSmartHubEnabled setting. Turning it on posts
 * an activation notice and starts the hub sync schedule; turning it off cancels scan/download
 * tasks and stops hub sync. The location popup's accept command initialises Bluetooth off the UI
 * thread and then turns the hub on, while its cancel command turns it off and goes back. Toolbar
 * cancel is enabled only while the hub is off, and the last scan/download run log is exposed with
 * its per-device entries.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.UI.SyncTasks;
using Core.Utility;
using Core.Utility.Messages;
using Core.Utility.Properties;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    public class SmartHubSettingsViewModel: AuthorizedViewModelBase
    {
        /// <summary>
        /// Last run log shown on screen; it is null until the accept command sets it.
        /// </summary>
        private BLEScanningDownloadingTaskLog taskLog;

        public SmartHubSettingsViewModel(Page page) : base(page)
        {

        }

        #region Data Binding
        public bool IsSmartHubEnabled
        {
            get => AppProperties.Instance().IsSmartHubEnabled;
            set
            {
                // Assigning the current value returns early, so no notices or task changes repeat.
                if (IsSmartHubEnabled == value) return;
                AppProperties.Instance().IsSmartHubEnabled = value;
                OnPropertyChanged("IsSmartHubEnabled");
                // A toolbar item takes its enabled state from its command.
                OnPropertyChanged(nameof(CancelCommand));
                if (value)
                {
                    MessagingCenter.Send(this, "message", new Message
                    {
                        Text = StringService.GetLocalizedString("smarthub_activated"),
                        Code = (int)DialogMessageType.SmartHubEnabled,
                        Type = MessageType.Information
                    });
                    SyncHubTaskManager.StartAndSchedule(1);
                }
                else
                {
                    // Scan/download tasks are cancelled before hub sync is stopped.
                    BLEScanningDownloadingTaskManager.CancelAll();
                    SyncHubTaskManager.StopAll();
                }
            }
        }

        /// <summary>
        /// A new Command is built on each read, and its can-execute reads CancelEnabled, so raising
        /// CancelCommand makes a binding fetch a command that reflects the current hub state.
        /// </summary>
        public Command CancelCommand => new Command((obj) =>
        {
            BackButtonPressed(obj);
        }, (obj) => CancelEnabled);

        public bool CancelEnabled => !AppProperties.Instance().IsSmartHubEnabled;

        public Command CancelPopupCommand => new Command((obj) =>
        {
            // Cancelling the popup forces the hub off before going back; if it is already off the
            // setter returns early.
            ShowLocationPopup = false;
            IsSmartHubEnabled = false;
            BackButtonPressed(obj);
        });


        public Command AcceptPopupCommand => new Command(() =>
          {
              Device.BeginInvokeOnMainThread(() =>
              {
                  // The last run log is read on the main thread, where TaskLog raises its change
                  // notifications.
                  TaskLog = BLEScanningDownloadingTaskManager.ScanDownloadTaskInstance.LastRunLog;
              });
              // Bluetooth is set up off the UI thread before the hub is switched on on the main
              // thread.
              Task.Run(async () =>
              {
                  await BLEScanningTaskManager.InitBLE();
                  Device.BeginInvokeOnMainThread(() =>
                  {
                      ShowLocationPopup = false;
                      IsSmartHubEnabled = true;
                  });
              });
          });

        private bool _showLocationPopup;
        public bool ShowLocationPopup
        {
            get => _showLocationPopup;
            set
            {
                _showLocationPopup = value;
                OnPropertyChanged(nameof(ShowLocationPopup));
            }
        }

        public BLEScanningDownloadingTaskLog TaskLog
        {
            get => taskLog;
            set
            {
                taskLog = value;
                OnPropertyChanged(nameof(TaskLog)); 
                // DeviceLogs is derived from TaskLog, so its change is raised too.
                OnPropertyChanged(nameof(DeviceLogs));
            }
        }

        /// <summary>
        /// Returns an empty collection when no log or no entries are set, so bindings never receive
        /// null; each read then creates a fresh collection.
        /// </summary>
        public ObservableCollection<BLEScanningDownloadingTaskLog.DeviceLog> DeviceLogs => 
            TaskLog?.DeviceLogs ?? new ObservableCollection<BLEScanningDownloadingTaskLog.DeviceLog>();

        public Color BackgroundColor => ThemeManager.Current.LannelorBackgroundColor;

        #endregion
    }
}
