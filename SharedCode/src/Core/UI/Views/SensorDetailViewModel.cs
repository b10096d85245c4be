/*
 * Holds the text and colours of a sensor's overview card. Every value starts as "-" or black until
 * a caller sets it. The constructor seeds the chosen mix and pouring time from the sensor. Setting
 * a limit flag also announces the matching red or black colour property. Setting the mix or date
 * also announces the texts derived from it. The two pick commands are assigned from outside. Their
 * setters raise change so bindings see a command assigned after the page has bound.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Custom;
using Xamarin.Forms;

namespace Core.UI.Views
{
    /// <summary>
    /// Values of the sensor overview card of the sensor data page: live status (temperature or
    /// "offline"), humidity, the min/max of the data, maturity and strength, and the chosen mix,
    /// pouring time and log interval. Limits that were crossed are shown in red.
    /// </summary>
    public class SensorDetailViewModel : ObservableObject
    {
        #region variables
        /// <summary>
        /// May be null. EstimatedEndOfLife and TextSelectedLogInterval then show "-".
        /// </summary>
        private readonly Sensor _sensor;
        private Color _colorTemperatureText = Color.Black;
        private Color _colorHumidityText = Color.Black;
        private int _sensorStatusFontSize = 23;
        /// <summary>
        /// "-" is the placeholder shown until the caller supplies a value. The other string fields
        /// below start the same way.
        /// </summary>
        private string _sensorStatus = "-";
        private string _relativeHumidity = "-";
        private ConcreteMix _selectedMix;
        private DateTime _selectedDate;
        private string _minimumTemperature = "-";
        private string _maximumTemperature = "-";
        private bool _isMinimumTemperatureLimitReached;
        private bool _isMaximumTemperatureLimitReached;
        private string _minimumHumidity = "-";
        private string _maximumHumidity = "-";
        private bool _isMinimumHumidityLimitReached;
        private string _maturity = "-";
        private string _strength = "-";
        private bool _isStrengthLimitReached;
        private ICommand _pickPouringTime;
        private ICommand _pickMix;
        #endregion

        /// <summary>
        /// With a null sensor, the mix stays null and the date stays default. MixName and
        /// TextSelectedDate then show their localized prompts instead of values.
        /// </summary>
        public SensorDetailViewModel(Sensor sensor)
        {
            _sensor = sensor;
            if (sensor != null)
            {
                _selectedMix = sensor.Mix;
                // A PouringTimeAt of 0 maps to default(DateTime), which TextSelectedDate treats as
                // "no time chosen".
                _selectedDate = sensor.PouringTimeAt == 0 ? default(DateTime) : sensor.LocalPouringTime;
            }
        }

        #region Titles
        /// <summary>
        /// The unit setting is read on every get and no change is raised for these titles. A unit
        /// switch shows only when the bindings are read again.
        /// </summary>
        public string TitleTemperature => StringService.GetLocalizedString(AppSettingValues.GetUnit() == UnitType.Imperial ? "all_temperature_f_capital" : "all_temperature_c_capital");
        public string TitleStrength => StringService.GetLocalizedString(AppSettingValues.GetUnit() == UnitType.Imperial ? "all_strength_psi_capital" : "all_strength_mpa_capital");
        public string TitleMaturity => StringService.GetLocalizedString("sensor_details_maturity");
        #endregion

        #region Status
        public Color ColorTemperatureText
        {
            get { return _colorTemperatureText; }
            set { SetProperty(ref _colorTemperatureText, value); }
        }

        public Color ColorHumidityText
        {
            get { return _colorHumidityText; }
            set { SetProperty(ref _colorHumidityText, value); }
        }

        public int SensorStatusFontSize
        {
            get { return _sensorStatusFontSize; }
            set { SetProperty(ref _sensorStatusFontSize, value); }
        }

        /// <summary>
        /// The live temperature, or the offline text.
        /// </summary>
        public string SensorStatus
        {
            get { return _sensorStatus; }
            set { SetProperty(ref _sensorStatus, value); }
        }

        public string RelativeHumidity
        {
            get { return _relativeHumidity; }
            set { SetProperty(ref _relativeHumidity, value); }
        }

        /// <summary>
        /// What is left of the sensor's battery, from its last stored battery level.
        /// </summary>
        public string EstimatedEndOfLife => _sensor == null || _sensor.BatteryLevel <= 0
            ? "-"
            : _sensor.BatteryLevel.ToString("0", CultureInfo.InvariantCulture) + " %";
        #endregion

        #region Data
        public string MinimumTemperature
        {
            get { return _minimumTemperature; }
            set { SetProperty(ref _minimumTemperature, value); }
        }

        public string MaximumTemperature
        {
            get { return _maximumTemperature; }
            set { SetProperty(ref _maximumTemperature, value); }
        }

        public bool IsMinimumTemperatureLimitReached
        {
            get { return _isMinimumTemperatureLimitReached; }
            set
            {
                // SetProperty reports whether the value changed, so the colour is announced only
                // on a real change. The three flag setters below follow the same pattern.
                if (SetProperty(ref _isMinimumTemperatureLimitReached, value))
                {
                    OnPropertyChanged(nameof(ColorMinimumTemperatureText));
                }
            }
        }

        public bool IsMaximumTemperatureLimitReached
        {
            get { return _isMaximumTemperatureLimitReached; }
            set
            {
                if (SetProperty(ref _isMaximumTemperatureLimitReached, value))
                {
                    OnPropertyChanged(nameof(ColorMaximumTemperatureText));
                }
            }
        }

        public string MinimumHumidity
        {
            get { return _minimumHumidity; }
            set { SetProperty(ref _minimumHumidity, value); }
        }

        public string MaximumHumidity
        {
            get { return _maximumHumidity; }
            set { SetProperty(ref _maximumHumidity, value); }
        }

        public bool IsMinimumHumidityLimitReached
        {
            get { return _isMinimumHumidityLimitReached; }
            set
            {
                if (SetProperty(ref _isMinimumHumidityLimitReached, value))
                {
                    OnPropertyChanged(nameof(ColorMinimumHumidityText));
                }
            }
        }

        public string Maturity
        {
            get { return _maturity; }
            set { SetProperty(ref _maturity, value); }
        }

        public string Strength
        {
            get { return _strength; }
            set { SetProperty(ref _strength, value); }
        }

        public bool IsStrengthLimitReached
        {
            get { return _isStrengthLimitReached; }
            set
            {
                if (SetProperty(ref _isStrengthLimitReached, value))
                {
                    OnPropertyChanged(nameof(ColorStrength));
                }
            }
        }

        /// <summary>
        /// These colours have no backing field. They are recomputed from the flags, and their
        /// changes are announced only by the flag setters.
        /// </summary>
        public Color ColorMinimumTemperatureText => IsMinimumTemperatureLimitReached ? Color.Red : Color.Black;
        public Color ColorMaximumTemperatureText => IsMaximumTemperatureLimitReached ? Color.Red : Color.Black;
        public Color ColorMinimumHumidityText => IsMinimumHumidityLimitReached ? Color.Red : Color.Black;
        public Color ColorStrength => IsStrengthLimitReached ? Color.Red : Color.Black;
        #endregion

        #region Settings
        public ConcreteMix SelectedMix
        {
            get { return _selectedMix; }
            set
            {
                // Unlike SetProperty, this raises change even when the same mix is assigned again.
                // It also refreshes the name and icon, which derive from it.
                _selectedMix = value;
                OnPropertyChanged(nameof(SelectedMix));
                OnPropertyChanged(nameof(MixName));
                OnPropertyChanged(nameof(MixIcon));
            }
        }

        /// <summary>
        /// With no mix chosen, the localized "set mix" prompt is shown instead of a name.
        /// </summary>
        public string MixName => SelectedMix?.Name ?? StringService.GetLocalizedString("new_sensor_set_mix");

        /// <summary>
        /// The icon depends only on whether a mix with a MethodType other than None is chosen.
        /// </summary>
        public ImageSource MixIcon => ResourceManager.GetIconOfMix(SelectedMix != null && SelectedMix.MethodType != MethodType.None);

        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                // Like SelectedMix, this always raises change, then refreshes the displayed text.
                _selectedDate = value;
                OnPropertyChanged(nameof(SelectedDate));
                OnPropertyChanged(nameof(TextSelectedDate));
            }
        }

        /// <summary>
        /// The date part uses a fixed year-month-day pattern with a trailing space. The time uses
        /// the current culture's short time pattern ("t").
        /// </summary>
        public string TextSelectedDate => SelectedDate == default(DateTime)
            ? StringService.GetLocalizedString("new_sensor_set_pouring_time")
            : SelectedDate.ToString("yyyy-MM-dd ", CultureInfo.CurrentUICulture) + SelectedDate.ToString("t");

        /// <summary>
        /// The interval is shown as the raw LogInterval number followed by the localized minutes
        /// word.
        /// </summary>
        public string TextSelectedLogInterval => _sensor == null ? "-" : _sensor.LogInterval + " " + StringService.GetLocalizedString("new_sensor_log_interval_minutes");

        public ICommand PickPouringTime
        {
            get { return _pickPouringTime; }
            set
            {
                _pickPouringTime = value;
                OnPropertyChanged(nameof(PickPouringTime));
            }
        }

        public ICommand PickMix
        {
            get { return _pickMix; }
            set
            {
                _pickMix = value;
                OnPropertyChanged(nameof(PickMix));
            }
        }
        #endregion
    }
}
