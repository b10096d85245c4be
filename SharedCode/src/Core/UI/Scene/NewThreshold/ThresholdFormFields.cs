/*
 * Holds the threshold form's values as text and numbers, plus labels and slider limits for the
 * unit setting read at construction. It also tells whether the form still matches a stored
 * ParameterThreshold. ValuesEqualTo first compares the name and which options are on, then checks
 * only the values of the selected options. Stored metric values are converted to the form's units
 * through Temperature and Equation. Text is compared with numbers through SameNumber, at the
 * number of decimals the form shows.
 */
using System.Collections.Generic;
using System.Globalization;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Custom;

namespace Core.UI.Scene.NewThreshold
{
    /// <summary>
    /// Values of the threshold form, in the user's units: a temperature range, a strength target
    /// (specified strength, target percentage and expected time) or a gradient limit, with the
    /// titles and slider ranges of that unit system.
    /// </summary>
    public class ThresholdFormFields : ObservableObject
    {
        #region variables
        private string _name;
        /// <summary>
        /// New forms start editable.
        /// </summary>
        private bool _isEditable = true;
        private bool _isTemperatureThresholdSelected;
        private bool _isStrengthThresholdSelected;
        private bool _isGradientThresholdSelected;
        private string _minimumTemperature;
        private string _maximumTemperature;
        private string _targetStrengthPercent;
        private string _specifiedStrength;
        private string _targetStrength;
        private double _expectedTime;
        private string _gradientThreshold;
        private string _selectedIntervalType;
        #endregion

        public ThresholdFormFields()
        {
            // The unit is read once here, so titles, strength unit and slider ranges stay those of
            // the setting when the object was created.
            bool metric = AppSettingValues.GetUnit() != UnitType.Imperial;
            IntervalType = new List<string>
            {
                StringService.GetLocalizedString("all_days"),
                StringService.GetLocalizedString("all_hours")
            };
            // The first entry, days, is selected by default.
            _selectedIntervalType = IntervalType[0];
            OptionTemperatureTitle = StringService.GetLocalizedString(metric ? "all_temperature_c_capital" : "all_temperature_f_capital");
            OptionStrengthTitle = StringService.GetLocalizedString(metric ? "all_strength_mpa_capital" : "all_strength_psi_capital");
            OptionGradientTitle = StringService.GetLocalizedString("all_gradient_capital");
            StrengthUnit = StringService.GetLocalizedString(metric ? "all_mpa_uppercase" : "all_psi_uppercase");
            MinTempTitle = StringService.GetLocalizedString("new_threshold_minimum");
            MaxTempTitle = StringService.GetLocalizedString("new_threshold_maximum");
            // The temperature sliders span −40 to 80 °C, or −40 to 176 °F (80 × 9/5 + 32). −40
            // reads the same in both scales.
            MinimumTemperatureSlider = -40;
            MaximumTemperatureSlider = metric ? 80 : 176;
            MaximumStrengthSlider = metric ? 100 : 14500;
        }

        #region Values
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public bool IsEditable
        {
            get { return _isEditable; }
            set { SetProperty(ref _isEditable, value); }
        }

        public bool IsTemperatureThresholdSelected
        {
            get { return _isTemperatureThresholdSelected; }
            set { SetProperty(ref _isTemperatureThresholdSelected, value); }
        }

        public bool IsStrengthThresholdSelected
        {
            get { return _isStrengthThresholdSelected; }
            set { SetProperty(ref _isStrengthThresholdSelected, value); }
        }

        public bool IsGradientThresholdSelected
        {
            get { return _isGradientThresholdSelected; }
            set { SetProperty(ref _isGradientThresholdSelected, value); }
        }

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

        public string TargetStrengthPercent
        {
            get { return _targetStrengthPercent; }
            set { SetProperty(ref _targetStrengthPercent, value); }
        }

        public string SpecifiedStrength
        {
            get { return _specifiedStrength; }
            set { SetProperty(ref _specifiedStrength, value); }
        }

        /// <summary>
        /// Strength expected at the expected time: specified strength × target percentage.
        /// </summary>
        public string TargetStrength
        {
            get { return _targetStrength; }
            set { SetProperty(ref _targetStrength, value); }
        }

        /// <summary>
        /// Time to reach the target strength, in the selected interval type (days or hours).
        /// </summary>
        public double ExpectedTime
        {
            get { return _expectedTime; }
            set { SetProperty(ref _expectedTime, value); }
        }

        public string GradientThreshold
        {
            get { return _gradientThreshold; }
            set { SetProperty(ref _gradientThreshold, value); }
        }

