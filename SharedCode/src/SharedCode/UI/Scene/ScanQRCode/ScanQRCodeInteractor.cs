using System.Linq;
using System.Threading.Tasks;
using Core.BLE.Models;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.Utility;
using Core.Utility.Custom;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ListSensors;
using SharedCode.UI.Scene.NewSensor;
using SharedCode.UI.Scene.ScanBLESensors;

namespace SharedCode.UI.Scene.ScanQRCode
{
    // MARK: - Interactor
    /// <summary>
    /// Interactor of the QR code scan page. A code read while adding sensors opens the set-up of
    /// that sensor for the section; a code read while pairing a booster hands the booster to the
    /// sensor list. The opener watches IsSuccessfullyScanned through PropertyChanged.
    /// </summary>
    public class ScanQRCodeInteractor : ObservableObject, ScanQRCodeBusinessLogic, ScanQRCodeDataStore
    {
        private readonly DALServiceManager _dbwork = DALServiceManager.UISingleton();
        private bool _isSuccessfullyScanned;

        #region VIP
        public ScanQRCodeDisplayLogic Presenter { get; set; }
        public ScanQRCodeRoutingLogic Router { get; set; }
        #endregion

        #region Data store
        /// <summary>
        /// The section the new sensor goes to.
        /// </summary>
        public Section section { get; set; }

        /// <summary>
        /// True when the code to read is a booster's, for pairing it.
        /// </summary>
        public bool IsBoosterDetected { get; set; }

        /// <summary>
        /// Becomes true once a code was read and handed on; only then is it raised.
        /// </summary>
        public bool IsSuccessfullyScanned
        {
            get { return _isSuccessfullyScanned; }
            private set { SetProperty(ref _isSuccessfullyScanned, value); }
        }
        #endregion

        #region Title and buttons
        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(StringService.GetLocalizedString(IsBoosterDetected ? "smartbooster_popup_detected_title" : "scan_sensor_title_add"));
        }

        public void UpdateSubtitle()
        {
            Presenter?.DisplaySubtitle(section?.Name ?? string.Empty);
        }

        /// <summary>
        /// The page has no bottom button.
        /// </summary>
        public void UpdateBottomButton()
        {
            Presenter?.SetButtomButtonEnable(false);
        }

        public void WatchFormUpdate()
        {
        }

        public void UnWatchFormUpdate()
        {
        }

        public void ChangeOptionalSettingsVisible()
        {
        }
        #endregion

        #region Scanning
        public async Task AddSensorAsync(string macAddress)
        {
            if (string.IsNullOrEmpty(macAddress))
            {
                Presenter?.SetScannedQRCommandEnable(true);
                return;
            }

            if (IsBoosterDetected)
            {
                PairBooster(macAddress);
                return;
            }

            if (section == null)
            {
                // Without a section there is nothing to add the sensor to; a tagged sensor is
                // only named.
                var tagged = _dbwork.GetAllActiveSensorsByMac(macAddress)?.FirstOrDefault();
                Presenter?.DisplayMessage(tagged != null
                    ? tagged.Name + " " + tagged.MacAddress
                    : StringService.GetLocalizedString("scan_warning_message_sensor_not_tag"));
                Presenter?.SetScannedQRCommandEnable(true);
                return;
            }

            if (IsDemoOrReadOnly())
            {
                Presenter?.SetScannedQRCommandEnable(true);
                return;
            }

            IsSuccessfullyScanned = true;
            Router?.RouteNewSensor(new NewSensorInteractor
            {
                Section = section,
                MacAddress = macAddress,
                OpenFor = OpenType.Create
            });
            await Task.CompletedTask;
        }

        /// <summary>
        /// The list connects to the booster it is given; a booster it has not heard yet is found
        /// by its MAC address when connecting.
        /// </summary>
        private void PairBooster(string macAddress)
        {
            var booster = ListSensorsInteractor.BoosterDevice;
            if (booster == null || !string.Equals(booster.MacAddress, macAddress, System.StringComparison.OrdinalIgnoreCase))
            {
                ListSensorsInteractor.BoosterDevice = new BoosterDevice { MacAddress = macAddress };
            }
            IsSuccessfullyScanned = true;
            Router?.RouteBack();
        }

        public void SwitchToBLEScanning()
        {
            Router?.RouteBLEScanning(new ScanBLESensorsInteractor
            {
                section = section
            });
        }

        public Task CancelAsync()
        {
            Router?.RouteBack();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Demo and read-only projects take no new sensors.
        /// </summary>
        private bool IsDemoOrReadOnly()
        {
            var project = section?.Project;
            if (project?.IsDemo ?? false)
            {
                Presenter?.DisplayAlert(string.Format(StringService.GetLocalizedString("all_template_msg_only_for_view"), project.Name));
                return true;
            }
            if (project?.IsReadOnly ?? false)
            {
                Presenter?.DisplayAlert(string.Format(StringService.GetLocalizedString("all_template_msg_project_read_only"), project.Name));
                return true;
            }
            return false;
        }
        #endregion
    }
}
