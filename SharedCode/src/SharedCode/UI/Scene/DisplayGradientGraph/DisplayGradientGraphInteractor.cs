/*
 * Drives the gradient graph screen: it turns the sensors in SensorList into chart series, hands
 * them to the presenter, and backs the overflow menu's edit and delete actions. LoadGraphs is the
 * entry point. It calls LoadGradientGraph, which fills UpdateSensorList and the presenter's
 * gradient series, and then LoadDifferentialGraph, which builds differential series from those
 * gradient series. GetAxisMinimum and GetAxisMaximum read UpdateSensorList, so they give
 * meaningful bounds only after a graph load has filled it. Subtitle text combines the gradient
 * name with a suffix for the current environment.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCode.UI.Scene.NewGradient;
using SharedCode.UI.Models;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.Utility.Custom;
using Xamarin.Forms;
using Core.Utility.Services;
using Core.Utility.Properties;
using Core.Utility.Chart;
using Core.Utility;

namespace SharedCode.UI.Scene.DisplayGradientGraph
{
	public class DisplayGradientGraphInteractor : ObservableObject, DisplayGradientGraphBusinessLogic, IListInteractor, DisplayGradientGraphDataStore
	{
		public DisplayGradientGraphDisplayLogic Presenter { get; set; }
		public DisplayGradientGraphRoutingLogic Router { get; set; }
		/// <summary>
		/// Used in this class only to mark a gradient deleted.
		/// </summary>
		public DALServiceManager _dbwork = DALServiceManager.UISingleton();
		public List<Sensor> SensorList { get; set; }
		public ParameterThreshold Threshold { get; set; }
		public bool DisplaySaveButton { get; set; }
		public Gradient Gradient { get; set; }
		/// <summary>
		/// Sensors returned by PopulateGradientGraphData. The axis methods read it, so they need it
		/// filled first. It is appended to, never cleared.
		/// </summary>
		private List<Sensor> UpdateSensorList = new List<Sensor>();
		public void UpdateTitle()
		{
		}

		/// <summary>
		/// Uses the gradient's name, or localized default text when Gradient is null, plus an
		/// environment tag. For example, environment "T" with no gradient gives the default text
		/// followed by "(T)". "Production" and any unmatched value add nothing.
		/// </summary>
		public void UpdateSubtitle()
		{
			string subtitle = Gradient == null ? StringService.GetLocalizedString("gradient_analysis_text") : Gradient.Name;
			string enviromentMode = string.Empty;
			switch (AppProperties.Instance().Environment)
			{
				case "Production":
					break;
				case "T":
					enviromentMode = "(T)";
					break;
				case "D":
					enviromentMode = "(D)";
					break;
				case "Local":
					enviromentMode = "(Local)";
					break;
				case "Dynamic":
					enviromentMode = "(DY)";
					break;
			}
			if (!string.IsNullOrEmpty(subtitle))
			{
				Presenter?.DisplaySubtitle(subtitle + enviromentMode);
			}
		}

		/// <summary>
		/// Only enables the button and never disables it, so a false DisplaySaveButton leaves the
		/// presenter's state unchanged.
		/// </summary>
		public void UpdateBottomButton()
		{
			if (DisplaySaveButton)
			{
				Presenter?.SetButtomButtonEnable(true);
			}
		}

		public void LoadData()
		{
		}

		/// <summary>
		/// Both graphs are loaded at most once: loading starts at the first sensor with temperature
		/// readings, then the loop stops. The gradient graph must load first because the
		/// differential graph is derived from its series.
		/// </summary>
		public async Task LoadGraphs()
		{
			foreach (Sensor sensor in SensorList)
			{
				if (sensor.TemperaturesData.Count > 0)
				{
					Presenter.IsDataAvailable = true;
					await LoadGradientGraph();
					await LoadDifferentialGraph();
					break;
				}
			}
			// Reached with the flag still false only when no sensor had temperature readings and
			// the presenter had not set it earlier.
			if (!Presenter.IsDataAvailable)
			{
				Presenter.LoadTabUI();
			}
			Presenter.GraphItems.IsNewCaseButtonVisible = DisplaySaveButton;
		}

		/// <summary>
		/// Adds one shifted temperature series per sensor, followed by a humidity series only when
		/// that sensor has humidity readings. The series order therefore follows UpdateSensorList.
		/// </summary>
		public async Task LoadGradientGraph()
		{
			UpdateSensorList.AddRange(PopulateGraphHelper.PopulateGradientGraphData(SensorList));
			foreach (Sensor sensor in UpdateSensorList)
			{
				Presenter.GraphItems.ListGradientSeries.Add((sensor.ShiftedTemperatureData));
				if (sensor.HumiditiesData.Count > 0)
				{
					Presenter.GraphItems.ListGradientSeries.Add(sensor.ShiftedHumiditiesData);
				}
			}
		}

		public async Task LoadDifferentialGraph()
		{
			// The new list is assigned before AddRange fills it, so the property-change
			// notification fires while the list is still empty.
			Presenter.GraphItems.ListDifferentialSeries = new List<ChartDataModel>();
			Presenter.GraphItems.ListDifferentialSeries.AddRange(PopulateGraphHelper.PopulateDifferentialGraphData(Presenter.GraphItems.ListGradientSeries));
			if (Gradient != null)
			{
				// Passes the gradient's threshold when a gradient is loaded, otherwise null.
				Presenter.DisplayDifferentialGraph(Gradient.GradientThreshold);
			}
			else
			{
				Presenter.DisplayDifferentialGraph(null);
			}
			Presenter.DisplayGradientGraph(UpdateSensorList);
		}

		public void SubscriptDBUpdate()
		{
		}

		public void UnsubscripbDBUpdate()
		{
		}

		public void SubscriptHeartBeat()
		{
		}

		public void UnsubscriptHeartBeat()
		{
		}

		public void RefreshDateUpdate()
		{
		}

		public Task RefreshDataAsync()
		{
			return null;
		}

		public void Add()
		{
		}

		/// <summary>
		/// Needs Gradient set, because its Name is read when the menu is shown. The menu codes come
		/// from ColectionMenuItens.
		/// </summary>
		public void ClickOnMore()
		{
			var menuItems = new List<ImageMenuItem>();

			menuItems.Add(new ImageMenuItem
			{
				Image = "all_editicongrey.png",
				Title = StringService.GetLocalizedString("all_edit"),
				Command = new Command(async () =>
				{
					Edit();
				}),
				Code = (int)ColectionMenuItens.EDIT_GRADIENT
			});

			menuItems.Add(new ImageMenuItem
			{
				Image = "all_export.png",
				Title = StringService.GetLocalizedString("all_export"),
				Command = new Command(() =>
				{
					Device.BeginInvokeOnMainThread(() =>
					{
					});
				}),
				Code = (int)ColectionMenuItens.EXPORT_DATA
			});

			menuItems.Add(new ImageMenuItem
			{
				Image = "all_deletegreyicon.png",
				Title = StringService.GetLocalizedString("all_delete"),
				Command = new Command(async () =>
				{
					await DeleteAsync(Gradient);
				}),
				Code = (int)ColectionMenuItens.DELETE_GRADIENT
			});
			Presenter?.DisplayMoreMenu(Gradient.Name, menuItems);
		}


		/// <summary>
		/// Opens the new-gradient scene in edit mode on the current gradient. It does nothing when
		/// Gradient is null.
		/// </summary>
		private void Edit()
		{
			if (Gradient != null)
			{

				NewGradientInteractor newGradientInteractor = new NewGradientInteractor();
				newGradientInteractor.Gradient = Gradient;
				newGradientInteractor.OpenFor = OpenType.Edit;
				Router.RouteToNewGradient(newGradientInteractor);
			}
		}

		/// <summary>
		/// Runs only after the user confirms. MarkDeleted's result picks between the success path,
		/// which shows a message and routes back, and a failure message that keeps the page open.
		/// </summary>
		private async Task DeleteAsync(Gradient gradient)
		{
			if (gradient != null)
			{
				if (await Presenter?.DisplayConfirmationAsync(null, StringService.GetLocalizedString("all_delete") + "  " + gradient.Name))
				{
					if (_dbwork.MarkDeleted(gradient))
					{
						Presenter?.DisplaySuccess(StringService.GetLocalizedString("gradient_deleted"));
						// On iOS only, the route back waits 1500 ms after the success message.
						// Other platforms route back at once.
						if (Device.RuntimePlatform == Device.iOS)
						{
							await Task.Delay(1500);
						}
						Router.RouteBack();
					}
					else
					{
						Presenter?.DisplayFailure(StringService.GetLocalizedString("gradient_deleted_failure"));
					}
				}
			}
		}

		/// <summary>
		/// Finds the lowest temperature or humidity reading across all sensors and moves it 5% away
		/// from zero. A minimum of 20 gives 19, and -10 gives -10.5. Every sensor needs at least
		/// one temperature reading, since both indexing and Min need data.
		/// </summary>
		public double GetAxisMinimum()
		{
			double axisMinimum = UpdateSensorList[0].LocalTemperaturesData[0];

			foreach (var sensor in UpdateSensorList)
			{

				var minimumTemp = sensor.LocalTemperaturesData.Min();
				if (axisMinimum > minimumTemp)
				{
					axisMinimum = minimumTemp;
				}

				if (sensor.LocalHumiditiesData != null && sensor.LocalHumiditiesData.Count > 0)
				{
					var minimumHumid = sensor.LocalHumiditiesData.Min();
					if (axisMinimum > minimumHumid)
					{
						axisMinimum = minimumHumid;
					}
				}
			}

			return Math.Round((axisMinimum > 0 ? axisMinimum * 0.95 : axisMinimum * 1.05), 2);
		}

		/// <summary>
		/// Finds the highest reading, and the threshold's upper limit when a threshold is given,
		/// then moves it 5% away from zero. With a maximum of 30 and an upper limit of 35 it
		/// returns 36.75. When threshold is not null, LocalTempLimitUpper must hold a value.
		/// </summary>
		public double GetAxisMaximum(ParameterThreshold threshold)
		{
			var temperatureList = new List<double>();
			double axisMaximum = UpdateSensorList[0].LocalTemperaturesData[0];

			foreach (var sensor in UpdateSensorList)
			{
				var maximumTemp = sensor.LocalTemperaturesData.Max();
				if (axisMaximum < maximumTemp)
				{
					axisMaximum = maximumTemp;
				}

				if (sensor.LocalHumiditiesData != null && sensor.LocalHumiditiesData.Count > 0)
				{

					var maximumHumid = sensor.LocalHumiditiesData.Max();
					if (axisMaximum < maximumHumid)
					{
						axisMaximum = maximumHumid;
					}
				}
			}

			temperatureList.Add(axisMaximum);

			if (threshold != null)
			{
				temperatureList.Add((double)threshold.LocalTempLimitUpper.Value);
			}

			axisMaximum = temperatureList.Max();

			return Math.Round((axisMaximum > 0 ? axisMaximum * 1.05 : axisMaximum * 0.95), 2);
		}
	}
}
