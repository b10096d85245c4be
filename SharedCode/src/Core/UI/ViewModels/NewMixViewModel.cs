/*
 * Drives the page that creates or edits one concrete mix, working on the base class's Entity and
 * sending changes to the data layer on save. The constructor first sets up edit or create state,
 * then the unit suffixes, the maturity-method picker, the calculation option, and finally the
 * calibration table; later steps read state set by earlier ones. Choosing a maturity method (TTF,
 * EA or None) controls which inputs are visible and clears Datum, T, Q, A, B and every
 * calibration. Option 1 gets A and B from calibration rows through Entity.CalculateAB, while
 * option 2 lets them be typed. Saving runs IsDataReady, which reports the first failed check as a
 * message, then adds or updates the mix under the shared database lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.Authentication;
using Core.DAL.DBModel;
using Core.UI.Models;
using Core.UI.Utility;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Messages;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    /// <summary>
    /// The two option flags always hold opposite values once initialised, because both setters
    /// write both backing fields; every numeric input setter parses with the current thread culture
    /// and treats empty text as clearing the value.
    /// </summary>
    public class NewMixViewModel : DetailViewModelBase<LocalConcreteMix>, IGridCellWithRightImageHost
    {
		public enum CalculationMethod
		{
			POINTS,
			AB,
		}

        /// <summary>
        /// Set only in InitializeToEdition, when the original mix's CalibrationsString equals
        /// "None"; it stays false when creating.
        /// </summary>
        private bool editWithoutCalibration = false;
        /// <summary>
        /// True only while editing a mix whose calibrations string was "None"; this is what unlocks
        /// the method picker and adds its third, not-defined entry.
        /// </summary>
        private bool EditThermalModelMix
        {
            get
            {
                return editWithoutCalibration && OpenPageFor == DetailPageOpenType.Edit;
            }
        }

        /// <summary>
        /// The mix passed to the constructor for editing, kept so SaveData can hand it to
        /// DalServiceManager.Update next to the converted Entity; it stays null when creating.
        /// </summary>
        ConcreteMix _mix;

		#region Mix Settings

		#region Unit

		string _temperatureUnitString;
		string _maturityUnitString;
		string _strengthUnitString;

		/// <summary>
		/// TTF gets a degree-hours maturity suffix and any other method, None included, gets "
		/// (Days)"; for example Fahrenheit with EA gives " (°F)", " (Days)" and " (psi)". It reads
		/// Entity.MethodType, so it must run after the entity is set up and again whenever the
		/// method changes.
		/// </summary>
		private void SetAllHeaders()
		{
			if (AppSettingValues.GetUnit() == UnitType.Celsius)
			{ 
				_temperatureUnitString = " (°C)";
				if (Entity.MethodType.Equals(MethodType.TTF))
				{
					_maturityUnitString = " (°C - hrs)";
				}
				else
				{
					_maturityUnitString = " (Days)";
				}
				_strengthUnitString = " (MPa)";
			}
			else
			{
				_temperatureUnitString = " (°F)";
				if (Entity.MethodType.Equals(MethodType.TTF))
				{
					_maturityUnitString = " (°F - hrs)";
				}
				else
				{
					_maturityUnitString = " (Days)";
				}
				_strengthUnitString = " (psi)";
			}


			// Bound labels cache these strings, so they are told to read them again after the
			// suffixes change.
			OnPropertyChanged("DatumTemperatureTitle");
			OnPropertyChanged("SubHeaderMaturity");
			OnPropertyChanged("SubHeaderStrength");
			OnPropertyChanged("Title1");
			OnPropertyChanged("Title1");
		}

		public string HeaderMaturity
		{
			get
			{
				return StringService.GetLocalizedString("all_maturity_capital");
			}
		}

		/// <summary>
		/// Null until SetAllHeaders has run once.
		/// </summary>
		public string SubHeaderMaturity
		{
			get
			{
				return _maturityUnitString;
			}
		}

		public string HeaderStrength
		{
			get
			{
				return StringService.GetLocalizedString("all_strength_capital");
			}
		}

		public string SubHeaderStrength
		{
			get
			{
				return _strengthUnitString;
			}
		}

		#endregion

		#region Maturity Method

		ICommand _maturityMethod;

		/// <summary>
		/// LoadMaturityMethods reads EditThermalModelMix, so this must run after
		/// InitializeToEdition has set OpenPageFor and editWithoutCalibration.
		/// </summary>
		private void InitMaturityMethod()
		{
			MaturityMethodChanged = new Command((sender) =>
			{
				MaturityMethodChangedCommand(sender);
			});

			LoadMaturityMethods();
		}

		private void LoadMaturityMethods()
		{
			// The list order matches the switch in MaturityMethodChangedCommand: index 0 is TTF
			// and index 1 is EA.
			MaturityMethods = new List<string>() { StringService.GetLocalizedString("new_mix_ttf_title"), StringService.GetLocalizedString("new_mix_ea_title") };

			if (EditThermalModelMix)
			{
				// Only with this third entry can the picker reach index 2, which maps to
				// MethodType.None.
				MaturityMethods.Add(StringService.GetLocalizedString("not_defined"));
			}
		}

		/// <summary>
		/// The sender must be a Picker, or the cast throws. In view mode, or in a plain edit, the
		/// handler returns before reading the index, so the method cannot change; any index outside
		/// 0 to 2, such as -1 for no selection, leaves the method as it was.
		/// </summary>
		private void MaturityMethodChangedCommand(object sender)
		{
			Picker picker = (Picker)sender;
			if (OpenPageFor != DetailPageOpenType.Create && !EditThermalModelMix)
			{
				return;
			}

			picker.Focus();

			switch(picker.SelectedIndex)
			{
				case 0:
					SelectMethodType = MethodType.TTF;
					break;

				case 1:
					SelectMethodType = MethodType.EA;
					break;

				case 2:
					SelectMethodType = MethodType.None;
					break;
			}
		}

		/// <summary>
		/// Setting the current value again does nothing. Otherwise the method is stored before
		/// SetAllHeaders runs, so the new suffixes are picked up; then every method-specific input
		/// and every calibration is discarded.
		/// </summary>
		public MethodType SelectMethodType
		{
			get
			{
				return Entity.MethodType;
			}
			set
			{
				if (Entity.MethodType == value)
				{
					return;
				}

				Entity.MethodType = value;

				SetAllHeaders();

				// Assigning null goes through each setter's empty-input branch, which clears the
				// entity value only if one exists and re-evaluates the commands.
				Datum = null;
				T = null;
				Q = null;
				A = null;
				B = null;
				OnPropertyChanged("IsMaturityCalculationVisible");
				OnPropertyChanged("IsDatumVisible");
				OnPropertyChanged("IsTQVisible");
				OnPropertyChanged("SelectedMethodString");

				// Any calibration rows entered under the old method are dropped, and ReloadTable
				// then leaves the table empty.
				Entity.RemoveAllCalibrations();
				ReloadTable();
			}
		}

		public ICommand MaturityMethodChanged
		{
			get
			{
				return _maturityMethod;
			}
			set
			{
				_maturityMethod = value;

				OnPropertyChanged("MaturityMethodChanged");
			}
		}

		ICommand _maturityCalculationMethodChanged;
		public ICommand MaturityCalculationMethodChanged
		{
			get
			{
				return _maturityCalculationMethodChanged;
			}
			set
			{
				_maturityCalculationMethodChanged = value;

				OnPropertyChanged("MaturityCalculationMethodChanged");
			}
		}

		public string SelectedMethodString
		{
			get
			{
				return Entity.MethodName;
			}
		}

		/// <summary>
		/// With MethodType.None this and IsTQVisible are both false, so neither input group shows.
		/// </summary>
		public bool IsDatumVisible
		{
			get
			{
				if (SelectMethodType == MethodType.TTF)
				{
					return true;
				}

				return false;
			}
		}

		public bool IsTQVisible
		{
			get
			{
				if (SelectMethodType == MethodType.EA)
				{
					return true;
				}

				return false;
			}
		}

		public string DatumTemperatureTitle
		{
			get
			{
                string datumTemperatureTitle = StringService.GetLocalizedString("new_mix_datum_temperature_title") + _temperatureUnitString;
                return datumTemperatureTitle;
			}
		}

        public string TTitle
        {
            get
            {
				string tTitle = StringService.GetLocalizedString("new_mix_ttf_t_title");
                return tTitle;
            }
        }

	    public string TUnit
        {
            get
            {
				return _temperatureUnitString;
            }
        }

        List<string> _maturityMethods;
		public List<string> MaturityMethods
		{
			get
			{
				return _maturityMethods;
			}
			set
			{
				_maturityMethods = value;

				OnPropertyChanged("MaturityMethods");
			}
		}
		bool _pickerEnabled;
		public bool PickerEnabled
		{
			get
			{
				return _pickerEnabled;
			}
			set
			{
				_pickerEnabled = value;

				OnPropertyChanged("PickerEnabled");
			}
		}

		/// <summary>
		/// Text that does not parse, such as "1x", is ignored and keeps the previous value, while
		/// null or empty text clears it. For example, "12,5" under a comma-decimal culture stores
		/// 12.5. A nullable that has no value never equals a parsed number, so the first valid
		/// entry is always stored.
		/// </summary>
		public string Datum
		{
			get
			{
				return Entity.DatumString;
			}
			set
			{
				double val = 0;
				if (value != null && !value.Equals("-") && double.TryParse(value, NumberStyles.Any, Thread.CurrentThread.CurrentCulture, out val))
				{
					if (!Entity.Datum.Equals(val))
					{
						Entity.Datum = val;

						ReEvaluateExecutionOfCommands();
					}
				}
				else
				{
					if (string.IsNullOrEmpty(value))
					{
						if (Entity.Datum.HasValue)
						{
							Entity.Datum = null;
							// Only the clearing path raises "Datum"; a parsed value is not echoed
							// back to the view.
							OnPropertyChanged("Datum");
						}

						ReEvaluateExecutionOfCommands();
					}
				}
			}
		}

        /// <summary>
        /// T follows the same rules as Datum without the explicit "-" test; TryParse fails on null,
        /// so null reaches the clearing branch.
        /// </summary>
        public string T
        {
            get
            {
                return Entity.TString;
			}
            set
            {
				double val = 0;
				if (double.TryParse(value, NumberStyles.Any, Thread.CurrentThread.CurrentCulture, out val))
				{
					if (!Entity.T.Equals(val))
					{
						Entity.T = val;

						ReEvaluateExecutionOfCommands();
					}
				}
				else
				{
					if (string.IsNullOrEmpty(value))
					{
						if (Entity.T.HasValue)
						{
							Entity.T = null;
							OnPropertyChanged("T");
						}

						ReEvaluateExecutionOfCommands();
					}
				}
            }
        }

        /// <summary>
        /// Q follows the same parse, ignore or clear rules as T.
        /// </summary>
        public string Q
        {
            get
            {
                return Entity.QString;
			}
            set
            {
				double val = 0;
				if (double.TryParse(value, NumberStyles.Any, Thread.CurrentThread.CurrentCulture, out val))
				{
					if (!Entity.Q.Equals(val))
					{
						Entity.Q = val;
						ReEvaluateExecutionOfCommands();
					}
				}
				else
				{
					if (string.IsNullOrEmpty(value))
					{ 
						if (Entity.Q.HasValue)
						{
							Entity.Q = null;
							OnPropertyChanged("Q");
						}

						ReEvaluateExecutionOfCommands();
					}
				}
            }
        }
		#endregion

		#region Maturity Calculation Methods
		/// <summary>
		/// SelectedCalculationMethodString indexes this list, using entry 0 for option 1 and entry
		/// 1 for option 2, so it must be filled before that property is read.
		/// </summary>
		private void InitMaturityCalculationMethod()
		{
			MaturityCalculationMethodChanged = new Command((sender) =>
			{
				MaturityCalculationMethodChangedCommand(sender);
			});

			MaturityCalculationMethods = new List<string>();
			MaturityCalculationMethods.Add(StringService.GetLocalizedString("new_mix_option1_text"));
			MaturityCalculationMethods.Add(StringService.GetLocalizedString("new_mix_option2_text"));
		}

		List<string> _maturityCalculationMethods;
	    public List<string> MaturityCalculationMethods
		{
			get
			{
				return _maturityCalculationMethods;
			}
			set
			{
				_maturityCalculationMethods = value;

				OnPropertyChanged("MaturityCalculationMethods");
			}
		}

		/// <summary>
		/// False only when the maturity method is None.
		/// </summary>
		public bool IsMaturityCalculationVisible
		{
			get
			{
				return SelectMethodType != MethodType.None;
			}
		}

		/// <summary>
		/// The picker index last recorded by MaturityCalculationMethodDisplayCommand, so that
		/// MaturityCalculationMethodPickedCommand can tell a real change from picking the same
		/// entry again.
		/// </summary>
		int _indexCalculationMethod;
		/// <summary>
		/// This must be called before a pick for the comparison in
		/// MaturityCalculationMethodPickedCommand to mean anything.
		/// </summary>
		public void MaturityCalculationMethodDisplayCommand(object sender)
		{
			Picker picker = (Picker)sender;
			_indexCalculationMethod = picker.SelectedIndex;
		}

		/// <summary>
		/// Index 0 selects option 1; any other index, including -1, selects option 2.
		/// </summary>
		private void MaturityCalculationMethodChangedCommand(object sender)
		{
			Picker picker = (Picker)sender;
			picker.Focus();

			IsOption1Active = picker.SelectedIndex == 0 ? true : false;
		}

		/// <summary>
		/// Picking the index recorded by the display command changes nothing. Any other pick clears
		/// A and B, and also drops the calibrations and rebuilds the table when there are any.
		/// </summary>
		public void MaturityCalculationMethodPickedCommand(object sender)
		{
			Picker picker = (Picker)sender;
			if (_indexCalculationMethod == picker.SelectedIndex)
			{
				return;
			}

			A = null;
			B = null;

			// Clear A, B calulation
			if (Entity.Calibrations.Count > 0)
			{
				Entity.RemoveAllCalibrations();
				ReloadTable();
			}
		}

		public string SelectedCalculationMethodString
		{
			get
			{
				return IsOption1Active ? MaturityCalculationMethods[0] : MaturityCalculationMethods[1];
			}
		}
		#endregion

		#region A/B or Points
		/// <summary>
		/// Both option setters write the backing fields directly instead of calling each other, so
		/// this is the only place where the dependent properties are announced.
		/// </summary>
		private void OnOptionChanged()
		{
			OnPropertyChanged("IsOption1Active");
			OnPropertyChanged("IsOption2Active");
			OnPropertyChanged("Option2Opacity");

			OnPropertyChanged("IsAEnabled");
			OnPropertyChanged("IsBEnabled");

			OnPropertyChanged("SelectedCalculationMethodString");
		}

		/// <summary>
		/// An edited mix opens on option 1 only with at least two calibrations, so 2 rows give
		/// option 1 while 0 or 1 rows give option 2; a new mix always opens on option 1.
		/// </summary>
		private void InitOptions()
		{
			if (OpenPageFor == DetailPageOpenType.Edit)
			{
				IsOption1Active = (Entity.Calibrations != null && Entity.Calibrations.Count() > 1) ? true : false;
			}
			else
			{
				IsOption1Active = true;
			}

			// When IsOption1Active is set to false, its setter returns early because the field is
			// already false, which leaves _isOption2Active false too; this line is what turns
			// option 2 on in that case.
			IsOption2Active = !IsOption1Active;
		}

		/// <summary>
		/// A and B are typed only in option 2 and only while the mix can be edited; in option 1
		/// they come from the calibration rows.
		/// </summary>
		public bool IsAEnabled
		{
			get
			{
				if (IsOption2Active && CanEdit())
				{
					return true;
				}
				return false;
			}
		}

		public bool IsBEnabled
		{
			get
			{
				if (IsOption2Active && CanEdit())
				{
					return true;
				}
				return false;
			}
		}

		bool _isOption1Active;
		public bool IsOption1Active
		{
			get
			{
				return _isOption1Active;
			}
			set
			{
				if (_isOption1Active == value)
				{
					return;
				}

				// Switching to option 1 rebuilds the calibration cells from Entity.Calibrations
				// before the flags change.
				if (value)
				{
					ReloadTable();
				}

				_isOption1Active = value;
				_isOption2Active = !value;

				OnOptionChanged();
			}
		}

		/// <summary>
		/// An equal value returns early and skips re-evaluating the commands. Values worked out
		/// from calibrations are written to Entity by CalculateAB and announced directly, not
		/// through this setter.
		/// </summary>
		public string A
		{
			get
			{
				return Entity.AString;
			}
			set
			{
				double val = 0;
				if (double.TryParse(value, NumberStyles.Any, Thread.CurrentThread.CurrentCulture, out val))
				{
					if ((Entity.A.HasValue) && Entity.A.Value.Equals(val))
					{
						return;
					}

					Entity.A = val;

					ReEvaluateExecutionOfCommands();
				}
				else
				{
					if (string.IsNullOrEmpty(value))
					{
						if (Entity.A.HasValue)
						{
							Entity.A = null;
							OnPropertyChanged("A");
						}

						ReEvaluateExecutionOfCommands();
					}
				}
			}
		}

		/// <summary>
		/// B keeps the same parse, ignore or clear rules as A.
		/// </summary>
		public string B
		{
			get
			{
				return Entity.BString;
			}
			set
			{
				double val = 0;
				if (double.TryParse(value, NumberStyles.Any, Thread.CurrentThread.CurrentCulture, out val))
				{
					if ((Entity.B.HasValue) && Entity.B.Value.Equals(val))
					{
						return;
					}

					Entity.B = val;

					ReEvaluateExecutionOfCommands();
				}
				else
				{
					if (string.IsNullOrEmpty(value))
					{
						if (Entity.B.HasValue)
						{
							Entity.B = null;
							OnPropertyChanged("B");
						}

						ReEvaluateExecutionOfCommands();
					}
				}
			}
		}

		bool _isOption2Active;
		public bool IsOption2Active
		{
			get
			{
				return _isOption2Active;
			}
			set
			{
				if (_isOption2Active == value)
				{
					return;
				}

				_isOption1Active = !value;
				_isOption2Active = value;

				OnOptionChanged();
			}
		}

		/// <summary>
		/// The option 2 controls are dimmed to half opacity while option 1 is active.
		/// </summary>
		public double Option2Opacity
		{
			get
			{
				return IsOption2Active ? 1 : 0.5;
			}
		}
		#endregion

		#region Mix Calibration

		/// <summary>
		/// The add command does nothing when CanEdit is false. Each new calibration points back to
		/// Entity as its Mix, and its cell is added and announced before the calibration joins the
		/// entity.
		/// </summary>
		private void InitCalibrationTableAndDialog()
		{
			ReloadTable();

			AddMixCalibration = new Command(() =>
			{
				if (CanEdit())
				{
					LocalConcreteMixCalibration dbEntity = new LocalConcreteMixCalibration { Mix = Entity };
					AddMixCalibrationCell(dbEntity);

					OnPropertyChanged("AllItems");

					Entity.Add(dbEntity);
				}
			});
		}

		/// <summary>
		/// Old cells are unsubscribed before the clear, so discarded cells no longer trigger A/B
		/// recalculation. Then one subscribed cell is created for each calibration, in the entity's
		/// order.
		/// </summary>
		private void ReloadTable()
		{
			foreach (var cell in AllItems)
			{
				cell.PropertyChanged -= Cell_PropertyChanged;
			}

			AllItems.Clear();

			foreach (var dbEntity in Entity.Calibrations)
			{
				AddMixCalibrationCell(dbEntity);
			}

			OnPropertyChanged("AllItems");
		}

		private void AddMixCalibrationCell(LocalConcreteMixCalibration calibration)
		{
			ConcreteMixCalibrationCell cell = new ConcreteMixCalibrationCell { DBEntity = calibration };
			cell.PropertyChanged += Cell_PropertyChanged;
			AllItems.Add(cell);
		}

		/// <summary>
		/// Only a "DBEntity" change triggers a recalculation. A and B are worked out again from all
		/// calibrations and then announced, so their fields show the new values.
		/// </summary>
		private void Cell_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "DBEntity")
			{
				Entity.CalculateAB();

				OnPropertyChanged("A");
				OnPropertyChanged("B");

				ReEvaluateExecutionOfCommands();
			}
		}

		/// <summary>
		/// Changed in place by ReloadTable, the add command and OnRightImageTapped; every cell it
		/// holds is subscribed to Cell_PropertyChanged.
		/// </summary>
		private ObservableCollection<ConcreteMixCalibrationCell> _allItems = new ObservableCollection<ConcreteMixCalibrationCell>();
		public ObservableCollection<ConcreteMixCalibrationCell> AllItems
		{
			get
			{
				return _allItems;
			}
			set
			{
				_allItems = value;

				OnPropertyChanged("AllItems");
			}
		}

		#region IGridCellWithRightImageHost
		/// <summary>
		/// Anything other than a calibration cell is ignored. Removing a row unsubscribes it, takes
		/// it out of both the table and the entity, and works out A and B again from the rows that
		/// remain.
		/// </summary>
		public void OnRightImageTapped(object tappedObject)
		{
			if (tappedObject is ConcreteMixCalibrationCell cell)
			{
				cell.PropertyChanged -= Cell_PropertyChanged;

				AllItems.Remove(cell);

				OnPropertyChanged("AllItems");

				Entity.Remove(cell.DBEntity);

				Entity.CalculateAB();

			    NotifyPropertyChanged(nameof(A));
			    NotifyPropertyChanged(nameof(B));

				ReEvaluateExecutionOfCommands();
			}
		}
		#endregion

		ICommand _addDataPoints;
		/// <summary>
		/// The button colour is chosen from CanEdit at the moment the command is assigned.
		/// </summary>
		public ICommand AddMixCalibration
		{
			get
			{
				return _addDataPoints;
			}
			set
			{
				_addDataPoints = value;

				OnPropertyChanged("AddMixCalibration");

				if (CanEdit())
				{
					AddButtonBackgroundColor = GTColor.getLannelorBaseColor();
				}
				else
				{
					AddButtonBackgroundColor = GTColor.getButtonDisabledColor();
				}
			}
		}

		Color _addButtonBackgroundColor;
		public Color AddButtonBackgroundColor
		{
			get
			{
				return _addButtonBackgroundColor;
			}
			set
			{
				_addButtonBackgroundColor = value;

				OnPropertyChanged("AddButtonBackgroundColor");
			}
		}

		string _maturity;
		public string Maturity
		{
			get
			{
				return _maturity;
			}
			set
			{
				_maturity = value;

				OnPropertyChanged("Maturity");
			}
		}

		string _strength;
		public string Strength
		{
			get
			{
				return _strength;
			}
			set
			{
				_strength = value;

				OnPropertyChanged("Strength");
			}
		}

		/// <summary>
		/// For example, Celsius with TTF joins the maturity header with " (°C - hrs)".
		/// </summary>
		public string Title1
		{
			get
			{
                string title = HeaderMaturity + SubHeaderMaturity;
                return title;
			}
		}

		public string Title2
		{
			get
			{
                var joinedTitle = HeaderStrength + SubHeaderStrength;
                return joinedTitle;

			}
		}
		#endregion

		#endregion

		#region Producer Properties

		/// <summary>
		/// Empty text is stored as null, so an empty field and an untouched one save the same way;
		/// each of the location and note setters below follows this pattern.
		/// </summary>
		public string Producer
        {
            get
            {
                return Entity.Producer;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Entity.Producer = null;
                }
                else
                {
                    Entity.Producer = value;
                }

                OnPropertyChanged("Producer");

				// set command can execute
				ReEvaluateExecutionOfCommands();
			}
        }

        public string Plant
        {
            get
            {
                return Entity.Plant;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Entity.Plant = null;
                }
                else
                {
                    Entity.Plant = value;
                }

                OnPropertyChanged("Plant");

				// set command can execute
				ReEvaluateExecutionOfCommands();
			}
        }

        public string Country
        {
            get
            {
                return Entity.Country;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Entity.Country = null;
                }
                else
                {
                    Entity.Country = value;
                }

                OnPropertyChanged("Country");

				// set command can execute
				ReEvaluateExecutionOfCommands();
			}
        }

        public string State
        {
            get
            {
                return Entity.State;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Entity.State = null;
                }
                else
                {
                    Entity.State = value;
                }

                OnPropertyChanged("State");

				// set command can execute
				ReEvaluateExecutionOfCommands();
			}
        }

        public string City
        {
            get
            {
                return Entity.City;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Entity.City = null;
                }
                else
                {
                    Entity.City = value;
                }

                OnPropertyChanged("City");

				// set command can execute
				ReEvaluateExecutionOfCommands();
			}
        }

        public string Comments
        {
            get
            {
                return Entity.Note;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Entity.Note = null;
                }
                else
                {
                    Entity.Note = value;
                }

                OnPropertyChanged("Comments");

				// set command can execute
				ReEvaluateExecutionOfCommands();
			}
        }
        #endregion

        #region Save Button
        string _buttonText;
		public string ButtonText
		{
			get
			{
				return _buttonText;
			}
			set
			{
				_buttonText = value;

				OnPropertyChanged("ButtonText");
			}
		}
		#endregion

		#region Init

		/// <summary>
		/// A null mix means creation. The order matters: SetAllHeaders reads Entity.MethodType,
		/// LoadMaturityMethods reads the edit state, and InitOptions relies on the entity's
		/// calibrations already being in place.
		/// </summary>
		public NewMixViewModel(ConcreteMix mix, Page page) : base(page)
		{
			// Edit
			if (mix != null)
			{
				InitializeToEdition(mix);
			}
			// Create
			else
			{
				InitializeToCreation();
			}

			SetAllHeaders();

			InitMaturityMethod();

			InitOptions();
			InitMaturityCalculationMethod();

			InitCalibrationTableAndDialog();
		}

		/// <summary>
		/// The incoming mix is converted to form OriginalEntity, and its primitive fields are
		/// copied into the bound Entity.
		/// </summary>
		private void InitializeToEdition(ConcreteMix mix)
		{
			_mix = mix;
			OriginalEntity = mix.ToLocalConcreteMix();

			// initialize new bind
			VersusTool<LocalConcreteMix, LocalConcreteMix>.CopyPrimitiveFields(OriginalEntity, Entity);

			OpenPageFor = DetailPageOpenType.Edit;
			// This must be set after OpenPageFor and before PickerEnabled, which reads
			// EditThermalModelMix.
			editWithoutCalibration = OriginalEntity.CalibrationsString == "None";
			// ToolBarTitle
			InitializeToolBar(StringService.GetLocalizedString("new_mix_title_edit"));
			IsOptionalSettingsVisible = true;

			PickerEnabled = EditThermalModelMix;

			ButtonText = StringService.GetLocalizedString("save_text");

			// Each setter parses its own string form back; with the value unchanged it does
			// nothing, and an empty string only re-evaluates the commands.
			A = Entity.AString;
			B = Entity.BString;
			Datum = Entity.DatumString;
			T = Entity.TString;
		}

		private void InitializeToCreation()
		{
			// A new mix's OriginalEntity carries only the working entity's UUID.
			OriginalEntity = new LocalConcreteMix
			{
				UUID = Entity.UUID,
			};
			OpenPageFor = DetailPageOpenType.Create;
			// Toolbar Title
			InitializeToolBar(StringService.GetLocalizedString("new_mix_title_new"));
			IsOptionalSettingsVisible = false;

			PickerEnabled = true;
			ButtonText = StringService.GetLocalizedString("save_text");
		}

		/// <summary>
		/// Only a demo mix opened for editing is blocked; it gets a message with code 12 naming the
		/// mix. Creation is never blocked here.
		/// </summary>
		protected override bool IsDemoOrReadOnly()
		{
			if (OpenPageFor == DetailPageOpenType.Edit && Entity.IsDemo)
			{
				MessagingCenter.Send<object, Message>(this,"message", new Message
				{
					Text = string.Format(StringService.GetLocalizedString("all_template_msg_only_for_view"), Entity.Name),
					Code = 12,
					Type = MessageType.Event1
				});
				return true;
			}

			return false;
		}

		#endregion

		#region Base implements
		/// <summary>
		/// A demo mix is never editable, whatever the base class allows.
		/// </summary>
		public override bool CanEdit()
		{
			return !Entity.IsDemo && base.CanEdit();
		}

		/// <summary>
		/// With unsaved changes on an editable mix, the user is asked to confirm first, and only
		/// the confirm action navigates back. Otherwise the page is marked as View and navigation
		/// goes back straight away.
		/// </summary>
		public override void BackButtonPressed(object obj)
		{
			// Hide keyboard
			ServiceLocator.GetService<IKeyboardHelper>().HideKeyboard();

			// Back interception
			if (!Entity.IsDemo && CanEdit() && IsEntityValuesChanged())
			{
				MessagingCenter.Send<object, Message>(this, "message", new Message
				{
					Type = MessageType.Event2,
					Text = StringService.GetLocalizedString("all_msg_unsaved"),
					ConfirmAction = new Action<bool>(async arg =>
					{
						// escape
						ServiceLocator.GetService<INavigationService>().GoBack();
					}),
				});
			}
			else
			{
				OpenPageFor = DetailPageOpenType.View;
				ServiceLocator.GetService<INavigationService>().GoBack();
			}
		}

		/// <summary>
		/// If validation or saving fails, the page stays open. On iOS there is a 500 ms wait before
		/// navigating back.
		/// </summary>
		public override async Task SaveAsync()
		{
			if (!await IsDataReady())
			{
				return;
			}

			if (SaveData())
			{
				// Fix iOS delay
				if (Device.RuntimePlatform == Device.iOS)
				{
					await Task.Delay(500);
				}

				await ServiceLocator.GetService<INavigationService>().GoBack();
			}
		}

        /// <summary>
        /// Checks run in a fixed order, and the first failure sends a single message with its code
        /// and returns false; a method of None passes without any checks. TTF needs Datum, while EA
        /// needs non-negative T and Q. After that, A and B must both be present and finite, and B
        /// must not be negative.
        /// </summary>
        private async Task<bool> IsDataReady()
        {
            if (SelectMethodType == MethodType.None)
            {
                return true;
            }

            // Datum or T value missing
            if (SelectMethodType == MethodType.TTF)
            {
                if (Entity.Datum == null)
                {
                    MessagingCenter.Send<object, Message>(this,"message", new Message
                    {
                        Text = StringService.GetLocalizedString("new_mix_warning_message_datum_empety"),
                        Code = 4,
                        Type = MessageType.Event1
                    });
                    return false;
                }
            }
            else
            {
                if (Entity.T == null)
                {
                    MessagingCenter.Send<object, Message>(this,"message", new Message
                    {
                        Text = StringService.GetLocalizedString("new_mix_warning_message_t_empety"),
                        Code = 5,
                        Type = MessageType.Event1
                    });
                    return false;
                }

           
                if (Entity.T < 0)
                {
                    MessagingCenter.Send<object, Message>(this,"message", new Message
                    {
                        Text = StringService.GetLocalizedString("new_mix_warning_message_t_negative"),
                        Code = 2,
                        Type = MessageType.Event1
                    });
                    return false;
                }

                if (Entity.Q == null)
                {
                    MessagingCenter.Send<object, Message>(this,"message", new Message
                    {
                        Text = StringService.GetLocalizedString("new_mix_warning_message_q_empety"),
                        Code = 6,
                        Type = MessageType.Event1
                    });
                    return false;
                }

                if (Entity.Q < 0)
                {
                    MessagingCenter.Send<object, Message>(this,"message", new Message
                    {
                        Text = StringService.GetLocalizedString("new_mix_warning_message_q_negative"),
                        Code = 3,
                        Type = MessageType.Event1
                    });
                    return false;
                }
            }

            // A, B validation
            double a = Entity.A.HasValue ? (double)Entity.A.Value : 0;
            double b = Entity.B.HasValue ? (double)Entity.B.Value : 0;

            if (!Entity.A.HasValue || double.IsNaN(a) || double.IsInfinity(a) || !Entity.B.HasValue || double.IsNaN(b) || double.IsInfinity(b) || b < 0)
            {
                // For example, with B equal to -0.3, option 1 with three calibrations reports code
                // 8, and option 2 reports code 11.
                if (IsOption1Active)
                {
                    // With null calibrations this falls through to the invalid A/B message, code
                    // 8.
                    if (Entity.Calibrations != null && Entity.Calibrations.Count() < 2)
                    {
                        // One point not enough
                        MessagingCenter.Send<object, Message>(this, "message", new Message
                        {
                            Text = StringService.GetLocalizedString("new_mix_msg_calibrations_invalid"),
                            Code = 7,
                            Type = MessageType.Event1
                        });
                    }
                    else
                    {
                        // The calculated A/B not valid
                        MessagingCenter.Send<object, Message>(this, "message", new Message
                        {
                            Text = StringService.GetLocalizedString("new_mix_msg_a_b_invalid"),
                            Code = 8,
                            Type = MessageType.Event1
                        });
                    }
                }
                else
                {
                    // Only the first failing condition among A, B and the sign of B is reported.
                    if (!Entity.A.HasValue || double.IsNaN(a) || double.IsInfinity(a))
                    {
                        MessagingCenter.Send<object, Message>(this,"message", new Message
                        {
                            Text = StringService.GetLocalizedString("new_mix_warning_message_a_empety"),
                            Code = 9,
                            Type = MessageType.Event1
                        });
                    }
                    else if (!Entity.B.HasValue || double.IsNaN(b) || double.IsInfinity(b))
                    {
                        MessagingCenter.Send<object, Message>(this,"message", new Message
                        {
                            Text = StringService.GetLocalizedString("new_mix_warning_message_b_empety"),
                            Code = 10,
                            Type = MessageType.Event1
                        });
                    }
                    else if (b < 0)
                    {
                        MessagingCenter.Send<object, Message>(this,"message", new Message
                        {
                            Text = StringService.GetLocalizedString("new_mix_msg_b_invalid"),
                            Code = 11,
                            Type = MessageType.Event1
                        });
                    }
                }

                return false;
            }

            return true;
        }

		/// <summary>
		/// Any mode other than Create goes through Update with the original ConcreteMix. The return
		/// value is whatever the data-layer call reported, and false if it was never reached.
		/// </summary>
		public bool SaveData()
		{
			bool saveSuccessful = false;
			lock (ThreadResourceManager.DBLocker)
			{
				var mix = Entity.ToConcreteMix();

				if (OpenPageFor == DetailPageOpenType.Create)
				{
					saveSuccessful = DalServiceManager.Add(mix);
				}
				else
				{
					saveSuccessful = DalServiceManager.Update(mix, _mix);
				}
			}
			return saveSuccessful;
		}

		public void Field1_Unfocused(object sender)
		{
		}

		public void Field2_Unfocused(object sender)
		{
		}
		#endregion
    }
}