        /// <summary>
        /// Units of ExpectedTime: days (first) or hours.
        /// </summary>
        public List<string> IntervalType { get; }

        public string SelectedIntervalType
        {
            get { return _selectedIntervalType; }
            set { SetProperty(ref _selectedIntervalType, value); }
        }
        #endregion

        #region Titles and ranges
        public string OptionTemperatureTitle { get; }
        public string OptionStrengthTitle { get; }
        public string OptionGradientTitle { get; }
        public string StrengthUnit { get; }
        public string MinTempTitle { get; }
        public string MaxTempTitle { get; }
        public double MinimumTemperatureSlider { get; }
        public double MaximumTemperatureSlider { get; }
        public double MaximumStrengthSlider { get; }
        #endregion

        /// <summary>
        /// True when the form holds what the stored threshold holds, compared in the user's
        /// units as the form shows them; expectedHours is the form's expected time in hours. A
        /// missing threshold equals no form.
        /// </summary>
        public bool ValuesEqualTo(ParameterThreshold threshold, int expectedHours)
        {
            // A null threshold always gives false.
            if (threshold == null)
            {
                return false;
            }
            bool metric = AppSettingValues.GetUnit() != UnitType.Imperial;
            // Stored shape decides the options. Both temperature limits mean a range. An upper
            // limit without a lower one, or the stored gradient flag, means a gradient. Any
            // strength limit means a strength target. A range and a gradient both read
            // TempLimitUpper.
            bool storedTemperature = threshold.TempLimitLower != null && threshold.TempLimitUpper != null;
            bool storedGradient = threshold.TempLimitLower == null && threshold.TempLimitUpper != null || threshold.IsGradientThresholdSelected;
            bool storedStrength = threshold.StrengthLimit != null;

            // Names are compared after trimming, with null read as empty, so "  A " matches "A".
            if ((Name ?? string.Empty).Trim() != (threshold.Name ?? string.Empty).Trim()
                || IsTemperatureThresholdSelected != storedTemperature
                || IsStrengthThresholdSelected != storedStrength
                || IsGradientThresholdSelected != storedGradient)
            {
                return false;
            }

            // Values are checked only for selected options. Since the flags matched the stored
            // ones, a selected temperature option implies both limits are stored.
            if (IsTemperatureThresholdSelected
                && (!SameNumber(MinimumTemperature, Temperature(threshold.TempLimitLower, metric), 0)
                    || !SameNumber(MaximumTemperature, Temperature(threshold.TempLimitUpper, metric), 0)))
            {
                return false;
            }

            // A gradient is a difference, so it converts by ×9/5 without an offset: stored 20 °C
            // compares as 36 °F, to two decimals. If only the gradient flag is stored and
            // TempLimitUpper is null, the form's gradient must be blank to match.
            if (IsGradientThresholdSelected && !SameNumber(GradientThreshold, metric ? threshold.TempLimitUpper : threshold.TempLimitUpper * 9 / 5, 2))
            {
                return false;
            }

            if (IsStrengthThresholdSelected)
            {
                // StrengthLimit is not null here, because the strength flag matched
                // storedStrength.
                double? strength = metric ? threshold.StrengthLimit : Equation.ConvertMpaToPsi(threshold.StrengthLimit.Value);
                if (!SameNumber(SpecifiedStrength, strength, 0)
                    || !SameNumber(TargetStrengthPercent, threshold.TargetStrengthPercent, 2)
                    || expectedHours != (threshold.ExpectedHours ?? 0))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null for a missing limit, and °F when not metric.
        /// </summary>
        private static double? Temperature(double? celsius, bool metric)
        {
            if (celsius == null)
            {
                return null;
            }
            return metric ? celsius : Equation.ConvertCelsiusToFahrenheit(celsius.Value);
        }

        /// <summary>
        /// The text and the number are the same when the text reads as that number to the
        /// decimals the form shows it with; two missing values are the same too.
        /// </summary>
        private static bool SameNumber(string text, double? value, int decimals)
        {
            // Blank or whitespace text matches only a missing value.
            if (string.IsNullOrWhiteSpace(text))
            {
                return value == null;
            }
            // Text is parsed with the invariant culture, so a dot is the decimal separator.
            // Unparsable text, or a missing value against non-blank text, never matches.
            if (value == null || !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
            {
                return false;
            }
            // Both sides are rounded half away from zero. At 0 decimals, "35.4" and 35 match,
            // while "2.5" rounds to 3 and doesn't match 2.
            return System.Math.Round(number, decimals, System.MidpointRounding.AwayFromZero) == System.Math.Round(value.Value, decimals, System.MidpointRounding.AwayFromZero);
        }
    }
}
