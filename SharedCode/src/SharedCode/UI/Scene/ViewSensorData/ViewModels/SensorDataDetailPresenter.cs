/*
 * Holds the bindable display state for one sensor's detail screen. This covers temperature,
 * humidity, maturity and strength readings as preformatted strings, along with their colors, limit
 * flags, unit labels, icons and the commands the view invokes. Each public member stores a value
 * in a backing field and raises a property-change notification, so code elsewhere fills the
 * properties and bound views redraw. Setters come in two styles: some go through SetProperty, and
 * the hand-written ones assign and notify on every set, even when the value is unchanged. A few
 * members are derived: ShowStrenghtCard combines three flags, BackgroundColor and TitleColor read
 * the current theme, and SelectedItem forwards a tapped card to CardCommand.
 */
using Core.DAL.SmartRock;
using Core.Utility;
using Core.Utility.Custom;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SharedCode.UI.Scene.ViewSensorData.ViewModels
{
    public partial class SensorDataDetailPresenter : ObservableObject, ISensorDataPresenter
    {
        /// <summary>
        /// Readings, limits and titles are kept as ready-to-show strings; nothing in this class
        /// parses, converts or formats them, so units and rounding must already be applied by
        /// whoever assigns them.
        /// </summary>
        private string _titleTemperature;
        private string _relativeHumidity;
        private string _latestTemperature;
        private double _sensorStatusFontSize;
        private string _minimumTemperature;
        private bool _isMinimumTemperatureLimitReached;
        private string _maximumTemperature;
        private string _lastUpdateString;
        private bool _isMaximumTemperatureLimitReached;
        private string _minimumHumidity;
        private bool _isMinimumHumidityLimitReached;
        private string _maximumHumidity;
        private string _titleMaturity;
        private string _maturity;
        private string _textSelectedDate;
        private string _titleStrength;
        private string _thresholdName;
        private string _temperatureTitle;
        private string _labelThresholdMaxLimit;
        private string _labelThresholdMinLimit;
        private string _strength;
        /// <summary>
        /// List of temperature type labels; _temperatureTypeIndex is stored separately and nothing
        /// here checks it against this list's count.
        /// </summary>
        private List<string> _temperatureType;
        private bool _isStrengthLimitReached;
        private ImageSource _mixIcon;
        private string _mixName;
        /// <summary>
        /// Command fields only store what is assigned from outside; this class never creates or
        /// executes them, except _cardCommand, which SelectedItem executes.
        /// </summary>
        private Command _pickMixCommand;
        private Command _pickPouringTimeCommand;
        private Command _temperatureTypeCommand;
        private Command _cardCommand;
        private int _temperatureTypeIndex;
        /// <summary>
        /// _isMixAndPouringTimeAvailable, _sMixWithoutCalibrationAndPourTime and
        /// _isMixWithoutPouringTime are the three inputs of ShowStrenghtCard; only their property
        /// setters also announce ShowStrenghtCard.
        /// </summary>
        private bool _isMixAndPouringTimeAvailable;
        private bool _sMixWithoutCalibrationAndPourTime;
        private SensorSettings _selectedItem;
        /// <summary>
        /// The presenter keeps references to the date and time picker controls themselves, not just
        /// their values.
        /// </summary>
        private DatePicker _dp;
        private TimePicker _tp;
        private bool _isDatePickerShow;
        private DateTime _minimumDateTime;
        private bool _isSmartRock3Sensor;
        private string _temperatureUnitText;
        private string _strengthUnitText;
        private string _maturityUnitText;
        private string _thresholdTempMinLimit;
        private string _thresholdTempMaxLimit;
        private string _estimatedEndOfLife;
        private ImageSource _signalImage;
        private ImageSource _thresholdLowerLimitIcon;
        private ImageSource _thresholdUpperLimitIcon;
        /// <summary>
        /// Created empty in the constructor, so a view bound at startup gets an empty list rather
        /// than null.
        /// </summary>
        private ObservableCollection<SensorSettings> _sensorSettingsList;
        private string _specifiedStrength;
        private string _targetStrengthPercentage;
        private string _currentStrengthPercentage;
        private bool _isMinWarningIconDisplayed;
        private bool _isMaxWarningIconDisplayed;
        /// <summary>
        /// Numeric gauge value kept apart from the string _currentStrengthPercentage; setting one
        /// never updates the other.
        /// </summary>
        private int _gaugecurrentStrengthPercentage;
        private bool _isMixWithoutPouringTime;

        /// <summary>
        /// Same pattern as most properties below: read the backing field, and on set store the
        /// value and notify bindings through SetProperty.
        /// </summary>
        public string TitleTemperature
        {
            get => _titleTemperature;
            set => SetProperty(ref _titleTemperature, value);
        }

        public string RelativeHumidity
        {
            get => _relativeHumidity;
            set => SetProperty(ref _relativeHumidity, value);
        }

        public string LatestTemperature
        {
            get => _latestTemperature;
            set => SetProperty(ref _latestTemperature, value);
        }

        public double SensorStatusFontSize
        {
            get => _sensorStatusFontSize;
            set => SetProperty(ref _sensorStatusFontSize, value);
        }

        /// <summary>
        /// Color properties are set by outside code per reading state; this class never picks a
        /// color itself beyond the constructor defaults.
        /// </summary>
        public Color ColorTemperatureText
        {
            get => _colorTemperatureText;
            set => SetProperty(ref _colorTemperatureText, value);
        }

        public Color ColorHumidityText
        {
            get => _colorHumidityText;
            set => SetProperty(ref _colorHumidityText, value);
        }

        public string MinimumTemperature
        {
            get => _minimumTemperature;
            set => SetProperty(ref _minimumTemperature, value);
        }

        public Color ColorMinimumTemperatureText
        {
            get => _colorMinimumTemperatureText;
            set => SetProperty(ref _colorMinimumTemperatureText, value);
        }

        public bool IsMinimumTemperatureLimitReached
        {
            get => _isMinimumTemperatureLimitReached;
            set => SetProperty(ref _isMinimumTemperatureLimitReached, value);
        }

        public string MaximumTemperature
        {
            get => _maximumTemperature;
            set => SetProperty(ref _maximumTemperature, value);
        }

        /// <summary>
        /// Hand-written setter: raises the notification on every assignment, even when the same
        /// text is assigned again, so a bound label always refreshes.
        /// </summary>
        public string LastUpdateString
        {
            get => _lastUpdateString;
            set
            {
                _lastUpdateString = value;
                OnPropertyChanged(nameof(LastUpdateString));
            }
        }
        /// <summary>
        /// Read from ThemeManager.Current on every get and never announced; a theme change reaches
        /// the view only when a binding reads this again.
        /// </summary>
        public Color BackgroundColor => ThemeManager.Current.LannelorBackgroundColor;

        public Color ColorMaximumTemperatureText
        {
            get => _colorMaximumTemperatureText;
            set => SetProperty(ref _colorMaximumTemperatureText, value);
        }
        /// <summary>
        /// Like BackgroundColor, evaluated on each read with no change notification of its own.
        /// </summary>
        public Color TitleColor => ThemeManager.Current.PageTitleColor;

        public bool IsMaximumTemperatureLimitReached
        {
            get => _isMaximumTemperatureLimitReached;
            set => SetProperty(ref _isMaximumTemperatureLimitReached, value);
        }

        public string MinimumHumidity
        {
            get => _minimumHumidity;
            set => SetProperty(ref _minimumHumidity, value);
        }

        public bool IsMinimumHumidityLimitReached
        {
            get => _isMinimumHumidityLimitReached;
            set => SetProperty(ref _isMinimumHumidityLimitReached, value);
        }

        public string MaximumHumidity
        {
            get => _maximumHumidity;
            set => SetProperty(ref _maximumHumidity, value);
        }

        public string TitleMaturity
        {
            get => _titleMaturity;
            set => SetProperty(ref _titleMaturity, value);
        }

        public string Maturity
        {
            get => _maturity;
            set => SetProperty(ref _maturity, value);
        }

        public string TextSelectedDate
        {
            get => _textSelectedDate;
            set => SetProperty(ref _textSelectedDate, value);
        }

        public string TitleStrength
        {
            get => _titleStrength;
            set => SetProperty(ref _titleStrength, value);
        }

        /// <summary>
        /// Starts as string.Empty from the constructor, so a bound label shows nothing rather than
        /// receiving null before the first assignment.
        /// </summary>
        public string ThresholdName
        {
            get => _thresholdName;
            set
            {
                _thresholdName = value;
                OnPropertyChanged(nameof(ThresholdName));
            }
        }

        /// <summary>
        /// Defaults to Color.Gray from the constructor until outside code assigns a state color.
        /// </summary>
        public Color LabelThresholdMaxColor
        {
            get => _labelThresholdMaxColor;
            set
            {
                _labelThresholdMaxColor = value;
                OnPropertyChanged(nameof(LabelThresholdMaxColor));
            }
        }

        public string TemperatureTitle
        {
            get => _temperatureTitle;
            set
            {
                _temperatureTitle = value;
                OnPropertyChanged(nameof(TemperatureTitle));
            }
        }

        public string LabelThresholdMaxLimit
        {
            get => _labelThresholdMaxLimit;
            set
            {
                _labelThresholdMaxLimit = value;
                OnPropertyChanged(nameof(LabelThresholdMaxLimit));
            }
        }

        public Color LabelThresholdMinColor
        {
            get => _labelThresholdMinColor;
            set
            {
                _labelThresholdMinColor = value;
                OnPropertyChanged(nameof(LabelThresholdMinColor));
            }
        }

        /// <summary>
        /// Color used when the minimum temperature is reached; it is independent of
        /// IsMinimumTemperatureLimitReached, so both must be set together to stay consistent.
        /// </summary>
        public Color LabelTempMinReachedColor
        {
            get => _labelTempMinReachedColor;
            set
            {
                _labelTempMinReachedColor = value;
                OnPropertyChanged(nameof(LabelTempMinReachedColor));
            }
        }

        public Color LabelTempMaxReachedColor
        {
            get => _labelTempMaxReachedColor;
            set
            {
                _labelTempMaxReachedColor = value;
                OnPropertyChanged(nameof(LabelTempMaxReachedColor));
            }
        }

        public string LabelThresholdMinLimit
        {
            get => _labelThresholdMinLimit;
            set
            {
                _labelThresholdMinLimit = value;
                OnPropertyChanged(nameof(LabelThresholdMinLimit));
            }
        }

        /// <summary>
        /// Strength text uses the notify-always setter, so reassigning the same value still
        /// refreshes bindings.
        /// </summary>
        public string Strength
        {
            get => _strength;
            set
            {
                _strength = value;
                OnPropertyChanged(nameof(Strength));
            }
        }

        public Color ColorStrength
        {
            get => _colorStrength;
            set
            {
                _colorStrength = value;
                OnPropertyChanged(nameof(ColorStrength));
            }
        }

        /// <summary>
        /// Replacing the list raises a notification, but it is a plain List, so adding to the
        /// existing instance does not notify bindings.
        /// </summary>
        public List<string> TemperatureType
        {
            get => _temperatureType;
            set => SetProperty(ref _temperatureType, value);
        }

        public bool IsStrengthLimitReached
        {
            get => _isStrengthLimitReached;
            set => SetProperty(ref _isStrengthLimitReached, value);
        }

        public ImageSource MixIcon
        {
            get => _mixIcon;
            set => SetProperty(ref _mixIcon, value);
        }

        public string MixName
        {
            get => _mixName;
            set => SetProperty(ref _mixName, value);
        }

        /// <summary>
        /// Assigned from outside; bindings pick up a replaced command because the setter notifies.
        /// </summary>
        public Command PickMixCommand
        {
            get => _pickMixCommand;
            set => SetProperty(ref _pickMixCommand, value);
        }

        public Command PickPouringTimeCommand
        {
            get => _pickPouringTimeCommand;
            set => SetProperty(ref _pickPouringTimeCommand, value);
        }

        public Command TemperatureTypeCommand
        {
            get => _temperatureTypeCommand;
            set => SetProperty(ref _temperatureTypeCommand, value);
        }

        /// <summary>
        /// SelectedItem executes this command, so it must be assigned before the view can select
        /// any card.
        /// </summary>
        public Command CardCommand
        {
            get => _cardCommand;
            set
            {
                _cardCommand = value;
                OnPropertyChanged(nameof(CardCommand));
            }
        }

        /// <summary>
        /// Selected position within TemperatureType; for example, with two labels, index 1 means
        /// the second one. Nothing here limits it to the list's range.
        /// </summary>
        public int TemperatureTypeIndex
        {
            get => _temperatureTypeIndex;
            set => SetProperty(ref _temperatureTypeIndex, value);
        }

        /// <summary>
        /// True when any of the three mix flags is true. For example, with all three false the card
        /// is hidden; setting IsMixWithoutPouringTime to true makes it true. It has no backing
        /// field, so each flag's setter must raise its change.
        /// </summary>
        public bool ShowStrenghtCard
        {
            get => _isMixAndPouringTimeAvailable || _sMixWithoutCalibrationAndPourTime || _isMixWithoutPouringTime;
        }
        /// <summary>
        /// Raises both its own change and ShowStrenghtCard's, because the derived value depends on
        /// this flag.
        /// </summary>
        public bool IsMixAndPouringTimeAvailable
        {
            get => _isMixAndPouringTimeAvailable;
            set
            {
                _isMixAndPouringTimeAvailable = value;
                OnPropertyChanged(nameof(IsMixAndPouringTimeAvailable));
                OnPropertyChanged(nameof(ShowStrenghtCard));
            }
        }

        /// <summary>
        /// Backed by _sMixWithoutCalibrationAndPourTime; it also notifies ShowStrenghtCard for the
        /// same reason as IsMixAndPouringTimeAvailable.
        /// </summary>
        public bool IsMixWithoutCalibrationAndPourTime
        {
            get => _sMixWithoutCalibrationAndPourTime;
            set
            {
                _sMixWithoutCalibrationAndPourTime = value;
                OnPropertyChanged(nameof(IsMixWithoutCalibrationAndPourTime));
                OnPropertyChanged(nameof(ShowStrenghtCard));
            }
        }

        /// <summary>
        /// Acts as a pass-through for card taps. The getter always returns null, so a binding that
        /// reads it back after the notification sees no selection.
        /// </summary>
        public SensorSettings SelectedItem
        {
            get { return null; }
            set
            {
                // Executes CardCommand with the card's Index. It needs a non-null value and an
                // assigned CardCommand; otherwise this line throws a NullReferenceException.
                CardCommand.Execute(value.Index);
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// Holds the DatePicker control instance so other code can reach it through the presenter;
        /// the setter notifies on every assignment.
        /// </summary>
        public DatePicker DP
        {
            get => _dp;
            set
            {
                _dp = value;
                OnPropertyChanged(nameof(DP));
            }
        }

        public TimePicker TP
        {
            get => _tp;
            set
            {
                _tp = value;
                OnPropertyChanged(nameof(TP));
            }
        }

        /// <summary>
        /// Visibility flag for the date picker. It is stored and announced only, and nothing here
        /// opens or closes DP or TP.
        /// </summary>
        public bool IsDatePickerShow
        {
            get => _isDatePickerShow;
            set
            {
                _isDatePickerShow = value;
                OnPropertyChanged(nameof(IsDatePickerShow));
            }
        }

        /// <summary>
        /// Lower bound offered to the date picker; nothing here compares it with any chosen date.
        /// </summary>
        public DateTime MinimumDateTime
        {
            get => _minimumDateTime;
            set
            {
                _minimumDateTime = value;
                OnPropertyChanged(nameof(MinimumDateTime));
            }
        }

        /// <summary>
        /// Flag set by outside code; nothing in this class changes other properties based on it.
        /// </summary>
        public bool IsSmartRock3Sensor
        {
            get => _isSmartRock3Sensor;
            set => SetProperty(ref _isSmartRock3Sensor, value);
        }

        /// <summary>
        /// Unit labels are separate from the reading strings, so changing a unit does not reformat
        /// MinimumTemperature, Strength or Maturity.
        /// </summary>
        public string TemperatureUnitText
        {
            get => _temperatureUnitText;
            set
            {
                _temperatureUnitText = value;
                OnPropertyChanged(nameof(TemperatureUnitText));
            }
        }

        public string StrengthUnitText
        {
            get => _strengthUnitText;
            set
            {
                _strengthUnitText = value;
                OnPropertyChanged(nameof(StrengthUnitText));
            }
        }

        public string MaturityUnitText
        {
            get => _maturityUnitText;
            set
            {
                _maturityUnitText = value;
                OnPropertyChanged(nameof(MaturityUnitText));
            }
        }

        public string ThresholdTempMinLimit
        {
            get => _thresholdTempMinLimit;
            set
            {
                _thresholdTempMinLimit = value;
                OnPropertyChanged(nameof(ThresholdTempMinLimit));
            }
        }

        public string ThresholdTempMaxLimit
        {
            get => _thresholdTempMaxLimit;
            set
            {
                _thresholdTempMaxLimit = value;
                OnPropertyChanged(nameof(ThresholdTempMaxLimit));
            }
        }

        /// <summary>
        /// Defaults to Color.Black from the constructor, as does ThresholdMaxColor.
        /// </summary>
        public Color ThresholdMinColor
        {
            get => _thresholdMinColor;
            set
            {
                _thresholdMinColor = value;
                OnPropertyChanged(nameof(ThresholdMinColor));
            }
        }

        public Color ThresholdMaxColor
        {
            get => _thresholdMaxColor;
            set
            {
                _thresholdMaxColor = value;
                OnPropertyChanged(nameof(ThresholdMaxColor));
            }
        }

        /// <summary>
        /// Display string only; no date arithmetic happens here.
        /// </summary>
        public string EstimatedEndOfLife
        {
            get => _estimatedEndOfLife;
            set
            {
                _estimatedEndOfLife = value;
                OnPropertyChanged(nameof(EstimatedEndOfLife));
            }
        }

        /// <summary>
        /// Icon chosen by outside code; the setter only stores it and notifies.
        /// </summary>
        public ImageSource SignalImage
        {
            get => _signalImage;
            set
            {
                _signalImage = value;
                OnPropertyChanged(nameof(SignalImage));
            }
        }

        public ImageSource ThresholdLowerLimitIcon
        {
            get => _thresholdLowerLimitIcon;
            set
            {
                _thresholdLowerLimitIcon = value;
                OnPropertyChanged(nameof(ThresholdLowerLimitIcon));
            }
        }

        public ImageSource ThresholdUpperLimitIcon
        {
            get => _thresholdUpperLimitIcon;
            set
            {
                _thresholdUpperLimitIcon = value;
                OnPropertyChanged(nameof(ThresholdUpperLimitIcon));
            }
        }

        /// <summary>
        /// Replacing the collection raises a notification. Adding or removing items on the current
        /// instance is reported by ObservableCollection itself, so both ways update a bound list.
        /// </summary>
        public ObservableCollection<SensorSettings> SensorSettingsList
        {
            get => _sensorSettingsList;
            set
            {
                _sensorSettingsList = value;
                OnPropertyChanged(nameof(SensorSettingsList));
            }
        }

        public string SpecifiedStrength
        {
            get => _specifiedStrength;
            set
            {
                _specifiedStrength = value;
                OnPropertyChanged(nameof(SpecifiedStrength));
            }
        }

        /// <summary>
        /// Percentage kept as text; GaugeCurrentStrengthPercentage carries the numeric form for the
        /// gauge.
        /// </summary>
        public string TargetStrengthPercentage
        {
            get => _targetStrengthPercentage;
            set
            {
                _targetStrengthPercentage = value;
                OnPropertyChanged(nameof(TargetStrengthPercentage));
            }
        }

        public string CurrentStrengthPercentage
        {
            get => _currentStrengthPercentage;
            set
            {
                _currentStrengthPercentage = value;
                OnPropertyChanged(nameof(CurrentStrengthPercentage));
            }
        }

        /// <summary>
        /// Separate from IsMinimumTemperatureLimitReached, so an icon's visibility and a limit flag
        /// can differ unless both are set.
        /// </summary>
        public bool IsMinWarningIconDisplayed
        {
            get => _isMinWarningIconDisplayed;

            set
            {
                _isMinWarningIconDisplayed = value;
                OnPropertyChanged(nameof(IsMinWarningIconDisplayed));
            }
        }

        public bool IsMaxWarningIconDisplayed
        {
            get => _isMaxWarningIconDisplayed;

            set
            {
                _isMaxWarningIconDisplayed = value;
                OnPropertyChanged(nameof(IsMaxWarningIconDisplayed));
            }
        }

        /// <summary>
        /// Integer used for the gauge; outside code must keep it in step with
        /// CurrentStrengthPercentage, since neither setter touches the other.
        /// </summary>
        public int GaugeCurrentStrengthPercentage
        {
            get => _gaugecurrentStrengthPercentage;

            set
            {
                _gaugecurrentStrengthPercentage = value;
                OnPropertyChanged(nameof(GaugeCurrentStrengthPercentage));
            }
        }

        /// <summary>
        /// Third input of ShowStrenghtCard, so it also raises that property's change.
        /// </summary>
        public bool IsMixWithoutPouringTime
        {
            get => _isMixWithoutPouringTime;
            set
            {
                _isMixWithoutPouringTime = value;
                OnPropertyChanged(nameof(IsMixWithoutPouringTime));
                OnPropertyChanged(nameof(ShowStrenghtCard));
            }
        }

        /// <summary>
        /// Assigns the backing fields directly, raising no notifications, since no view is bound
        /// yet. This gives non-null starting values for ThresholdName and SensorSettingsList and
        /// default threshold colors.
        /// </summary>
        public SensorDataDetailPresenter()
        {
            _thresholdName = string.Empty;
            _labelThresholdMaxColor = Color.Gray;
            _thresholdMinColor = Color.Black;
            _thresholdMaxColor = Color.Black;
            // Starts with no settings cards; callers add SensorSettings items or replace the
            // collection through SensorSettingsList.
            _sensorSettingsList = new ObservableCollection<SensorSettings>();
        }
    }
}
