using System;
using Core.Utility;
using Core.Utility.Messages;
using Core.Utility.Views;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ScanQRCode
{
    // MARK: - Presenter
    /// <summary>
    /// Presenter of the QR code scan page; it wires itself to the interactor and router handed
    /// over through the data passing object and drives the camera view.
    /// </summary>
    public class ScanQRCodePresenter : PresenterBase, ScanQRCodeDisplayLogic
    {
        private string _barCode;
        private bool _isBoosterDetected;
        private bool _isScannedQRCommandEnabled = true;
        private Command _scannedQRCodeCommand;

        #region VIP
        public ScanQRCodeBusinessLogic Interactor { get; private set; }
        public ScanQRCodeDataStore DataStore { get; private set; }
        public ScanQRCodeRoutingLogic Router { get; private set; }
        #endregion

        public ScanQRCodePresenter(ScanQRCodeDataPassing dataPassing)
        {
            Router = dataPassing as ScanQRCodeRoutingLogic;
            DataStore = dataPassing?.DataStore;
            Interactor = DataStore as ScanQRCodeBusinessLogic;
            IsBoosterDetected = DataStore?.IsBoosterDetected ?? false;
            (Router as ScanQRCodeRouter)?.ScenePage?.SetBinding(Page.TitleProperty, nameof(Title));

            if (Interactor != null)
            {
                Interactor.Presenter = this;
                Interactor.Router = Router;
                Interactor.UpdateTitle();
                Interactor.UpdateSubtitle();
                Interactor.UpdateBottomButton();
            }
        }

        #region Scanning
        public QRCodeView QRCodeView { get; set; }

        /// <summary>
        /// The text of the last code read.
        /// </summary>
        public string BarCode
        {
            get { return _barCode; }
            set { SetProperty(ref _barCode, value); }
        }

        /// <summary>
        /// Pairing a booster hides the locate/scan buttons.
        /// </summary>
        public bool IsBoosterDetected
        {
            get { return _isBoosterDetected; }
            set { SetProperty(ref _isBoosterDetected, value); }
        }

        /// <summary>
        /// Starts the camera when the page shows. Back from setting up the sensor the scan is
        /// done, so the page closes instead.
        /// </summary>
        public void StartScanning()
        {
            if ((DataStore as ScanQRCodeInteractor)?.IsSuccessfullyScanned == true && !IsBoosterDetected)
            {
                Router?.RouteBack();
                return;
            }
            SetScannedQRCommandEnable(true);
            QRCodeView?.StartScanning(EventArgs.Empty);
        }

        public void StopScanning()
        {
            QRCodeView?.StopScanning(EventArgs.Empty);
        }

        public void SetScannedQRCommandEnable(bool isEnabled)
        {
            _isScannedQRCommandEnabled = isEnabled;
            ScannedQRCodeCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Receives the text of a code the camera read, on the camera's thread, and handles it on
        /// the main thread; the camera calls it without checking CanExecute, so a code read while a
        /// sensor is being added is dropped here.
        /// </summary>
        public Command ScannedQRCodeCommand => _scannedQRCodeCommand ?? (_scannedQRCodeCommand = new Command(parameter => Device.BeginInvokeOnMainThread(async () =>
        {
            if (!_isScannedQRCommandEnabled || Interactor == null)
                return;

            var text = parameter as string;
            var macAddress = ParseMacAddress(text);
            if (macAddress == null)
            {
                DisplayMessage(StringService.GetLocalizedString("scan_qr_invalid_code"));
                return;
            }

            BarCode = text;
            SetScannedQRCommandEnable(false);
            await Interactor.AddSensorAsync(macAddress);
        }), parameter => _isScannedQRCommandEnabled));

        /// <summary>
        /// Sensor and booster codes carry the device's MAC address, with or without separators
        /// (for example "AABBCCDDEEFF" or "aa:bb:cc:dd:ee:ff"), possibly inside a longer text. The
        /// result is "AA:BB:CC:DD:EE:FF", or null when the text holds no address.
        /// </summary>
        public static string ParseMacAddress(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;

            var match = System.Text.RegularExpressions.Regex.Match(text, "([0-9A-Fa-f]{2}[:-]){5}[0-9A-Fa-f]{2}");
            string hex = null;
            if (match.Success)
            {
                hex = match.Value.Replace(":", "").Replace("-", "");
            }
            else
            {
                match = System.Text.RegularExpressions.Regex.Match(text, "(?<![0-9A-Fa-f])[0-9A-Fa-f]{12}(?![0-9A-Fa-f])");
                if (match.Success)
                    hex = match.Value;
            }
            if (hex == null)
                return null;

            hex = hex.ToUpperInvariant();
            var parts = new string[6];
            for (int i = 0; i < 6; i++)
            {
                parts[i] = hex.Substring(i * 2, 2);
            }
            return string.Join(":", parts);
        }

        public void DisplayMessage(string message)
        {
            MessagingCenter.Send<object, Message>(this, "message", new Message
            {
                Text = message,
                Type = MessageType.ToastShort
            });
        }
        #endregion

        #region Commands
        public Command CancelCommand => new Command(async () =>
        {
            if (Interactor != null)
            {
                await Interactor.CancelAsync();
            }
        });

        public Command SwitchToBleScanningCommand => new Command(() => Interactor?.SwitchToBLEScanning());
        #endregion
    }
}
