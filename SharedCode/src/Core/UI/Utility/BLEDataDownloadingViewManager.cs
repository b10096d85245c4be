using System;
using System.Linq;
using System.Threading;
using Core.BLE;
using Core.BLE.Enum;
using Core.BLE.Models;
using Core.UI.SyncTasks;
using Core.UI.ViewModels;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Messages;
using Core.Utility.Popup;
using Core.Utility.Services;

using Xamarin.Forms;

namespace Core.UI.Utility
{
    /// <summary>
    /// To check sensor in growing stage or testing, and decide to show different component.
    /// </summary>
    public class BLEDataDownloadingViewManager
    {
        /// <summary>
        /// In the current selected sensor in Sections Sensors list page.
        /// </summary>
        public SmartSensorDevice _device;

        /// <summary>
        /// The progress dialog view to show in the sensor list.
        /// </summary>
        PopupDialog _progressDialog;

        /// <summary>
        /// The view let user know that sensor data are being downloaded.
        /// </summary>
        PopupDialogDownloadingView progressView;

        /// <summary>
        /// The main view model to link the progress of download with the Progress view.
        /// </summary>
        DowloadingPopupDialogViewModel progressViewModel;

        private readonly BoosterManagerInterface _booster;

        /// <summary>
        /// For scanning and BLE public part. Distributed except scanning, connecting, its a singlton.
        /// </summary>
        public GTBLEManager _gtBLEManagerInstance = GTBLEManager.Instance();


        /// <summary>
        /// The events start with empty handlers, so raising them never hits a null delegate even
        /// when nothing has subscribed.
        /// </summary>
        public event EventHandler OnCancellCommandExecuted = (a, c) => { };
        public event EventHandler OnOfflineCommandExecuted = (a, c) => { };
        public event EventHandler OnReconnectCommandExecuted = (a, c) => { };

        /// <summary>
        /// Builds the view model before GetSignalImage and LinkHandlerOfBLEConnection because both
        /// write to progressViewModel. Device handlers stay attached until the page raises
        /// Disappearing.
        /// </summary>
        public BLEDataDownloadingViewManager(Page page, SmartSensorDevice device, bool canOffline = false, BoosterManagerInterface booster = null)
        {
            _device = device;
            _booster = booster;
            progressView = new PopupDialogDownloadingView();
            progressViewModel = progressView.ViewModel;
            progressViewModel.Canffline = canOffline;

            // Download this data from device after get mac address from scan records.
            GetSignalImage();

            // Register the handlers to know if the device is connected successfully for data.
            LinkHandlerOfBLEConnection();

            // Progress dialog to show downloading is in progress.
            _progressDialog = new PopupDialog(page, progressView, 300);

            // remove the event when user exit the dialog.
            page.Disappearing += (sender, e) => { UnlinkHandlerOfBLEConnection(); };

            // Command will excute when the popup button of Offlinepressed.
            progressViewModel.CommandOffline = new Command(() =>
            {
                // The popup is closed inside ConfirmAction, so it hides only when the receiver of
                // the HideLoadingScreen message runs that action. The cancellation below starts
                // straight away without waiting for it.
                MessagingCenter.Send<object, Message>(this, "message", new Message
                {
                    Type = MessageType.HideLoadingScreen,
                    ConfirmAction = (arg) =>
                    {
                        _progressDialog.Show = false;
                    },
                });
                // A booster device is disconnected through the booster manager, and then the task
                // manager's token is cancelled. The token passed to DisconnectSensor is new, so it
                // is never cancelled. Any other device, or a booster created without a manager,
                // goes through CancelConnectSensor. The Cancel command uses the same branch, so
                // keep the two in step.
                if (device is BoosterDevice && booster != null)
                {
                    booster.DisconnectSensor(new CancellationToken());
                    BLEDataDowloadingTaskManager.CancelToken();
                }
                else
                    BLEDataDowloadingTaskManager.CancelConnectSensor();
                // Subscribers are told only after cancellation has been requested.
                OnOfflineCommandExecuted?.Invoke(this, EventArgs.Empty);
            });

            // Command will excute when the popup button of Cancell pressed.
            progressViewModel.CommandCancel = new Command(() =>
            {
                // This is the same hide-then-cancel sequence as Offline. The two commands differ
                // only in which event they raise.
                MessagingCenter.Send<object, Message>(this, "message", new Message
                {
                    Type = MessageType.HideLoadingScreen,
                    ConfirmAction = (arg) =>
                    {
                        _progressDialog.Show = false;
                    },
                });
                if (device is BoosterDevice && booster != null)
                {
                    booster.DisconnectSensor(new CancellationToken());
                    BLEDataDowloadingTaskManager.CancelToken();
                }
                else
                    BLEDataDowloadingTaskManager.CancelConnectSensor();
                OnCancellCommandExecuted?.Invoke(this, EventArgs.Empty);
            });

            // Command will excute when the popup button of Reconnect pressed.
            progressViewModel.CommandReconnect = new Command(() =>
            {
                // The view is reset before subscribers are notified, so a reconnect they start
                // begins from cleared progress and status.
                progressViewModel.InitDowloadingView();
                OnReconnectCommandExecuted?.Invoke(this, EventArgs.Empty);
            });
        }

