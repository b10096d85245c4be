using System.Globalization;
using System.Linq;
using Core.Authentication.Model;
using Core.BLE.Models;
using Core.DAL.DBModel;
using Core.UI.Utility;
using Core.Utility;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ListSensors
{
    /// <summary>
    /// One row of the sensor list: a stored sensor with its Bluetooth device, its latest
    /// temperature and strength and its connection state. The booster tile uses the same row with
    /// only Device and BoosterMacAddress set.
    /// </summary>
    public class DisplayedSensor : DisplayedListDBItemBase<Sensor>
    {
        #region Variables
        private string _title;
        private string _subtitle;
        private string _boosterMacAddress;
        private string _latestTemperature;
        private string _latestStrength;
        private int _currentStrengthPercentage;
        private bool _isTemperatureAvailable;
        private bool _isThresholdStrengthAvailable;
        private bool _latestIsMaximumTemperatureLimitReached;
        private Color _strengthProgressColor;
        private bool _isRead = true;
        private bool _isVisible = true;
        private bool _isUpdating;
        private bool _cannotConnectSensor;
        private bool _pinnedSensor;
        private int? _rssi;
        #endregion

        #region Device
        /// <summary>
        /// The sensor's Bluetooth device, built from the entity when DBEntity is set. Scanning
        /// updates its RSSI, which the row reads for its signal icon.
        /// </summary>
        public SmartSensorDevice Device { get; set; }

        /// <summary>
        /// Shown on the booster tile, for example "Mac ID: AA:BB:CC:DD:EE:FF".
        /// </summary>
        public string BoosterMacAddress
        {
            get => _boosterMacAddress;
            set => SetProperty(ref _boosterMacAddress, value);
        }

        /// <summary>
        /// The signal of the device; without a device (a booster tile not found yet) the value is
        /// kept on the row. -1000 marks "no signal".
        /// </summary>
        public int? Rssi
        {
            get => Device != null ? Device.RSSI : _rssi;
            set
            {
                _rssi = value;
                if (Device != null)
                {
                    Device.RSSI = value;
                }
            }
        }

        /// <summary>
        /// Signal bands in dBm, as on the other sensor lists: above -60 strong, down to -80
        /// medium, down to -200 weak, below that (or no connect permission) no signal. The booster
        /// tile uses the booster icons.
        /// </summary>
        public ImageSource SignalImage
        {
            get
            {
                bool isBooster = Device is BoosterDevice || !string.IsNullOrEmpty(BoosterMacAddress);
                var rssi = Rssi;
                if (rssi != null && Account.Current.AppConnectGranted)
                {
                    if (rssi > -60)
                        return isBooster ? ResourceManager.GetIconOfSmartBoosterStrongSignal() : ResourceManager.GetIconOfStrongSignal();
                    if (rssi > -80)
                        return isBooster ? ResourceManager.GetIconOfSmartBoosterMediumSignal() : ResourceManager.GetIconOfMediumSignal();
                    if (rssi > -200)
                        return isBooster ? ResourceManager.GetIconOfSmartBoosterWeakSignal() : ResourceManager.GetIconOfWeakSignal();
                }
                return isBooster ? ResourceManager.GetIconOfSmartBoosterNoSignal() : ResourceManager.GetIconOfNoSignal();
            }
        }

        /// <summary>
        /// The more-actions icon of the row.
        /// </summary>
        public ImageSource RightImage => ResourceManager.GetIconOf3dotMenu();

        /// <summary>
        /// The signal is read on demand, so the signal bindings are refreshed here.
        /// </summary>
        public void NotifyRSSIUpdated()
        {
            OnPropertyChanged(nameof(Rssi));
            OnPropertyChanged(nameof(SignalImage));
        }
        #endregion

        #region Entity
        /// <summary>
        /// Setting the entity also builds Device from it, before the displayed values are derived.
        /// </summary>
        public override Sensor DBEntity
        {
            get => base.DBEntity;
            set
            {
                Device = value?.ToSmartSensor();
                base.DBEntity = value;
            }
        }

        public override void SetDisplayedValues()
        {
            if (DBEntity == null)
                return;

            Title = DBEntity.Name;
            Subtitle = DBEntity.LastUpdateString;
            IsRead = DBEntity.IsRead;
            PinnedSensor = DBEntity.IsSensorInFloorPlan;
            IsVisible = !(DBEntity.Section?.Project?.IsArchived ?? false);
            setLatestTemperature_Strength();
            NotifyRSSIUpdated();
        }
        #endregion

        #region Displayed values
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string Subtitle
        {
            get => _subtitle;
            set => SetProperty(ref _subtitle, value);
        }

        /// <summary>
        /// False while the sensor has data the user has not opened yet.
        /// </summary>
        public bool IsRead
        {
            get => _isRead;
            set => SetProperty(ref _isRead, value);
        }

        /// <summary>
        /// The more-actions area shows only for sensors of projects that are not archived.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        /// <summary>
        /// Latest temperature in the chosen unit, for example "21.4°".
        /// </summary>
        public string LatestTemperature
        {
            get => _latestTemperature;
            set => SetProperty(ref _latestTemperature, value);
        }

        /// <summary>
        /// Latest strength in the chosen unit, for example "12.3 MPA" or "2501 PSI".
        /// </summary>
        public string LatestStrength
        {
            get => _latestStrength;
            set => SetProperty(ref _latestStrength, value);
        }

        /// <summary>
        /// Strength reached as a percentage of the threshold's strength limit (0 when unknown).
        /// </summary>
        public int CurrentStrengthPercentage
        {
            get => _currentStrengthPercentage;
            set => SetProperty(ref _currentStrengthPercentage, value);
        }

        public bool IsTemperatureAvailable
        {
            get => _isTemperatureAvailable;
            set => SetProperty(ref _isTemperatureAvailable, value);
        }

        /// <summary>
        /// True when the sensor has a strength and a threshold with a target percentage, so the
        /// strength gauge can be drawn.
        /// </summary>
        public bool IsThreshold_StrengthAvailable
        {
            get => _isThresholdStrengthAvailable;
            set => SetProperty(ref _isThresholdStrengthAvailable, value);
        }

        public bool LatestIsMaximumTemperatureLimitReached
        {
            get => _latestIsMaximumTemperatureLimitReached;
            set => SetProperty(ref _latestIsMaximumTemperatureLimitReached, value);
        }

        /// <summary>
        /// Theme colour once the target percentage is reached, orange before.
        /// </summary>
        public Color StrengthProgressColor
        {
            get => _strengthProgressColor;
            set => SetProperty(ref _strengthProgressColor, value);
        }

        /// <summary>
        /// Derives the latest temperature and strength from the stored data, with the same rules
        /// as the averages of the list: when body (second channel) data exists its last value is
        /// averaged with the cable value, and values are converted for the imperial unit.
        /// </summary>
        public void setLatestTemperature_Strength()
        {
            var sensor = DBEntity;
            if (sensor == null)
                return;

            bool imperial = AppSettingValues.GetUnit() == UnitType.Fahrenheit;

            var temperatures = sensor.TemperaturesData;
            IsTemperatureAvailable = temperatures != null && temperatures.Count > 0;
            if (IsTemperatureAvailable)
            {
                double temperature = temperatures.Last();
                var humidities = sensor.HumiditiesData;
                if (humidities != null && humidities.Count > 0)
                {
                    temperature = (temperatures.Last() + humidities.Last()) / 2;
                }
                if (imperial)
                {
                    temperature = Equation.ConvertCelsiusToFahrenheit(temperature) ?? temperature;
                }
                LatestTemperature = temperature.ToString("0.0", CultureInfo.InvariantCulture) + "°";
            }
            else
            {
                LatestTemperature = "--";
            }

            double? strength = sensor.LatestStrength;
            if (strength != null && sensor.LatestBodyStrength != null)
            {
                strength = (strength + sensor.LatestBodyStrength) / 2;
            }
            if (strength != null)
            {
                double value = imperial ? Equation.ConvertMpaToPsi(strength.Value) ?? strength.Value : strength.Value;
                LatestStrength = value.ToString(value < 100 ? "F1" : "F0", CultureInfo.InvariantCulture) + " " +
                                 StringService.GetLocalizedString(imperial ? "all_psi_uppercase" : "all_mpa_uppercase");
            }
            else
            {
                LatestStrength = string.Empty;
            }

            var targetPercent = sensor.Threshold?.TargetStrengthPercent;
            CurrentStrengthPercentage = sensor.CurrentCableStrengthPercentage;
            IsThreshold_StrengthAvailable = strength != null && targetPercent != null;
            StrengthProgressColor = targetPercent != null && CurrentStrengthPercentage >= targetPercent
                ? ThemeManager.Current.LannelorBackgroundColor
                : Color.Orange;
            LatestIsMaximumTemperatureLimitReached = sensor.LatestIsMaximumTemperatureLimitReached;
        }
        #endregion

        #region Connection state
        /// <summary>
        /// True while the sensor's data is being downloaded.
        /// </summary>
        public bool IsUpdating
        {
            get => _isUpdating;
            set => SetProperty(ref _isUpdating, value);
        }

        /// <summary>
        /// True after a download failed; cleared by ResetConnectDisplay.
        /// </summary>
        public bool CannotConnectSensor
        {
            get => _cannotConnectSensor;
            set => SetProperty(ref _cannotConnectSensor, value);
        }

        /// <summary>
        /// Refreshes the connection-failed state after it was reset in bulk.
        /// </summary>
        public void NotifyResetConnectionFailed()
        {
            OnPropertyChanged(nameof(CannotConnectSensor));
            OnPropertyChanged(nameof(IsUpdating));
        }
        #endregion

        #region Floor plan
        /// <summary>
        /// True when the sensor already has a marker on the floor plan.
        /// </summary>
        public bool PinnedSensor
        {
            get => _pinnedSensor;
            set => SetProperty(ref _pinnedSensor, value);
        }

        public void NotifySensorPinned()
        {
            OnPropertyChanged(nameof(PinnedSensor));
        }
        #endregion
    }
}
