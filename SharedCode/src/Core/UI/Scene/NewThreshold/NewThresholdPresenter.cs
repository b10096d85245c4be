/*
 * Drives the threshold form. The constructor finds the interactor in the routing data, wires it
 * back to this presenter and asks it for the subtitle, the bottom button and the stored threshold.
 * The interactor fills or resets the single ThresholdFormFields object through the display
 * methods. The commands pass check-box changes, strength calculations, cancel and save back to the
 * interactor. The Load…InitialValues methods hold each option's default values for the current
 * unit setting.
 */
using System.Globalization;
using Core.Utility;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace Core.UI.Scene.NewThreshold
{
    /// <summary>
    /// Presenter of the threshold form. The interactor keeps a reference to ThresholdFormFields,
    /// so the form object is filled in place and never replaced after loading.
    /// </summary>
    public class NewThresholdPresenter : PresenterBase, NewThresholdDisplayLogic
    {
        /// <summary>
        /// Created up front so that the reset path and the interactor always have an object to
        /// write into.
        /// </summary>
        private ThresholdFormFields _thresholdFormFields = new ThresholdFormFields();

        public NewThresholdBusinessLogic Interactor { get; private set; }
        public NewThresholdDataStore DataStore { get; private set; }

        public NewThresholdPresenter(NewThresholdDataPassing dataPassing)
        {
            DataStore = dataPassing?.DataStore;
            // The data store doubles as the interactor. If it doesn't implement the business
            // logic, Interactor is null and every command becomes a no-op.
            Interactor = DataStore as NewThresholdBusinessLogic;
            if (Interactor != null)
            {
                Interactor.Presenter = this;
                Interactor.Router = dataPassing as NewThresholdRoutingLogic;
                Interactor.UpdateSubtitle();
                Interactor.UpdateBottomButton();
                // The threshold is loaded last, after the subtitle and bottom button are set.
                Interactor.LoadThreshold();
            }
        }

        #region DisplayLogic
        public ThresholdFormFields ThresholdFormFields
        {
            get { return _thresholdFormFields; }
            set { SetProperty(ref _thresholdFormFields, value); }
        }

        /// <summary>
        /// Shows the given form; without one, the form is reset to a new threshold's start values.
        /// </summary>
        public void DisplayThresholdInForm(ThresholdFormFields formFields = null)
        {
            // A null argument means a new threshold. The name is cleared, all three options are
            // unselected and each option's values are set to its defaults, all on the existing
            // object.
            if (formFields == null)
            {
                ThresholdFormFields.Name = string.Empty;
                ThresholdFormFields.IsEditable = true;
                ThresholdFormFields.IsTemperatureThresholdSelected = false;
                ThresholdFormFields.IsStrengthThresholdSelected = false;
                ThresholdFormFields.IsGradientThresholdSelected = false;
                LoadTemperatureInitialValues();
                LoadStrengthInitialValues();
                LoadGradientThresholdInitialValues();
                return;
            }
            // A different object replaces the current one. The same object is announced again so
            // that bindings re-read values the interactor changed in place.
            if (!ReferenceEquals(formFields, ThresholdFormFields))
            {
                ThresholdFormFields = formFields;
            }
            else
            {
                OnPropertyChanged(nameof(ThresholdFormFields));
            }
        }

        public void DisplayExpectedStrength(string expectedStrength)
        {
            // Written into the current form object, so the field updates through that object's own
            // notification.
            ThresholdFormFields.TargetStrength = expectedStrength;
        }

        public void DisplayTargetStrengthPercent(string targetStrengthPercent)
        {
            ThresholdFormFields.TargetStrengthPercent = targetStrengthPercent;
        }

        /// <summary>
        /// A 5 to 35 °C range (41 to 95 °F).
        /// </summary>
        public void LoadTemperatureInitialValues()
        {
            // Any unit other than Imperial counts as metric. 41 = 5 × 9/5 + 32 and 95 = 35 × 9/5 +
            // 32.
            bool metric = AppSettingValues.GetUnit() != UnitType.Imperial;
            ThresholdFormFields.MinimumTemperature = metric ? "5" : "41";
            ThresholdFormFields.MaximumTemperature = metric ? "35" : "95";
        }

        /// <summary>
        /// 75 % of the specified strength in 3 days, as new thresholds are stored.
        /// </summary>
        public void LoadStrengthInitialValues()
        {
            ThresholdFormFields.SpecifiedStrength = string.Empty;
            ThresholdFormFields.TargetStrength = string.Empty;
            ThresholdFormFields.TargetStrengthPercent = "75";
            // IntervalType[0] is the days entry, so ExpectedTime 3 means 3 days.
            ThresholdFormFields.SelectedIntervalType = ThresholdFormFields.IntervalType[0];
            ThresholdFormFields.ExpectedTime = 3;
        }

        /// <summary>
        /// A 20 °C (36 °F) difference between sensors.
        /// </summary>
        public void LoadGradientThresholdInitialValues()
        {
            bool metric = AppSettingValues.GetUnit() != UnitType.Imperial;
            // A difference converts by ×9/5 without the 32 offset, so 20 °C becomes 36 °F.
            ThresholdFormFields.GradientThreshold = (metric ? 20 : 36).ToString(CultureInfo.InvariantCulture);
        }
        #endregion

        #region Commands
        /// <summary>
        /// The command parameter is the check-box state; a null or non-bool parameter counts as
        /// unchecked.
        /// </summary>
        public Command UpdateTemperatureCommand => new Command(isChecked => Interactor?.UpdateTemperatureValues(isChecked is bool b && b));

        public Command UpdateGradientCommand => new Command(isChecked => Interactor?.UpdateGradientValues(isChecked is bool b && b));

        public Command UpdateStrengthCommand => new Command(isChecked => Interactor?.UpdateStrengthValues(isChecked is bool b && b));

        /// <summary>
        /// A tap on an option row switches that option.
        /// </summary>
        public Command TemperatureCheckChanged => new Command(() =>
        {
            // A read-only form ignores taps.
            if (!ThresholdFormFields.IsEditable)
            {
                return;
            }
            // The flag is flipped first and the interactor gets the new state: an unchecked row
            // that is tapped sends true.
            ThresholdFormFields.IsTemperatureThresholdSelected = !ThresholdFormFields.IsTemperatureThresholdSelected;
            Interactor?.UpdateTemperatureValues(ThresholdFormFields.IsTemperatureThresholdSelected);
        });

        public Command StrengthCheckChanged => new Command(() =>
        {
            if (!ThresholdFormFields.IsEditable)
            {
                return;
            }
            ThresholdFormFields.IsStrengthThresholdSelected = !ThresholdFormFields.IsStrengthThresholdSelected;
            Interactor?.UpdateStrengthValues(ThresholdFormFields.IsStrengthThresholdSelected);
        });

        public Command GradientCheckChanged => new Command(() =>
        {
            if (!ThresholdFormFields.IsEditable)
            {
                return;
            }
            ThresholdFormFields.IsGradientThresholdSelected = !ThresholdFormFields.IsGradientThresholdSelected;
            Interactor?.UpdateGradientValues(ThresholdFormFields.IsGradientThresholdSelected);
        });

        /// <summary>
        /// The interactor computes the value and shows it through DisplayExpectedStrength.
        /// </summary>
        public Command CalculateTargetStrengthCommand => new Command(() => Interactor?.CalculateExpectedStrength());

        /// <summary>
        /// The interactor computes the percentage and shows it through
        /// DisplayTargetStrengthPercent.
        /// </summary>
        public Command CalculateTargetPercentageCommand => new Command(() => Interactor?.CalculateTargetPercentage());

        public Command CancelCommand => new Command(async () =>
        {
            if (Interactor != null)
            {
                // Cancel does nothing without an interactor.
                await Interactor.CancelAsync();
            }
        });

        protected override void ExecuteBottomButtonCommand()
        {
            // The bottom button saves through the interactor.
            Interactor?.Save();
        }
        #endregion
    }
}