        public void ShowProgressDialog()
        {
            // The Show property is touched only on the UI thread, through the message callback.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_progressDialog != null)
                {
                    MessagingCenter.Send<object, Message>(this, "message", new Message
                    {
                        Type = MessageType.HideLoadingScreen,
                        ConfirmAction = (arg) =>
                        {
                            // The Show check means a dialog that is already visible is not set
                            // again.
                            if (!_progressDialog.Show)
                                _progressDialog.Show = true;
                        }
                    });
                }
            });
        }

        /// <summary>
        /// RSSI is bucketed in dBm. Above -60 is strong, -60 to -79 is medium, -80 to -199 is weak,
        /// and -200 or lower is no signal. For example, -60 gives medium and -80 gives weak.
        /// Booster icons are used only when a booster manager was supplied.
        /// </summary>
        public void GetSignalImage()
        {
            if (_device is BoosterDevice && _booster != null)
            {
                if (_device.RSSI > -60)
                    progressViewModel.SignalImage = ResourceManager.GetIconOfSmartBoosterStrongSignal();
                else if (_device.RSSI <= -60 && _device.RSSI > -80)
                    progressViewModel.SignalImage = ResourceManager.GetIconOfSmartBoosterMediumSignal();
                else if (_device.RSSI <= -80 && _device.RSSI > -200)
                    progressViewModel.SignalImage = ResourceManager.GetIconOfSmartBoosterWeakSignal();
                else
                    progressViewModel.SignalImage = ResourceManager.GetIconOfSmartBoosterNoSignal();
                return;
            }

            if (_device.RSSI > -60)
                progressViewModel.SignalImage = ResourceManager.GetIconOfStrongSignal();
            else if (_device.RSSI <= -60 && _device.RSSI > -80)
                progressViewModel.SignalImage = ResourceManager.GetIconOfMediumSignal();
            else if (_device.RSSI <= -80 && _device.RSSI > -200)
                progressViewModel.SignalImage = ResourceManager.GetIconOfWeakSignal();
            else
                progressViewModel.SignalImage = ResourceManager.GetIconOfNoSignal();  
        }

        public void HideProgressDialog()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_progressDialog != null)
                {
                    MessagingCenter.Send<object, Message>(this, "message", new Message
                    {
                        Type = MessageType.HideLoadingScreen,
                        ConfirmAction = (arg) =>
                        {
                            _progressDialog.Show = false;
                        }
                    });
                }
            });
        }
        #region BLE Handle

        /// <summary>
        /// To register the handler to check the connection status.
        /// </summary>
        private void LinkHandlerOfBLEConnection()
        {
            // Nothing is attached without the BLE manager or a view model, since the handlers
            // write to the view model.
            if (_gtBLEManagerInstance == null || progressViewModel == null)
                return;
            if (_device != null)
            {
                //publish the property changed of download count to show the proccess in the display.
                _device.PropertyChanged += CurrentSensor_PropertyChanged;

                // Connection operation state change handler.
                _device.DeviceStateChanged += OnDeviceStateChanged;
            }
        }

        /// <summary>
        /// To unregister the event to release sources.
        /// </summary>
        private void UnlinkHandlerOfBLEConnection()
        {
            // The guards match LinkHandlerOfBLEConnection, so only what could have been attached
            // is removed. Removing a handler that was never added does nothing.
            if (_gtBLEManagerInstance == null || progressViewModel == null)
                return;
            if (_device != null)
            {
                _device.PropertyChanged -= CurrentSensor_PropertyChanged;
                _device.DeviceStateChanged -= OnDeviceStateChanged;
            }
        }


        /// <summary>
        /// handler of the propertu changed of download count in the current selected sensor device,to show the download data percentage.
        /// </summary>
        /// <param name="sender">Sensor device.</param>
        /// <param name="e">Event args.</param>
        private void CurrentSensor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to DownloadCount refresh the progress. Every other property change on
            // the device is ignored.
            if (e.PropertyName == "DownloadCount")
            {
                UpdateProgress();
            }
        }

        /// <summary>
        /// Update the TaskCompletion source with milestones like reading information which is the max phase.
        /// </summary>
        /// <param name="message"></param>
        public void UpdateProgressText(string message)
        {
            progressViewModel.StatusText = message;
        }

        /// <summary>
        /// handler of the device state changed (from BLE library), to process next function.
        /// </summary>
        /// <param name="sender">sender (SenorDevice)</param>
        /// <param name="e">device state guid</param>
        private void OnDeviceStateChanged(object sender, Core.BLE.EventArgs.DeviceStateChangedEventArgs e)
        {
            // States not listed here leave the status text and reconnect flag as they are.
            // ConnectionPending sets the text but does not touch CanReconnect.
            Device.BeginInvokeOnMainThread(() =>
            {
            switch (e.deviceState)
            {
                case DeviceState.ConnectionPending:
                    Logger.Message("Connecting Device.");
                    progressViewModel.StatusText = StringService.GetLocalizedString("StatusConnecting");
                    progressViewModel.StatusTextColor = Color.Black;
                    break;
                case DeviceState.Connected:
                    Logger.Message("Device connected.");
                    progressViewModel.StatusText = StringService.GetLocalizedString("StatusConnected");
                    progressViewModel.StatusTextColor = Color.Black;
                    progressViewModel.CanReconnect = false;
                    break;
                case DeviceState.Unlocking:
                    Logger.Message("Device Unlocking.");
                    progressViewModel.StatusText = StringService.GetLocalizedString("StatusUnlocking");
                    progressViewModel.StatusTextColor = Color.Black;
                    progressViewModel.CanReconnect = false;
                    break;
                case DeviceState.Unlocked:
                    progressViewModel.StatusText = StringService.GetLocalizedString("StatusUnlocked");
                    progressViewModel.StatusTextColor = Color.Black;
                    progressViewModel.CanReconnect = false;
                    break;
                case DeviceState.ReadingInformation:
                    progressViewModel.StatusText = StringService.GetLocalizedString("ReadingDeviceInformation");
                    progressViewModel.StatusTextColor = Color.Black;
                    progressViewModel.CanReconnect = false;
                    break;
                case DeviceState.ReadingData:
                    progressViewModel.StatusText = StringService.GetLocalizedString("DownloadingData");
                    progressViewModel.StatusTextColor = Color.Black;
                    progressViewModel.CanReconnect = false;
                    break;
                // Failure, loss and plain disconnection are all shown as the same failure and all
                // enable Reconnect.
                case DeviceState.ConnectionFailed:
                case DeviceState.ConnectionLost:
                case DeviceState.Disconnected:
                    ShowConnectionFailed();
                    break;
            }
            });
        }

        /// <summary>
        /// To update the progress by processing the device dowloading percentage and dowload count and assgin them to the display, and check if it was done.
        /// </summary>
        private void UpdateProgress()
        {
            // The view model is updated on the UI thread because device events can arrive from BLE
            // callbacks.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Sets all views like image of sensor and percentage icon.
                GetSignalImage();
                int max = _device.LogCount;
                int total = _device.DownloadCount;
                // Link the download count to the display.
                progressViewModel.DownloadPercentage = (float)total / (float)max;
                progressViewModel.DisplayPercentage = $"{progressViewModel.DownloadPercentage:P0}";
                progressViewModel.DownloadLog = $"{total}/{max}" + " " + StringService.GetLocalizedString("sensor_data_pts");
                // Show the below status text if the data is being downloaded.
                if(total < max)
                {
                    progressViewModel.StatusText = StringService.GetLocalizedString("StatusDownloading");
                }
                // Finish downloading and update the TSC.
                // user can choose to upload or not depends on whether the logs has any issue or not.
                if (total != 0 && total == max)
                {
                    var prod = new System.Collections.Generic.Dictionary<string, string>()
                    {
                        { "downloadedDataPoints", string.Format("{0}", _device.DownloadCount) },
                        { "deviceModelNumber", string.Format("{0}", ((LannelorDevice)_device).ModelNumber ?? "") },
                        { "deviceFirmwareNumber", string.Format("{0}", ((LannelorDevice)_device).FirmwareVersion ?? "") },
                        { "deviceHardwareNumber", string.Format("{0}", ((LannelorDevice)_device).HardwareVersion ?? "") }
                    };
                    DiagnosticTool.LogEvent(this.GetType().Name, "sensor_data_point_logs", prod);
                }
            });
        }

        /// <summary>
        /// To update the TCS message to user if the connection is failed and attemp to reconnect.
        /// </summary>
        private void OnConnectionFailed()
        {
            // The failure UI is set on the UI thread because state changes come from the BLE
            // library.
            Device.BeginInvokeOnMainThread(() =>
            {
                progressViewModel.StatusText = StringService.GetLocalizedString("all_connect_sensor_failed");
                progressViewModel.StatusTextColor = Color.DarkRed;
                progressViewModel.CanReconnect = true;
            });
        }

        private void ShowConnectionFailed()
        {
            progressViewModel.StatusText = StringService.GetLocalizedString("all_connect_sensor_failed");
            progressViewModel.StatusTextColor = Color.DarkRed;
            progressViewModel.CanReconnect = true;
        }
        #endregion
    }
}
