/*
 * Backs a page that creates or edits one parameter threshold. A threshold has an optional
 * temperature range and an optional single limit, which is strength in the Strength and
 * Strength_and_Maturity apps and lower humidity in the others. The constructor fills the working
 * Entity, the text inputs, the titles and the checkbox states. Text setters parse input into
 * Entity as the user types, and checkbox setters clear or restore Entity's limits. SaveAsync
 * clears unchecked limits, validates with IsDataReady, writes under the database lock and
 * navigates back.
 */
using System;
using System.Windows.Input;
using Core.DAL;
using Core.DAL.DBModel;
using Core.UI.Views;
using Core.Utility;
using Core.Utility.Messages;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    /// <summary>
    /// Entity is the copy being edited and OriginalEntity the stored threshold; Update receives
    /// both, and the unsaved-changes check compares them.
    /// </summary>
    public class NewThresholdViewModel : DetailViewModelBase<ParameterThreshold>
    {
        /// <summary>
        /// Header text for the temperature option; SetAllHeaders picks the Celsius or Fahrenheit
        /// variant.
        /// </summary>
        private string _optionTemperatureTitle;
        private ICommand _optionTemperatureCheckCommand;

        private string _optionStrengthTitle;
        private ICommand _optionStrengthCheckCommand;

        /// <summary>
        /// Checkbox states; their setters also clear or restore the matching limits on Entity.
        /// </summary>
        private bool _isOptionTemperatureActive;
        private bool _isOptionStrengthActive;
        private string _buttonText;

        /// <summary>
        /// Optional parent list; when set, an edited threshold is applied to the sensor after a
        /// successful save.
        /// </summary>
        public ThresholdsViewModel ThresholdsVM { get; set; }

        /// <summary>
        /// Hold NaN until InitOptionTemperature copies a limit from OriginalEntity.
        /// </summary>
        private double _minimumTemperature = double.NaN;
        /// <summary>
        /// Raw text as last typed or as reformatted from Entity; IsDataReady tests these strings
        /// for emptiness.
        /// </summary>
        private string _minimumTemperatureInput = string.Empty;
        private double _maximumTemperature = double.NaN;
        private string _maximumTemperatureInput = string.Empty;

        /// <summary>
        /// Starts as NaN; InitOptionStrength sets it from OriginalEntity when the app's limit
        /// (strength or humidity) is present.
        /// </summary>
        public double _strengthOrHumidity = double.NaN;
        private string _strengthOrHumidityInput = string.Empty;

        public NewThresholdViewModel(ParameterThreshold threshold, Page page) : base(page)
        {
            if (threshold != null)
            {
                OriginalEntity = threshold;
                // Entity receives the stored values so edits can be compared with, and later
                // written over, OriginalEntity.
                VersusTool<ParameterThreshold, ParameterThreshold>.CopyPrimitiveFields(OriginalEntity, Entity);

                OpenPageFor = DetailPageOpenType.Edit;
                // Going through the setters stores the formatted text. Entity already holds these
                // values, so the parse finds no change and Entity is left as copied.
                MinimumTemperature = Entity.LocalTempLimitLowerString;
                MaximumTemperature = Entity.LocalTempLimitUpperString;
                // One input serves both apps: strength for the Strength variants, lower humidity
                // otherwise.
                StrengthOrHumidity = GlobalValues.App == AppType.Strength || GlobalValues.App == AppType.Strength_and_Maturity
                    ? Entity.LocalStrengthLimitString : Entity.HumidityLimitLowerString;

                InitializeToolBar(StringService.GetLocalizedString("new_threshold_title_edit"), false, false);
                ButtonText = StringService.GetLocalizedString("save_text");
            }
            else
            {
                // A new OriginalEntity with Entity's UUID gives the create path a baseline with no
                // limits, so InitOptions leaves the temperature box unchecked.
                OriginalEntity = new ParameterThreshold { UUID = Entity.UUID };

                OpenPageFor = DetailPageOpenType.Create;

                InitializeToolBar(StringService.GetLocalizedString("new_threshold_title_new"), false, false);
                ButtonText = StringService.GetLocalizedString("save_text");
            }

            // Must run after the inputs are filled, because InitOptions sets the checkbox
            // properties, and their setters re-parse the stored input text.
            SetAllHeaders();
            InitOptions();
        }

        /// <summary>
        /// In edit mode a demo threshold is shown for viewing only: a message naming it (code 12)
        /// is sent and true is returned. Create mode always returns false.
        /// </summary>
        protected override bool IsDemoOrReadOnly()
        {
            if (OpenPageFor == DetailPageOpenType.Edit && Entity.IsDemo)
            {
                MessagingCenter.Send<object, Message>(this, "message", new Message
                {
                    Text = string.Format(StringService.GetLocalizedString("all_template_msg_only_for_view"), Entity.Name),
                    Code = 12,
                    Type = MessageType.LongTime
                });
                return true;
            }

            return false;
        }

        /// <summary>
        /// Strength titles depend on the unit (MPa for metric, psi otherwise); in the other apps
        /// the title stays the humidity text set first.
        /// </summary>
        private void SetAllHeaders()
        {
            OptionStrengthTitle = StringService.GetLocalizedString("all_humidity_capital");
            if (AppSettingValues.GetUnit() == UnitType.Metric)
            {
                OptionTemperatureTitle = StringService.GetLocalizedString("all_temperature_c_capital");
                if (GlobalValues.App == AppType.Strength || GlobalValues.App == AppType.Strength_and_Maturity)
                    OptionStrengthTitle = StringService.GetLocalizedString("all_strength_mpa_capital");
            }
            else
            {
                OptionTemperatureTitle = StringService.GetLocalizedString("all_temperature_f_capital");
                if (GlobalValues.App == AppType.Strength || GlobalValues.App == AppType.Strength_and_Maturity)
                    OptionStrengthTitle = StringService.GetLocalizedString("all_strength_psi_capital");
            }
        }

        /// <summary>
        /// A temperature box is checked if either bound exists. The strength box is always set, so
        /// its setter runs even when false and then nulls the app's limit on Entity.
        /// </summary>
        private void InitOptions()
        {
            InitOptionTemperature();
            InitOptionStrength();

            if (OriginalEntity.LocalTempLimitLower != null ||
                OriginalEntity.LocalTempLimitUpper != null)
                IsOptionTemperatureActive = true;

            if (GlobalValues.App == AppType.Strength || GlobalValues.App == AppType.Strength_and_Maturity)
                IsOptionStrengthActive = OriginalEntity.LocalStrengthLimit != null;
            else
                IsOptionStrengthActive = OriginalEntity.HumidityLimitLower != null;
        }

        private void InitOptionTemperature()
        {
            // The command toggles the checkbox. Its can-execute test is CanEdit, so demo
            // thresholds cannot be toggled.
            OptionTemperatureCheckCommand = new Command(() =>
            {
                ToggleTemperatureCheck();
            }, () => {
                return CanEdit();
            });

            MinTempTextColor = Color.Blue;
            MaxTempTextColor = Color.Red;
            // Copies stored bounds as doubles; a missing bound leaves the field at NaN.
            if (OriginalEntity.TempLimitUpper != null)
                _maximumTemperature = (double)OriginalEntity.LocalTempLimitUpper;

            if (OriginalEntity.TempLimitLower != null)
                _minimumTemperature = (double)OriginalEntity.LocalTempLimitLower;
        }

        private void ToggleTemperatureCheck()
        {
            IsOptionTemperatureActive = !IsOptionTemperatureActive;
        }

        public string OptionTemperatureTitle
        {
            get => _optionTemperatureTitle;
            set
            {
                _optionTemperatureTitle = value;
                OnPropertyChanged(nameof(OptionTemperatureTitle));
            }
        }

        public ICommand OptionTemperatureCheckCommand
        {
            get => _optionTemperatureCheckCommand;
            set
            {
                _optionTemperatureCheckCommand = value;
                OnPropertyChanged(nameof(OptionTemperatureCheckCommand));
            }
        }

        /// <summary>
        /// The returned string converts implicitly to an ImageSource; the IsOptionTemperatureActive
        /// setter raises this property's change notice.
        /// </summary>
        public ImageSource OptionTemperatureCheckImage
        {
            get
            {
                if (IsOptionTemperatureActive)
                    return "all_checkboxcheckedwhiteicon.png";
                return "all_checkboxuncheckedwhiteicon.png";
            }
        }

        /// <summary>
        /// Unchecked options are drawn at half opacity.
        /// </summary>
        public double OptionTemperatureOpacity
        {
            get
            {
                if (IsOptionTemperatureActive)
                    return 1d;
                return 0.5;
            }
        }

        private Color _minTempTextColor;
        public Color MinTempTextColor
        {
            get => _minTempTextColor;
            set
            {
                _minTempTextColor = value;
                OnPropertyChanged(nameof(MinTempTextColor));
            }
        }

        private Color _maxTempTextColor;
        public Color MaxTempTextColor
        {
            get => _maxTempTextColor;
            set
            {
                _maxTempTextColor = value;
                OnPropertyChanged(nameof(MaxTempTextColor));
            }
        }

        /// <summary>
        /// Keeps whatever the user typed. Entity changes only when the text parses, invariant
        /// culture, so "12.5" means 12.5 on any device, and when the value differs from the current
        /// lower limit. The input is then replaced by Entity's formatted string. Empty or
        /// unparseable text leaves Entity's previous value in place.
        /// </summary>
        public string MinimumTemperature
        {
            get => _minimumTemperatureInput;
            set
            {
                _minimumTemperatureInput = value;

                double newValue = 0;
                if (value != null && double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out newValue))
                {
                    // On a nullable limit with no value, Equals returns false, so the first parsed
                    // number is always written.
                    if (!Entity.LocalTempLimitLower.Equals(newValue))
                    {
                        Entity.LocalTempLimitLower = newValue;
                        _minimumTemperatureInput = Entity.LocalTempLimitLowerString;

                        // Command availability can depend on the new value, so it is rechecked
                        // only after an actual change.
                        ReEvaluateExecutionOfCommands();
                    }
                }

                OnPropertyChanged(nameof(MinimumTemperature));
            }
        }

        /// <summary>
        /// Same parse-and-reformat rule as MinimumTemperature, applied to the upper bound.
        /// </summary>
        public string MaximumTemperature
        {
            get => _maximumTemperatureInput;
            set
            {
                _maximumTemperatureInput = value;

                double newValue = 0;
                if (value != null && double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out newValue))
                {
                    if (!Entity.LocalTempLimitUpper.Equals(newValue))
                    {
                        Entity.LocalTempLimitUpper = newValue;
                        _maximumTemperatureInput = Entity.LocalTempLimitUpperString;

                        ReEvaluateExecutionOfCommands();
                    }
                }

                OnPropertyChanged(nameof(MaximumTemperature));
            }
        }

        /// <summary>
        /// Writes to LocalStrengthLimit in the Strength apps and to HumidityLimitLower otherwise.
        /// Unlike the temperature setters, commands are rechecked after any successful parse,
        /// changed or not.
        /// </summary>
        public string StrengthOrHumidity
        {
            get => _strengthOrHumidityInput;
            set
            {
                _strengthOrHumidityInput = value;

                double newValue = 0;
                if (value != null && double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out newValue))
                {
                    if (GlobalValues.App == AppType.Strength || GlobalValues.App == AppType.Strength_and_Maturity)
                    {
                        if (!Entity.LocalStrengthLimit.Equals(newValue))
                        {
                            Entity.LocalStrengthLimit = newValue;
                            _strengthOrHumidityInput = Entity.LocalStrengthLimitString;
                        }
                    }
                    else
                    {
                        if (!Entity.HumidityLimitLower.Equals(newValue))
                        {
                            Entity.HumidityLimitLower = newValue;
                            _strengthOrHumidityInput = Entity.HumidityLimitLowerString;
                        }
                    }

                    ReEvaluateExecutionOfCommands();
                }

                OnPropertyChanged(nameof(StrengthOrHumidity));
            }
        }

        /// <summary>
        /// The toggle's can-execute test is CanEdit, the same as for temperature.
        /// </summary>
        private void InitOptionStrength()
        {
            OptionStrengthCheckCommand = new Command(() =>
            {
                IsOptionStrengthActive = !IsOptionStrengthActive;
            }, () => {
                return CanEdit();
            });

            if (GlobalValues.App == AppType.Strength || GlobalValues.App == AppType.Strength_and_Maturity)
            {
                if (OriginalEntity.StrengthLimit != null)
                {
                    _strengthOrHumidity = (double)OriginalEntity.LocalStrengthLimit;
                }
            }
            else
            {
                if (OriginalEntity.HumidityLimitLower != null)
                {
                    _strengthOrHumidity = (double)OriginalEntity.HumidityLimitLower;
                }
            }
        }

        public string OptionStrengthTitle
        {
            get => _optionStrengthTitle;
            set
            {
                _optionStrengthTitle = value;
                OnPropertyChanged(nameof(OptionStrengthTitle));
            }
        }

        public ICommand OptionStrengthCheckCommand
        {
            get => _optionStrengthCheckCommand;
            set
            {
                _optionStrengthCheckCommand = value;
                OnPropertyChanged(nameof(OptionStrengthCheckCommand));
            }
        }

        /// <summary>
        /// Unchecking nulls both stored bounds but keeps the typed text. Checking re-runs the text
        /// through the setters so Entity gets the values back. For example, type 25, uncheck, then
        /// check again: "25" is re-parsed and the lower limit is 25 again. If a bound is still null
        /// afterwards, its input is blanked.
        /// </summary>
        public bool IsOptionTemperatureActive
        {
            get => _isOptionTemperatureActive;
            set
            {
                _isOptionTemperatureActive = value;

                OnPropertyChanged(nameof(IsOptionTemperatureActive));
                OnPropertyChanged(nameof(OptionTemperatureCheckImage));
                OnPropertyChanged(nameof(OptionTemperatureOpacity));

                if (!value)
                {
                    Entity.TempLimitUpper = null;
                    Entity.TempLimitLower = null;
                }
                else
                {
                    MinimumTemperature = _minimumTemperatureInput;
                    MaximumTemperature = _maximumTemperatureInput;

                    if (Entity.LocalTempLimitLower == null)
                        MinimumTemperature = string.Empty;

                    if (Entity.LocalTempLimitUpper == null)
                        MaximumTemperature = string.Empty;
                }

                ReEvaluateExecutionOfCommands();
            }
        }

        /// <summary>
        /// Same pattern as the temperature checkbox: unchecking nulls only the limit used by the
        /// current app, and checking restores it from the kept text or blanks the input.
        /// </summary>
        public bool IsOptionStrengthActive
        {
            get => _isOptionStrengthActive;
            set
            {
                _isOptionStrengthActive = value;

                OnPropertyChanged(nameof(IsOptionStrengthActive));
                OnPropertyChanged(nameof(OptionStrengthCheckImage));
                OnPropertyChanged(nameof(OptionStrengthOpacity));

                if (!value)
                {
                    if (GlobalValues.App == AppType.Strength || GlobalValues.App == AppType.Strength_and_Maturity)
                        Entity.StrengthLimit = null;
                    else
                        Entity.HumidityLimitLower = null;
                }
                else
                {
                    StrengthOrHumidity = _strengthOrHumidityInput;

                    if (GlobalValues.App == AppType.Strength || GlobalValues.App == AppType.Strength_and_Maturity)
                    {
                        if (Entity.LocalStrengthLimit == null)
                            StrengthOrHumidity = string.Empty;
                    }
                    else
                    {
                        if (Entity.HumidityLimitLower == null)
                            StrengthOrHumidity = string.Empty;
                    }
                }

                ReEvaluateExecutionOfCommands();
            }
        }

        public ImageSource OptionStrengthCheckImage
        {
            get
            {
                if (IsOptionStrengthActive)
                    return "all_checkboxcheckedwhiteicon.png";
                return "all_checkboxuncheckedwhiteicon.png";
            }
        }

        public double OptionStrengthOpacity
        {
            get
            {
                if (IsOptionStrengthActive)
                    return 1d;
                return 0.5;
            }
        }

        /// <summary>
        /// Both create and edit modes set this to the localized save text.
        /// </summary>
        public string ButtonText
        {
            get => _buttonText;
            set
            {
                _buttonText = value;
                OnPropertyChanged(nameof(ButtonText));
            }
        }

        /// <summary>
        /// Demo thresholds are never editable, whatever the base class allows.
        /// </summary>
        public override bool CanEdit()
        {
            return !Entity.IsDemo && base.CanEdit();
        }

        /// <summary>
        /// Hides the keyboard first. When there are unsaved edits on an editable threshold, a
        /// confirm prompt is sent; accepting it sets the mode to View and navigates back without
        /// saving. Otherwise the base handling runs.
        /// </summary>
        public override async void BackButtonPressed(object obj)
        {
            ServiceLocator.GetService<IKeyboardHelper>().HideKeyboard();

            if (!Entity.IsDemo && CanEdit() && IsEntityValuesChanged())
            {
                MessagingCenter.Send<object, Message>(this, "message", new Message
                {
                    Type = MessageType.Confirm,
                    Text = StringService.GetLocalizedString("all_msg_unsaved"),
                    ConfirmAction = async arg =>
                    {
                        OpenPageFor = DetailPageOpenType.View;
                        ServiceLocator.GetService<INavigationService>().GoBack();
                    }
                });
            }
            else
            {
                base.BackButtonPressed(obj);
            }

        }

        /// <summary>
        /// Runs the add or update inside the shared DB lock; create mode adds Entity, and other
        /// modes update from Entity against OriginalEntity. Returns the DAL's success flag.
        /// </summary>
        public bool SaveData()
        {
            bool result = false;

            lock (ThreadResourceManager.DBLocker)
            {
                if (OpenPageFor == DetailPageOpenType.Create)
                {
                    result = DalServiceManager.Add(Entity);
                }
                else
                {
                    result = DalServiceManager.Update(Entity, OriginalEntity);
                }
            }

            return result;
        }

        /// <summary>
        /// Clears unchecked limits before validation so they are not saved. Validation failure or a
        /// failed write keeps the page open. On success the parent list is updated, but only for
        /// edits, and then navigation goes back.
        /// </summary>
        public override async System.Threading.Tasks.Task SaveAsync()
        {
            if (!IsOptionTemperatureActive)
            {
                Entity.TempLimitLower = null;
                Entity.TempLimitUpper = null;
            }
            if (!IsOptionStrengthActive)
            {
                Entity.StrengthLimit = null;
            }

            if (!await IsDataReady())
                return;

            if (SaveData())
            {
                if (OpenPageFor != DetailPageOpenType.Create && ThresholdsVM != null)
                {
                    ThresholdsVM.ApplyThresholdToSensor(Entity);
                }

                await ServiceLocator.GetService<INavigationService>().GoBack();
            }
        }


        public override void OnPageDisAppearing()
        {
            base.OnPageDisAppearing();
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure sends one long-lived message (codes
        /// 15 to 24) and returns false. At least one option must be checked.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> IsDataReady()
        {
            if (!IsOptionTemperatureActive && !IsOptionStrengthActive)
            {
                MessagingCenter.Send<object, Message>(this, "message", new Message
                {
                    Text = StringService.GetLocalizedString("new_threshold_warn_set_limit"),
                    Code = 15,
                    Type = MessageType.LongTime,
                });
                return false;
            }

            string msg = null;
            if (IsOptionTemperatureActive)
            {
                // Tests the raw input text, so only an empty string counts as missing here.
                if (_minimumTemperatureInput == string.Empty)
                {
                    MessagingCenter.Send<object, Message>(this, "message", new Message
                    {
                        Text = StringService.GetLocalizedString("new_threshold_warn_empty_minimumtemp"),
                        Code = 16,
                        Type = MessageType.LongTime,
                    });
                    return false;
                }
                if (_maximumTemperatureInput == string.Empty)
                {
                    MessagingCenter.Send<object, Message>(this, "message", new Message
                    {
                        Text = StringService.GetLocalizedString("new_threshold_warn_empty_maximumtemp"),
                        Code = 17,
                        Type = MessageType.LongTime,
                    });
                    return false;
                }
                // Tests the stored TempLimitLower, not the local-unit value. A value of -40 or
                // below is rejected; the message text follows the unit setting.
                if (Entity.TempLimitLower <= -40)
                {
                    msg = AppSettingValues.GetUnit() == UnitType.Metric ? StringService.GetLocalizedString("new_threshold_warn_Minimum_temperature_c") : StringService.GetLocalizedString("new_threshold_warn_Minimum_temperature_f");
                    MessagingCenter.Send<object, Message>(this, "message", new Message
                    {
                        Text = msg,
                        Code = 18,
                        Type = MessageType.LongTime,
                    });
                    return false;
                }
                // A stored upper limit above 80 is rejected; exactly 80 passes.
                if (Entity.TempLimitUpper > 80)
                {
                    msg = AppSettingValues.GetUnit() == UnitType.Metric ? StringService.GetLocalizedString("new_threshold_warn_Maximum_temperature_c") : StringService.GetLocalizedString("new_threshold_warn_Maximum_temperature_f");
                    MessagingCenter.Send<object, Message>(this, "message", new Message
                    {
                        Text = msg,
                        Code = 19,
                        Type = MessageType.LongTime,
                    });
                    return false;
                }
                // Lower must be strictly below upper: 20 and 20 is rejected, 20 and 21 passes.
                if (Entity.TempLimitLower >= Entity.TempLimitUpper)
                {
                    MessagingCenter.Send<object, Message>(this, "message", new Message
                    {
                        Text = StringService.GetLocalizedString("new_threshold_warn_Maximum_lessOrequal_Minimum_temperature_c"),
                        Code = 20,
                        Type = MessageType.LongTime,
                    });
                    return false;
                }
            }
            if (IsOptionStrengthActive)
            {
                if (_strengthOrHumidityInput == string.Empty)
                {
                    msg = GlobalValues.App == AppType.Strength || GlobalValues.App == AppType.Strength_and_Maturity ? StringService.GetLocalizedString("new_threshold_warn_empty_strength") : StringService.GetLocalizedString("new_threshold_warn_empty_humidity");
                    MessagingCenter.Send<object, Message>(this, "message", new Message
                    {
                        Text = msg,
                        Code = 21,
                        Type = MessageType.LongTime,
                    });
                    return false;
                }
                if (GlobalValues.App == AppType.Strength || GlobalValues.App == AppType.Strength_and_Maturity)
                {
                    if (AppSettingValues.GetUnit() == UnitType.Metric)
                    {
                        // Math.Round uses banker's rounding here, so 100.5 rounds to 100 and
                        // passes, while 100.6 rounds to 101 and fails. Negative and missing values
                        // fail.
                        if (Entity.LocalStrengthLimit == null || Entity.LocalStrengthLimit < 0 || Math.Round((double)Entity.LocalStrengthLimit) > 100)
                        {
                            msg = StringService.GetLocalizedString("new_threshold_warn_strength_invalid_mpa");
                            MessagingCenter.Send<object, Message>(this, "message", new Message
                            {
                                Text = msg,
                                Code = 22,
                                Type = MessageType.LongTime,
                            });
                            return false;
                        }
                    }
                    else if (AppSettingValues.GetUnit() == UnitType.Imperial)
                    {
                        // The imperial range is 0 to 14504 psi inclusive.
                        if (Entity.LocalStrengthLimit < 0 || Entity.LocalStrengthLimit > 14504)
                        {
                            msg = StringService.GetLocalizedString("new_threshold_warn_strength_invalid_psi");
                            MessagingCenter.Send<object, Message>(this, "message", new Message
                            {
                                Text = msg,
                                Code = 23,
                                Type = MessageType.LongTime,
                            });
                            return false;
                        }
                    }
                }
                else
                {
                    // Humidity uses the same rule as metric strength: a non-null value that is not
                    // negative and rounds to 100 or less.
                    if (Entity.HumidityLimitLower == null || Entity.HumidityLimitLower < 0 || Math.Round((double)Entity.HumidityLimitLower) > 100)
                    {
                        msg = StringService.GetLocalizedString("new_threshold_warn_humidity_invalid");
                        MessagingCenter.Send<object, Message>(this, "message", new Message
                        {
                            Text = msg,
                            Code = 24,
                            Type = MessageType.LongTime,
                        });
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
