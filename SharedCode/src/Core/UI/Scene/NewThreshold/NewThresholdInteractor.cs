/*
 * Runs a screen that creates or edits a ParameterThreshold, which holds a temperature band, a
 * strength target or a gradient limit. LoadThreshold picks create or edit mode by whether
 * Threshold is set, and in edit mode PopulateForm copies the stored values into the presenter's
 * form fields. Stored values are metric (Celsius, MPa) and are converted to the user's unit for
 * display. While WatchFormUpdate is active, every form property change re-evaluates whether Save
 * may be enabled. Save validates the form, posting each failure through MessagingCenter, converts
 * values back to metric, writes them through the DAL under ThreadResourceManager.DBLocker, then
 * routes back and broadcasts "i_update_data". Presenter must be set before LoadThreshold, and
 * LoadThreshold must run before the calculation and toggle methods, because they dereference the
 * cached Form.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Messages;
using Core.Utility.Services;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace Core.UI.Scene.NewThreshold
{
    /// <summary>
    /// The interactor keeps the state and rules for the screen. Presenter receives every display
    /// call, Router handles navigation back, and the ObservableObject base lets observers watch
    /// CreatedThreshold.
    /// </summary>
    public class NewThresholdInteractor : ObservableObject, NewThresholdBusinessLogic, IDetailInteractor, NewThresholdDataStore
    {
        /// <summary>
        /// Cached reference to the presenter's ThresholdFormFields. LoadThreshold, ValidateFields
        /// and ValidateName refresh it, and every other method reads whatever was last cached, so
        /// it is null until one of those has run.
        /// </summary>
        private ThresholdFormFields Form { get; set; }
        /// <summary>
        /// Last target strength computed by CalculateExpectedStrength. It is kept as a string so it
        /// can be compared directly with the form's TargetStrength text.
        /// </summary>
        private string _targetStrength;
        /// <summary>
        /// Last percentage computed by CalculateTargetPercentage. It keeps its previous value when
        /// the inputs are incomplete, because that method only overwrites it when both strengths
        /// are present.
        /// </summary>
        private string _targetStrengthPercentage;
        private bool _isFromCreateGradientPage;
        /// <summary>
        /// Backing field for CreatedThreshold. It is set only after a successful create in Save.
        /// </summary>
        private ParameterThreshold _createdThreshold;

        /// <summary>
        /// Starts as Create, but LoadThreshold resets it from Threshold, so its value matters only
        /// for calls made before loading or for callers that set it explicitly.
        /// </summary>
        public OpenType OpenFor { get; set; } = OpenType.Create;
        /// <summary>
        /// The threshold being edited, or null when creating a new one. Save in edit mode changes
        /// this object in place and then writes it back.
        /// </summary>
        public ParameterThreshold Threshold { get; set; }

        public bool IsFromCreateGradientPage
        {
            get => _isFromCreateGradientPage;
            set => _isFromCreateGradientPage = value;
        }

        public NewThresholdDisplayLogic Presenter { get; set; }
        public NewThresholdRoutingLogic Router { get; set; }

        /// <summary>
        /// Create mode shows the localized "new" title and edit mode shows the threshold's own
        /// name. For any other mode, or an empty name, the string stays empty and no title is sent.
        /// In edit mode Threshold must be non-null.
        /// </summary>
        public void UpdateTitle()
        {
            string actionTypeTitle = string.Empty;
            if (OpenFor == OpenType.Create)
            {
                actionTypeTitle = StringService.GetLocalizedString("new_threshold_title_new");
            }
            else if (OpenFor == OpenType.Edit)
            {
                actionTypeTitle = Threshold.Name;
            }
            if (!string.IsNullOrEmpty(actionTypeTitle))
            {
                Presenter?.DisplayTitle(actionTypeTitle, false);
            }
        }

        /// <summary>
        /// Shows the signed-in account's company name as subtitle, and skips the call when the name
        /// is null or empty.
        /// </summary>
        public void UpdateSubtitle()
        {
            string companyTitle = Authentication.Model.Account.Current.CompanyName;
            if (!string.IsNullOrEmpty(companyTitle))
            {
                Presenter?.DisplaySubtitle(companyTitle, false);
            }
        }

        /// <summary>
        /// The button always starts disabled, so the user must make a valid change (see
        /// CheckAbleToSave) before saving. Both modes currently use the same "save_text" label, and
        /// any other mode sends an empty label.
        /// </summary>
        public void UpdateBottomButton()
        {
            Presenter?.SetButtomButtonEnable(false);
            string actionTypeTitle = string.Empty;

            if (OpenFor == OpenType.Create)
            {
                actionTypeTitle = StringService.GetLocalizedString("save_text");
            }
            else if (OpenFor == OpenType.Edit)
            {
                actionTypeTitle = StringService.GetLocalizedString("save_text");
            }
            Presenter?.DisplayButtonText(actionTypeTitle);
        }

        /// <summary>
        /// Subscribes CheckAbleToSave to the form's change notifications. Pair it with
        /// UnWatchFormUpdate on the same presenter form, or the handler stays attached. Presenter
        /// must be non-null here.
        /// </summary>
        public void WatchFormUpdate()
        {
            Presenter.ThresholdFormFields.PropertyChanged += CheckAbleToSave;
        }

        public void UnWatchFormUpdate()
        {
            Presenter.ThresholdFormFields.PropertyChanged -= CheckAbleToSave;
        }

        public void ChangeOptionalSettingsVisible()
        {

        }

        /// <summary>
        /// Entry point for filling the screen. Caching Form first is required because PopulateForm
        /// and the later calculations read it. A null Threshold means create mode, and the form is
        /// cleared through DisplayThresholdInForm(null).
        /// </summary>
        public void LoadThreshold()
        {
            Form = Presenter?.ThresholdFormFields;
            if (Threshold == null)
            {
                OpenFor = OpenType.Create;
                Presenter?.DisplayTitle(StringService.GetLocalizedString("new_threshold_title_new"), false);
                Presenter?.DisplayButtonText(StringService.GetLocalizedString("save_text"));
                Presenter?.DisplayThresholdInForm(null);
            }
            else
            {
                OpenFor = OpenType.Edit;
                Presenter?.DisplayTitle(Threshold.Name, false);
                Presenter?.DisplayButtonText(StringService.GetLocalizedString("save_text"));
                PopulateForm();
            }
        }

        /// <summary>
        /// Maps the stored threshold onto the form in three independent blocks: temperature,
        /// strength and gradient. Each block either fills its fields and redisplays the form, or
        /// asks the presenter to load initial values for that section. Values are formatted with
        /// "F0" (no decimals) except the gradient, which uses "F2".
        /// </summary>
        private void PopulateForm()
        {
            Form.Name = Threshold.Name;
            // Demo thresholds, and users without edit permission, get a read-only form.
            // ValidateFields and the Update*Values methods also honour this.
            Form.IsEditable = !Threshold.IsDemo && Account.Current.HasEditPermission;
            // Temperature is treated as selected only when both bounds exist. A gradient is stored
            // with just the upper bound, so it never lights up the temperature section.
            Form.IsTemperatureThresholdSelected = Threshold.TempLimitLower != null && Threshold.TempLimitUpper != null;
            Form.IsStrengthThresholdSelected = Threshold.StrengthLimit != null;
            // A null lower bound with a non-null upper bound is how a gradient is stored (see
            // Save), so that shape forces the gradient flag on. Otherwise the stored flag is used.
            Form.IsGradientThresholdSelected = Threshold.TempLimitLower == null && Threshold.TempLimitUpper != null ? true : Threshold.IsGradientThresholdSelected;
            if (Form.IsTemperatureThresholdSelected)
            {
                if (Threshold.TempLimitLower != null)
                {
                    // Limits are stored in Celsius. Only the Imperial unit converts them, so any
                    // other unit setting shows the raw Celsius value.
                    Form.MinimumTemperature = AppSettingValues.GetUnit() != UnitType.Imperial
                        ? Threshold.TempLimitLower.Value.ToString("F0")
                        : Equation.ConvertCelsiusToFahrenheit(Threshold.TempLimitLower.Value)?.ToString("F0");
                }

                if (Threshold.TempLimitUpper != null)
                {
                    Form.MaximumTemperature = AppSettingValues.GetUnit() != UnitType.Imperial
                        ? Threshold.TempLimitUpper.Value.ToString("F0")
                        : Equation.ConvertCelsiusToFahrenheit(Threshold.TempLimitUpper.Value)?.ToString("F0");
                }

                Presenter?.DisplayThresholdInForm(Form);
            }
            else
            {
                Presenter.LoadTemperatureInitialValues();
            }
            if (Form.IsStrengthThresholdSelected)
            {
                // Strength fields are filled only when a target percent was stored. A strength
                // limit without a percent leaves the section selected but empty.
                if (Threshold.TargetStrengthPercent != null)
                {
                    Form.TargetStrengthPercent = Threshold.TargetStrengthPercent.ToString();
                    if (Threshold.StrengthLimit != null)
                    {
                        // Strength is stored in MPa and shown in psi when the unit is Imperial.
                        Form.SpecifiedStrength = AppSettingValues.GetUnit() != UnitType.Imperial
                            ? Threshold.StrengthLimit.Value.ToString("F0")
                            : Equation.ConvertMpaToPsi(Threshold.StrengthLimit.Value)?.ToString("F0");
                    }

                    Form.ExpectedTime = Threshold.ExpectedHours != null ? Threshold.ExpectedHours.Value : 0;
                    // The stored time is in hours, so the form shows it in hours.
                    Form.SelectedIntervalType = Form.IntervalType[1];
                    // Derives the target strength from the specified strength and percent just put
                    // on the form. This uses Form.SpecifiedStrength, so it must run after that
                    // field is set.
                    CalculateExpectedStrength();
                }
                Presenter?.DisplayThresholdInForm(Form);
            }
            else
            {
                Presenter?.LoadStrengthInitialValues();
            }

            if (Form.IsGradientThresholdSelected)
            {
                if (Threshold.TempLimitUpper != null)
                {
                    // A gradient is a rate of change, so the Imperial conversion scales by 9/5
                    // with no 32 offset. A stored 10 displays as "18.00". Save reverses this with
                    // 5/9.
                    Form.GradientThreshold = AppSettingValues.GetUnit() != UnitType.Imperial
                        ? Threshold.TempLimitUpper.Value.ToString("F2")
                        : (Threshold.TempLimitUpper.Value * 9 / 5).ToString("F2");
                }

                Presenter?.DisplayThresholdInForm(Form);
            }
            else
            {
                Presenter?.LoadGradientThresholdInitialValues();
            }
        }

        /// <summary>
        /// Handler attached by WatchFormUpdate. Any property change re-runs the full ValidateFields
        /// check and sets the Save button state from the result.
        /// </summary>
        private void CheckAbleToSave(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Presenter?.SetButtomButtonEnable(ValidateFields());
        }

        /// <summary>
        /// Derives the percent from the specified and target strengths, truncating toward zero. For
        /// example, specified 30 and target 22.5 give 22.5 * 100 / 30 = 75, shown as "75". A "-" in
        /// either field counts as missing input and leaves the previous percentage unchanged.
        /// Parsing uses the invariant culture, so the form text must use '.' decimals.
        /// </summary>
        public void CalculateTargetPercentage()
        {
            if (!(string.IsNullOrEmpty(Form.SpecifiedStrength) || Form.SpecifiedStrength.Equals("-") || string.IsNullOrEmpty(Form.TargetStrength) || Form.TargetStrength.Equals("-")))
            {
                var convertedSpecifiedStrength = double.Parse(Form.SpecifiedStrength, CultureInfo.InvariantCulture);
                var convertedTargetStrength = double.Parse(Form.TargetStrength, CultureInfo.InvariantCulture);
                if (convertedSpecifiedStrength > 0 && convertedTargetStrength > 0)
                {
                    _targetStrengthPercentage = ((int)(convertedTargetStrength * 100 / convertedSpecifiedStrength)).ToString();
                }
                else
                {
                    // If either strength is zero or negative, the percent falls back to "1"
                    // instead of dividing by a non-positive value.
                    _targetStrengthPercentage = "1";
                }
            }

            // When the form already shows the computed value, the display call is skipped, so the
            // presenter is not handed a value it already holds. An empty or null value is always
            // pushed.
            if (!string.IsNullOrEmpty(_targetStrengthPercentage) &&
                _targetStrengthPercentage.Equals(Presenter.ThresholdFormFields.TargetStrengthPercent))
            {
                return;
            }
            Presenter.DisplayTargetStrengthPercent(_targetStrengthPercentage);
        }

        /// <summary>
        /// Inverse of CalculateTargetPercentage. It needs the specified strength and percent, and
        /// the target strength itself does not have to be present.
        /// </summary>
        public void CalculateExpectedStrength()
        {
            if (!(string.IsNullOrEmpty(Form.SpecifiedStrength) || Form.SpecifiedStrength.Equals("-") || string.IsNullOrEmpty(Form.TargetStrengthPercent)))
            {
                var convertedSpecifiedStrength = double.Parse(Form.SpecifiedStrength, CultureInfo.InvariantCulture);
                var convertedTargetStrengthPercent = double.Parse(Form.TargetStrengthPercent, CultureInfo.InvariantCulture);
                // The product is truncated to int before the integer division by 100, so the
                // result is always whole. For example, specified 35 and percent 75 give 2625, then
                // 2625 / 100 = 26, and the form shows "26".
                _targetStrength = (int)(convertedSpecifiedStrength * convertedTargetStrengthPercent) / 100 + "";
            }
            else
            {
                _targetStrength = "";
            }

            // Same skip-if-unchanged rule as the percentage. Because missing input yields "", an
            // already empty TargetStrength is left alone.
            if (_targetStrength.Equals(Presenter.ThresholdFormFields.TargetStrength))
            {
                return;
            }
            Presenter.DisplayExpectedStrength(_targetStrength);
        }

        /// <summary>
        /// Decides whether Save is allowed. The user needs edit permission, the form must be
        /// editable and the name non-blank, and the form must differ from the stored Threshold.
        /// Validation of the limit values happens separately, in ValidateThresholdValues during
        /// Save.
        /// </summary>
        private bool ValidateFields()
        {
            if (!Account.Current.HasEditPermission)
            {
                return false;
            }
            Form = Presenter?.ThresholdFormFields;
            // A null form counts as editable here. ValidateName then returns false for it, which
            // keeps ValuesEqualTo from being called on null.
            if (!(Form?.IsEditable ?? true))
            {
                return false;
            }

            // ValuesEqualTo gets the expected time converted to hours, so a change of interval
            // unit alone does not count as a change. In create mode Threshold is null, so whether
            // the button enables depends on how ValuesEqualTo treats null.
            return ValidateName() && !Form.ValuesEqualTo(Threshold, CalculateHours());
        }

        private bool ValidateName()
        {
            Form = Presenter?.ThresholdFormFields;
            // A null name, or one that is only whitespace, fails.
            return !(Form?.Name == null || Form.Name.Trim().Length <= 0);
        }

        /// <summary>
        /// Checks the values in a fixed order and stops at the first failure. Each failure posts
        /// one localized Failure message on the "message" channel with its own code, and the method
        /// then returns false. Several checks share code 16, and the gradient and strength-ordering
        /// checks share code 43.
        /// </summary>
        private bool ValidateThresholdValues()
        {
            // At least one of the three threshold kinds must be selected.
            if (!Form.IsTemperatureThresholdSelected && !Form.IsStrengthThresholdSelected && !Form.IsGradientThresholdSelected)
            {
                MessagingCenter.Send<object, Message>(this, "message", new Message()
                {
                    Text = StringService.GetLocalizedString("new_threshold_warn_set_limit"),
                    Code = 15,
                    Type = MessageType.Failure
                });
                return false;
            }

            if (Form.IsTemperatureThresholdSelected)
            {
                if (string.IsNullOrEmpty(Form.MinimumTemperature))
                {
                    MessagingCenter.Send<object, Message>(this, "message", new Message()
                    {
                        Text = StringService.GetLocalizedString("new_threshold_warn_empty_minimumtemp"),
                        Code = 16,
                        Type = MessageType.Failure
                    });
                    return false;
                }
                else if (string.IsNullOrEmpty(Form.MaximumTemperature))
                {
                    MessagingCenter.Send<object, Message>(this, "message", new Message()
                    {
                        Text = StringService.GetLocalizedString("new_threshold_warn_empty_maximumtemp"),
                        Code = 17,
                        Type = MessageType.Failure
                    });
                    return false;
                }
                else
                {
                    // Bounds depend on the unit: -40 to 80 for Metric and -40 to 176 for Imperial.
                    // Any other unit leaves both bounds at 0.
                    var min = 0;
                    var max = 0;
                    if (AppSettingValues.GetUnit() == UnitType.Metric)
                    {
                        min = -40;
                        max = 80;
                    }
                    else if (AppSettingValues.GetUnit() == UnitType.Imperial)
                    {
                        min = -40;
                        max = 176;
                    }

                    string errorMessage;
                    // The minimum must be strictly above the lower bound, so exactly -40 is
                    // rejected. The maximum may equal the upper bound. These parses use the
                    // current culture, unlike the strength parses below.
                    if (double.Parse(Form.MinimumTemperature) <= min)
                    {
                        errorMessage = AppSettingValues.GetUnit() == UnitType.Metric ? StringService.GetLocalizedString("new_threshold_warn_Minimum_temperature_c") : StringService.GetLocalizedString("new_threshold_warn_Minimum_temperature_f");
                        MessagingCenter.Send<object, Message>(this, "message", new Message()
                        {
                            Text = errorMessage,
                            Code = 18,
                            Type = MessageType.Failure
                        });
                        return false;
                    }
                    else if (double.Parse(Form.MaximumTemperature) > max)
                    {
                        errorMessage = AppSettingValues.GetUnit() == UnitType.Metric ? StringService.GetLocalizedString("new_threshold_warn_Maximum_temperature_c") : StringService.GetLocalizedString("new_threshold_warn_Maximum_temperature_f");
                        MessagingCenter.Send<object, Message>(this, "message", new Message()
                        {
                            Text = errorMessage,
                            Code = 19,
                            Type = MessageType.Failure
                        });
                        return false;
                    }
                    else if (double.Parse(Form.MinimumTemperature) >= double.Parse(Form.MaximumTemperature))
                    {
                        MessagingCenter.Send<object, Message>(this, "message",
                            new Message()
                            {
                                Text = StringService.GetLocalizedString("new_threshold_warn_Maximum_lessOrequal_Minimum_temperature_c"),
                                Code = 20,
                                Type = MessageType.Failure
                            });
                        return false;
                    }
                }
            }

            if (Form.IsGradientThresholdSelected)
            {
                if (string.IsNullOrEmpty(Form.GradientThreshold))
                {
                    MessagingCenter.Send<object, Message>(this, "message", new Message()
                    {
                        Text = StringService.GetLocalizedString("new_threshold_warn_empty_gradientthreshold"),
                        Code = 16,
                        Type = MessageType.Failure
                    });
                    return false;
                }
                else
                {
                    // A gradient must be at least 1 and at most 80 (Metric) or 176 (Imperial).
                    // Here 1 itself is accepted, unlike the exclusive temperature minimum.
                    var min = 1;
                    var max = 0;
                    if (AppSettingValues.GetUnit() == UnitType.Metric)
                    {
                        max = 80;
                    }
                    else if (AppSettingValues.GetUnit() == UnitType.Imperial)
                    {
                        max = 176;
                    }

                    string errorMessage;
                    if (double.Parse(Form.GradientThreshold) < min)
                    {
                        errorMessage = StringService.GetLocalizedString("new_threshold_warn_gradient_threshold");
                        MessagingCenter.Send<object, Message>(this, "message", new Message()
                        {
                            Text = errorMessage,
                            Code = 43,
                            Type = MessageType.Failure
                        });
                        return false;
                    }
                    else if (double.Parse(Form.GradientThreshold) > max)
                    {
                        errorMessage = AppSettingValues.GetUnit() == UnitType.Metric ? StringService.GetLocalizedString("new_threshold_warn_Maximum_gradient_c") : StringService.GetLocalizedString("new_threshold_warn_Maximum_gradient_f");

                        MessagingCenter.Send<object, Message>(this, "message", new Message()
                        {
                            Text = errorMessage,
                            Code = 43,
                            Type = MessageType.Failure
                        });
                        return false;
                    }
                }
            }

            if (Form.IsStrengthThresholdSelected)
            {
                // "-" counts as empty, because a lone minus sign is what the field holds while a
                // negative number is being typed and it cannot be parsed.
                if (string.IsNullOrEmpty(Form.SpecifiedStrength) || Form.SpecifiedStrength.Equals("-"))
                {
                    MessagingCenter.Send<object, Message>(this, "message", new Message()
                    {
                        Text = StringService.GetLocalizedString("new_threshold_warn_empty_strength"),
                        Code = 16,
                        Type = MessageType.Failure
                    });
                    return false;
                }
                else if (string.IsNullOrEmpty(Form.TargetStrength) || Form.TargetStrength.Equals("-"))
                {
                    MessagingCenter.Send<object, Message>(this, "message", new Message()
                    {
                        Text = StringService.GetLocalizedString("new_threshold_warn_empty_target_strength"),
                        Code = 16,
                        Type = MessageType.Failure
                    });
                    return false;
                }
                else if (string.IsNullOrEmpty(Form.TargetStrengthPercent))
                {
                    MessagingCenter.Send<object, Message>(this, "message", new Message()
                    {
                        Text = StringService.GetLocalizedString("new_threshold_warn_empty_target_strength_percent"),
                        Code = 16,
                        Type = MessageType.Failure
                    });
                    return false;
                }
                else if (string.IsNullOrEmpty(Form.TargetStrength))
                {
                    MessagingCenter.Send<object, Message>(this, "message", new Message()
                    {
                        Text = StringService.GetLocalizedString("new_threshold_warn_empty_target_strength"),
                        Code = 16,
                        Type = MessageType.Failure
                    });
                    return false;
                }
                else if (string.IsNullOrEmpty(Form.TargetStrengthPercent))
                {
                    MessagingCenter.Send<object, Message>(this, "message", new Message()
                    {
                        Text = StringService.GetLocalizedString("new_threshold_warn_empty_target_strength_percent"),
                        Code = 16,
                        Type = MessageType.Failure
                    });
                    return false;
                }
                else
                {
                    string errorMessage;
                    if (AppSettingValues.GetUnit() == UnitType.Metric)
                    {
                        var spStrength = double.Parse(Form.SpecifiedStrength, CultureInfo.InvariantCulture);
                        // Metric strength is rounded before the upper check, so 100.4 passes and
                        // 100.5 fails. The Imperial branch compares the unrounded value.
                        if (spStrength < 0 || Math.Round(spStrength) > 100)
                        {
                            errorMessage = StringService.GetLocalizedString("new_threshold_warn_strength_invalid_mpa");
                            MessagingCenter.Send<object, Message>(this, "message", new Message()
                            {
                                Text = errorMessage,
                                Code = 22,
                                Type = MessageType.Failure
                            });
                            return false;
                        }
                    }
                    else if (AppSettingValues.GetUnit() == UnitType.Imperial)
                    {
                        var spStrength = double.Parse(Form.SpecifiedStrength, CultureInfo.InvariantCulture);
                        if (spStrength < 0 || spStrength > 14504)
                        {
                            errorMessage = StringService.GetLocalizedString("new_threshold_warn_strength_invalid_psi");
                            MessagingCenter.Send<object, Message>(this, "message", new Message()
                            {
                                Text = errorMessage,
                                Code = 23,
                                Type = MessageType.Failure
                            });
                            return false;
                        }
                    }
                    {
                        // Runs for every unit: the target strength may not exceed the specified
                        // strength.
                        if (double.Parse(Form.TargetStrength, CultureInfo.InvariantCulture) > double.Parse(Form.SpecifiedStrength, CultureInfo.InvariantCulture))
                        {
                            MessagingCenter.Send<object, Message>(this, "message",
                                new Message()
                                {
                                    Text = StringService.GetLocalizedString("new_threshold_warn_Maximum_lessOrequal_Minimum_strength"),
                                    Code = 43,
                                    Type = MessageType.Failure
                                });
                            return false;
                        }

                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Raises PropertyChanged after each assignment, so observers learn of a newly created
        /// threshold.
        /// </summary>
        public ParameterThreshold CreatedThreshold
        {
            get => _createdThreshold;
            set
            {
                _createdThreshold = value;
                OnPropertyChanged(nameof(CreatedThreshold));
            }
        }

        /// <summary>
        /// Validates the form and then creates or updates in the database. Early returns for a
        /// double tap, a missing form or failed validation show no failure message, because
        /// validation posts its own. Any other path that ends without success, including an OpenFor
        /// that is neither Create nor Edit, shows the generic save failure.
        /// </summary>
        public void Save()
        {
            // Drops the call when MultipleTapReceiver reports a repeated tap.
            if (MultipleTapReceiver.IsMultipleTap)
            {
                return;
            }
            var model = Presenter?.ThresholdFormFields;
            if (model == null)
            {
                return;
            }
            var success = false;
            if (!ValidateThresholdValues())
            {
                return;
            }
            if (OpenFor == OpenType.Create)
            {
                // All database work runs under the shared DBLocker. CreateThreshold takes the same
                // lock again, which C# lock permits on the same thread.
                lock (ThreadResourceManager.DBLocker)
                {
                    ParameterThreshold threshold = new ParameterThreshold();

                    // Fields are copied from the form model first. The converted limit values
                    // below then overwrite whatever the copy put into those properties.
                    VersusTool<ThresholdFormFields, ParameterThreshold>.CopyPrimitiveFields(model, threshold);

                    if (Form.IsTemperatureThresholdSelected)
                    {
                        // Form temperatures are in the display unit and are stored in Celsius, so
                        // Fahrenheit input is converted only under Imperial.
                        threshold.TempLimitLower = AppSettingValues.GetUnit() == UnitType.Imperial
                            ? Equation.ConvertFahrenheitToCelsius(double.Parse(Form.MinimumTemperature, CultureInfo.InvariantCulture))
                            : double.Parse(Form.MinimumTemperature, CultureInfo.InvariantCulture);
                        threshold.TempLimitUpper = AppSettingValues.GetUnit() == UnitType.Imperial
                            ? Equation.ConvertFahrenheitToCelsius(double.Parse(Form.MaximumTemperature, CultureInfo.InvariantCulture))
                            : double.Parse(Form.MaximumTemperature, CultureInfo.InvariantCulture);
                        // Choosing temperature clears the gradient flag on the new object, so the
                        // gradient block below is skipped for it.
                        threshold.IsGradientThresholdSelected = false;
                    }
                    else
                    {
                        threshold.TempLimitLower = null;
                        threshold.TempLimitUpper = null;
                    }
                    threshold.IsTemperatureSelected = Form.IsTemperatureThresholdSelected;

                    if (Form.IsStrengthThresholdSelected)
                    {
                        threshold.StrengthLimit = AppSettingValues.GetUnit() == UnitType.Imperial
                            ? Equation.ConvertPsiToMpa(double.Parse(Form.SpecifiedStrength, CultureInfo.InvariantCulture))
                            : double.Parse(Form.SpecifiedStrength, CultureInfo.InvariantCulture);

                        threshold.ExpectedHours = CalculateHours();
                        // A missing percent is stored as 75.
                        threshold.TargetStrengthPercent = Form.TargetStrengthPercent != null ? (int)double.Parse(Form.TargetStrengthPercent, CultureInfo.InvariantCulture) : 75;
                        threshold.IsGradientThresholdSelected = false;
                    }
                    else
                    {
                        threshold.StrengthLimit = null;
                        threshold.TargetStrengthPercent = null;
                        threshold.ExpectedHours = null;
                    }

                    threshold.IsStrengthSelected = Form.IsStrengthThresholdSelected;

                    // This reads the flag on the new object, as left by the field copy and the two
                    // blocks above, not Form directly. When set, the gradient goes into
                    // TempLimitUpper with a null lower bound, and the strength and temperature
                    // data are cleared.
                    if (threshold.IsGradientThresholdSelected)
                    {
                        threshold.TempLimitLower = null;
                        // Reverses PopulateForm's 9/5 scaling. An Imperial gradient of 18 is
                        // stored as 10.
                        threshold.TempLimitUpper = AppSettingValues.GetUnit() == UnitType.Imperial
                            ? double.Parse(Form.GradientThreshold, CultureInfo.InvariantCulture) * 5 / 9
                            : double.Parse(Form.GradientThreshold, CultureInfo.InvariantCulture);

                        threshold.StrengthLimit = null;
                        threshold.ExpectedHours = null;
                        threshold.TargetStrengthPercent = null;
                        threshold.IsTemperatureSelected = false;
                        threshold.IsStrengthSelected = false;
                    }

                    threshold.IsGradientThresholdSelected = Form.IsGradientThresholdSelected;

                    // The new threshold is published through CreatedThreshold, and "i_update_data"
                    // is sent, only after the Add succeeds.
                    success = CreateThreshold(threshold);
                    if (success)
                    {
                        Router?.RouteBack();
                        CreatedThreshold = threshold;
                        MessagingCenter.Send<object, object>(this, "i_update_data", null);
                    }
                }
            }
            else if (OpenFor == OpenType.Edit)
            {
                lock (ThreadResourceManager.DBLocker)
                {
                    // A first Update without commit must succeed before the form values are
                    // applied. Only then are the changes written with a committing Update.
                    if (UpdateThreshold(Threshold, false))
                    {
                        VersusTool<ThresholdFormFields, ParameterThreshold>.CopyPrimitiveFields(model, Threshold);

                        if (Form.IsTemperatureThresholdSelected)
                        {
                            Threshold.TempLimitLower = AppSettingValues.GetUnit() == UnitType.Imperial ?
                                Equation.ConvertFahrenheitToCelsius(double.Parse(Form.MinimumTemperature, CultureInfo.InvariantCulture)) :
                                double.Parse(Form.MinimumTemperature, CultureInfo.InvariantCulture);
                            Threshold.TempLimitUpper = AppSettingValues.GetUnit() == UnitType.Imperial ?
                                Equation.ConvertFahrenheitToCelsius(double.Parse(Form.MaximumTemperature, CultureInfo.InvariantCulture)) :
                                double.Parse(Form.MaximumTemperature, CultureInfo.InvariantCulture);

                        }
                        else
                        {
                            Threshold.TempLimitLower = null;
                            Threshold.TempLimitUpper = null;
                        }
                        Threshold.IsTemperatureSelected = Form.IsTemperatureThresholdSelected;

                        // Strength data is kept only when the specified strength parses above 0.
                        // Otherwise all three strength fields are cleared even if the section is
                        // selected.
                        if (Form.IsStrengthThresholdSelected && double.Parse(Form.SpecifiedStrength, CultureInfo.InvariantCulture) > 0)
                        {

                            Threshold.StrengthLimit = AppSettingValues.GetUnit() == UnitType.Imperial
                                ? Equation.ConvertPsiToMpa(double.Parse(Form.SpecifiedStrength, CultureInfo.InvariantCulture))
                                : double.Parse(Form.SpecifiedStrength, CultureInfo.InvariantCulture);
                            Threshold.TargetStrengthPercent = (int)double.Parse(Form.TargetStrengthPercent, CultureInfo.InvariantCulture);
                            Threshold.ExpectedHours = CalculateHours();
                        }
                        else
                        {
                            Threshold.StrengthLimit = null;
                            Threshold.TargetStrengthPercent = null;
                            Threshold.ExpectedHours = null;
                        }
                        Threshold.IsStrengthSelected = Form.IsStrengthThresholdSelected;

                        // As in create mode, this reads the object's own flag, here after the
                        // field copy. The gradient then replaces the temperature bounds and the
                        // strength data.
                        if (Threshold.IsGradientThresholdSelected)
                        {
                            Threshold.TempLimitLower = null;
                            Threshold.TempLimitUpper = AppSettingValues.GetUnit() == UnitType.Imperial
                                ? double.Parse(Form.GradientThreshold, CultureInfo.InvariantCulture) * 5 / 9
                                : double.Parse(Form.GradientThreshold, CultureInfo.InvariantCulture);


                            Threshold.StrengthLimit = null;
                            Threshold.ExpectedHours = null;
                            Threshold.TargetStrengthPercent = null;
                        }
                        Threshold.IsGradientThresholdSelected = Form.IsGradientThresholdSelected;

                        // The committing update. On success, observers get "i_update_data", then a
                        // success message is shown and the screen routes back.
                        success = UpdateThreshold(Threshold);
                        if (success)
                        {
                            MessagingCenter.Send<object, object>(this, "i_update_data", null);
                            Presenter?.DisplaySuccess(StringService.GetLocalizedString("new_project_update_success"));
                            Router.RouteBack();
                        }
                    }
                }
            }

            if (!success)
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("all_save_fail"));
            }
        }

        /// <summary>
        /// Converts the form's expected time to whole hours. IntervalType[0] is treated as days, so
        /// 1.5 days gives (int)(1.5 * 24) = 36. Any other interval takes the time as hours,
        /// truncated, so 36.7 gives 36.
        /// </summary>
        public int CalculateHours()
        {
            if (Form.SelectedIntervalType.Equals(Form.IntervalType[0]))
            {
                return (int)(Form.ExpectedTime * 24);
            }
            else
            {
                return (int)Form.ExpectedTime;
            }
        }

        /// <summary>
        /// Called when the temperature toggle changes. A demo threshold ignores toggles. Selecting
        /// temperature turns gradient off, since the two cannot coexist in storage.
        /// </summary>
        public void UpdateTemperatureValues(bool isSelected)
        {
            if (Threshold != null && Threshold.IsDemo)
            {
                return;
            }

            if (isSelected && Form.IsGradientThresholdSelected)
            {
                Form.IsGradientThresholdSelected = false;
            }

            // In edit mode, toggling back to the stored state returns before updating the button,
            // so the button keeps its current state.
            if (Threshold != null && isSelected == Threshold.IsTemperatureSelected)
            {
                return;
            }

            // The button is checked only while temperature or strength remains selected. With
            // neither selected, it is disabled.
            if (Form.IsStrengthThresholdSelected || isSelected)
            {
                Presenter.SetButtomButtonEnable(ValidateFields());
            }
            else
            {
                Presenter.SetButtomButtonEnable(false);
            }
        }

        /// <summary>
        /// Called when the gradient toggle changes. Selecting a gradient turns off temperature and
        /// strength on the presenter's form, because a gradient uses the same storage. Deselecting
        /// it always disables Save.
        /// </summary>
        public void UpdateGradientValues(bool isSelected)
        {
            if (Threshold != null && Threshold.IsDemo)
            {
                return;
            }

            if (Threshold != null && isSelected == Threshold.IsGradientThresholdSelected)
            {
                return;
            }

            if (isSelected)
            {
                Presenter.ThresholdFormFields.IsTemperatureThresholdSelected = false;
                Presenter.ThresholdFormFields.IsStrengthThresholdSelected = false;
                Presenter.SetButtomButtonEnable(ValidateFields());
            }
            else
            {
                Presenter.SetButtomButtonEnable(false);
            }
        }

        /// <summary>
        /// Mirror of UpdateTemperatureValues for the strength toggle. Selecting strength turns
        /// gradient off, and the button is checked only while strength or temperature stays
        /// selected.
        /// </summary>
        public void UpdateStrengthValues(bool isSelected)
        {
            if (Threshold != null && Threshold.IsDemo)
            {
                return;
            }

            if (isSelected && Form.IsGradientThresholdSelected)
            {
                Form.IsGradientThresholdSelected = false;
            }

            if (Threshold != null && isSelected == Threshold.IsStrengthSelected)
            {
                return;
            }

            if (Form.IsTemperatureThresholdSelected || isSelected)
            {
                Presenter.SetButtomButtonEnable(ValidateFields());
            }
            else
            {
                Presenter.SetButtomButtonEnable(false);
            }
        }

        /// <summary>
        /// Reads the expected time as hours and returns days, for example 36 gives 1.5. It returns
        /// 0 before Form has been cached.
        /// </summary>
        public double ConvertHoursToDays()
        {
            if ((Form != null))
            {
                return Form.ExpectedTime / 24;
            }

            return 0;
        }

        /// <summary>
        /// Adds the threshold with the flag true. It takes DBLocker itself, so it can be called
        /// without Save's lock.
        /// </summary>
        public bool CreateThreshold(ParameterThreshold threshold)
        {
            lock (ThreadResourceManager.DBLocker)
            {
                return DALServiceManager.UISingleton().Add(threshold, true);
            }
        }

        /// <summary>
        /// Takes no lock. Save calls it while holding DBLocker. With commit false it performs the
        /// uncommitted update that Save uses as a pre-check.
        /// </summary>
        private bool UpdateThreshold(ParameterThreshold threshold, bool commit = true)
        {
            return DALServiceManager.UISingleton().Update(threshold, commit);
        }

        /// <summary>
        /// For a demo threshold, shows a view-only alert with the threshold's name formatted into
        /// the localized template. Otherwise it does nothing.
        /// </summary>
        public void CheckDemoAndReadyOnly()
        {
            if (Threshold?.IsDemo ?? false)
            {
                Presenter?.DisplayAlert(
                    string.Format(StringService.GetLocalizedString("all_template_msg_only_for_view"), Threshold?.Name),
                    null);
            }
        }

        /// <summary>
        /// Leaves immediately when there is nothing savable: no permission, a read-only form, a
        /// blank name, or no change from the stored threshold. Otherwise it asks the user to
        /// confirm discarding the unsaved changes.
        /// </summary>
        public async Task CancelAsync()
        {
            if (!ValidateFields())
            {
                Router?.RouteBack();
                return;
            }

            // Without a presenter there is no way to ask, so the screen stays open.
            bool willLeave = Presenter != null;
            if (willLeave)
            {
                willLeave = await Presenter?.DisplayConfirmationAsync(null, StringService.GetLocalizedString("all_msg_unsaved"));
            }

            if (willLeave)
            {
                Router?.RouteBack();
            }
        }
    }
}
