/*
 * Hosts a threshold form whose user edits are turned into presenter commands. The constructor gets
 * a router as the data source, making a new router and interactor when none is passed, and points
 * the router's ScenePage at this page. Entry unfocus handlers and slider drag-completed handlers
 * check the typed numbers, write corrected values back into Presenter.ThresholdFormFields, and
 * then run the calculation commands. OnAppearing starts the interactor's form watch and
 * OnDisappearing stops it, so the watch is only active while the page is showing.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Core.UI;
using Core.UI.Scene.NewThreshold;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Localization;
using Core.Utility.Pages;
using Core.Utility.Properties;
using Syncfusion.SfRangeSlider.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace SharedCode.UI.Scene.NewThreshold
{
	public partial class NewThresholdPage : ModalContentPage
	{
		PropertyChangedEventHandler PropertyChangedHandler = null;

		NewThresholdPresenter Presenter { get; set; }

		/// <summary>
		/// If InitializeComponent throws, the error is only logged and construction goes on, so the
		/// code below still runs.
		/// </summary>
		public NewThresholdPage(NewThresholdDataPassing dataPassing)
		{
			try
			{
				InitializeComponent();
			}
			catch (Exception ex)
			{
				Logger.Debug(ex.Message);
			}

			// A passed-in router is linked back to this page. When nothing is passed, a router is
			// built with its own interactor as the DataStore, so Presenter always receives a data
			// source.
			if (dataPassing != null)
			{
				if (dataPassing is NewThresholdRouter thresholdRouter)
				{
					thresholdRouter.ScenePage = this;
				}
			}
			else
			{
				dataPassing = new NewThresholdRouter()
				{
					ScenePage = this,
					DataStore = new NewThresholdInteractor()
				};

			}
			// The gradient section is taken out of the form table unless gradient support is
			// enabled in the app properties.
			if (!AppProperties.Instance().IsGradientEnabled)
			{
				projectTable.Root.Remove(GradientThreshold);
			}

			Presenter = new NewThresholdPresenter(dataPassing);
			BindingContext = Presenter;

			On<iOS>().SetUseSafeArea(true);
		}

		/// <summary>
		/// Returning true stops the platform's default back navigation and leaves the cancel
		/// command to handle it.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			Presenter.CancelCommand.Execute(this);
			return true;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			if (Presenter != null)
			{
				Presenter.PropertyChanged += PropertyChangedHandler;
			}


			if (Presenter != null)
			{
				// Both calls are null-conditional, so a presenter without an interactor starts no
				// watch and does no demo or read-only check.
				Presenter.Interactor?.WatchFormUpdate();
				Presenter.Interactor?.CheckDemoAndReadyOnly();
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			if (Presenter != null)
			{
				Presenter.PropertyChanged -= PropertyChangedHandler;
			}

			if (Presenter != null)
			{
				// This stops the form watch that OnAppearing started.
				Presenter.Interactor?.UnWatchFormUpdate();
			}
		}

		void TemperatureRangeSlider_OnValueChanging(object sender, ValueEventArgs e)
		{
			Logger.Debug(e.RangeSlider.RangeStart.ToString());
		}

		void TemperatureToggled(object sender, StateChangedEventArgs e)
		{
			Presenter.UpdateTemperatureCommand.Execute(e.IsChecked);
		}

		void GradientToggled(object sender, StateChangedEventArgs e)
		{
			Presenter.UpdateGradientCommand.Execute(e.IsChecked);
		}

		void StrengthToggled(object sender, StateChangedEventArgs e)
		{
			Presenter.UpdateStrengthCommand.Execute(e.IsChecked);
		}

		//Function to handle aiming based on target strength slider change
		void TargetStrengthPercentDragCompleted(object sender, DragThumbEventArgs e)
		{
			Presenter.CalculateTargetStrengthCommand.Execute(this);
		}

		void Entry_target_strength_percent_OnUnfocused(object sender, FocusEventArgs e)
		{
			string strTargetStrengthPercentText = ((ExtendedEntry) sender).Text;
			if (string.IsNullOrEmpty(strTargetStrengthPercentText))
			{
				return;
			}

			// Parsing uses the invariant culture and allows thousands separators, so "1,500" reads
			// as 1500 whatever the device locale is. Empty or unparsable text leaves the fields
			// and the calculation untouched.
			if (!double.TryParse(strTargetStrengthPercentText, NumberStyles.Float | NumberStyles.AllowThousands,
				CultureInfo.InvariantCulture, out double dblTargetStrengthPercentValue))
			{
				return;
			}

			// A zero or negative percent is replaced by "1" before the target strength is
			// recalculated.
			if (dblTargetStrengthPercentValue <= 0)
			{
				Presenter.ThresholdFormFields.TargetStrengthPercent = "1";

			}

			Presenter.CalculateTargetStrengthCommand.Execute(this);
		}

		//Function to handle aiming based on target strength
		void Entry_target_strength_OnUnfocused(object sender, FocusEventArgs e)
		{
			// After the checks, the target percentage is recalculated from the target strength.
			string strTargetStrengthText = ((ExtendedEntry) sender).Text;

			if (string.IsNullOrEmpty(strTargetStrengthText))
			{
				return;
			}

			if (!double.TryParse(strTargetStrengthText, NumberStyles.Float | NumberStyles.AllowThousands,
				CultureInfo.InvariantCulture, out double dblTargetStrengthText))
			{
				return;
			}
			if (dblTargetStrengthText <= 0)
			{
				Presenter.ThresholdFormFields.TargetStrength = "1";
			}

			if (!double.TryParse(Presenter.ThresholdFormFields.SpecifiedStrength, NumberStyles.Float | NumberStyles.AllowThousands,
				CultureInfo.InvariantCulture, out double dblSpecifiedStrengthValue))
			{
				return;
			}

			// The comparison uses the number that was typed. For example, a target of 50 against a
			// specified strength of 40 clears the target, and nothing is recalculated.
			if (dblTargetStrengthText >
				dblSpecifiedStrengthValue)
			{
				Presenter.ThresholdFormFields.TargetStrength = string.Empty;
				return;
			}

			Presenter.CalculateTargetPercentageCommand.Execute(this);
		}

		//Function to handle specified strength value changed
		void EntryStrength_OnUnfocused(object sender, FocusEventArgs e)
		{
			string strEntryStrengthText = ((ExtendedEntry) sender).Text;
			if (string.IsNullOrEmpty(strEntryStrengthText))
			{
				return;
			}

			if (!double.TryParse(strEntryStrengthText, NumberStyles.Float | NumberStyles.AllowThousands,
				CultureInfo.InvariantCulture, out double dblEntryStrengthValue))
			{
				return;
			}

			// A zero or negative specified strength is set to "1" and the method returns without
			// recalculating.
			if (dblEntryStrengthValue <= 0)
			{
				Presenter.ThresholdFormFields.SpecifiedStrength = "1";

				return;
			}

			StrengthValueChanged();

		}

		//Function to handle specified strength slider change
		void TargetStrengthDragCompleted(object sender, DragThumbEventArgs e)
		{
			StrengthValueChanged();
		}

		/// <summary>
		/// With no target percent, the percentage is worked out from the target strength. Otherwise
		/// the target strength is worked out again from the existing percent.
		/// </summary>
		private void StrengthValueChanged()
		{
			if (string.IsNullOrEmpty(Presenter.ThresholdFormFields.TargetStrengthPercent))
			{
				Presenter.CalculateTargetPercentageCommand.Execute(this);
				return;
			}
			Presenter.CalculateTargetStrengthCommand.Execute(this);
		}

		//Function to handle gradient threshold value changed
		void EntryGradient_OnUnfocused(object sender, FocusEventArgs e)
		{
			string strEntryGradientText = ((ExtendedEntry) sender).Text;
			if (string.IsNullOrEmpty(strEntryGradientText))
			{
				return;
			}

			if (!double.TryParse(strEntryGradientText, NumberStyles.Float | NumberStyles.AllowThousands,
				CultureInfo.InvariantCulture, out double dblEntryGradientValue))
			{
				return;
			}

			if (dblEntryGradientValue <= 0)
			{
				Presenter.ThresholdFormFields.GradientThreshold = "1";
				return;
			}

			// A gradient above MaximumTemperatureSlider is cleared. For example, 150 against a
			// maximum of 100 leaves an empty field.
			if (dblEntryGradientValue >
				Presenter.ThresholdFormFields.MaximumTemperatureSlider)
			{
				Presenter.ThresholdFormFields.GradientThreshold = string.Empty;
			}
		}

	}
}
