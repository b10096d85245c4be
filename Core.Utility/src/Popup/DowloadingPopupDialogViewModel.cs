/*
 * Holds the bindable state of the download popup: command slots for its three buttons, flags that
 * show Offline and Reconnect, the signal image, status text and color, and progress. Progress is
 * kept both as a 0-to-1 number and as a display string. Every setter goes through SetProperty from
 * ObservableObject. InitDowloadingView sets the starting state and runs from the constructor, so a
 * new instance already shows the connecting status.
 */
using Core.Utility.Custom;
using Xamarin.Forms;

namespace Core.Utility.Popup
{
    /// <summary>
    /// State of the sensor download popup (PopupDialogDownloadingView): connection status, signal,
    /// progress, and the Offline / Cancel / Reconnect buttons. Offline is offered only when
    /// Canffline is set; Reconnect only while CanReconnect is set.
    /// </summary>
    public class DowloadingPopupDialogViewModel : ObservableObject
    {
        bool _canffline;
        bool _canReconnect;
        Command _commandOffline;
        Command _commandCancel;
        Command _commandReconnect;
        ImageSource _signalImage;
        string _statusText;
        Color _statusTextColor = Color.Black;
        float _downloadPercentage;
        string _displayPercentage;
        string _downloadLog;

        public DowloadingPopupDialogViewModel()
        {
            InitDowloadingView();
        }

        public bool Canffline
        {
            get => _canffline;
            set => SetProperty(ref _canffline, value);
        }

        public bool CanReconnect
        {
            get => _canReconnect;
            set => SetProperty(ref _canReconnect, value);
        }

        public Command CommandOffline
        {
            get => _commandOffline;
            set => SetProperty(ref _commandOffline, value);
        }

        public Command CommandCancel
        {
            get => _commandCancel;
            set => SetProperty(ref _commandCancel, value);
        }

        public Command CommandReconnect
        {
            get => _commandReconnect;
            set => SetProperty(ref _commandReconnect, value);
        }

        public ImageSource SignalImage
        {
            get => _signalImage;
            set => SetProperty(ref _signalImage, value);
        }

        public string StatusText
        {
            get => _statusText;
            set => SetProperty(ref _statusText, value);
        }

        public Color StatusTextColor
        {
            get => _statusTextColor;
            set => SetProperty(ref _statusTextColor, value);
        }

        /// <summary>
        /// Progress from 0 to 1.
        /// </summary>
        public float DownloadPercentage
        {
            get => _downloadPercentage;
            set => SetProperty(ref _downloadPercentage, value);
        }

        /// <summary>
        /// Nothing here derives this text from DownloadPercentage, so whoever updates progress sets
        /// both, for example 0.25 and "25%".
        /// </summary>
        public string DisplayPercentage
        {
            get => _displayPercentage;
            set => SetProperty(ref _displayPercentage, value);
        }

        public string DownloadLog
        {
            get => _downloadLog;
            set => SetProperty(ref _downloadLog, value);
        }

        /// <summary>
        /// Back to the starting state: connecting, no progress, no reconnect.
        /// </summary>
        public void InitDowloadingView()
        {
            // Leaves Canffline, SignalImage and the three commands as they were, so a reset keeps
            // the Offline option and the bound actions.
            StatusText = StringService.GetLocalizedString("StatusConnecting");
            StatusTextColor = Color.Black;
            // Clearing this hides the Reconnect button until the owner sets it again.
            CanReconnect = false;
            DownloadPercentage = 0;
            DisplayPercentage = "0%";
            DownloadLog = string.Empty;
        }
    }
}
