/*
 * Shows one sensor's screen. It looks the sensor up by UUID through the data service, then builds
 * a page view model plus one detail and three graph view models, and passes the latter to the page
 * view model. It then fills a carousel with five views in order: detail, temperature, maturity,
 * strength and image. If no sensor matches the UUID, the constructor sets nothing up and
 * OnAppearing navigates back. Disposal stops the page view model.
 */
using Core.BLE.Models;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.ViewModels;
using Core.UI.ViewModels.SensorDataPageViewModels;
using Core.Utility;
using Core.Utility.Pages;
using Core.Utility.Services;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.UI.Views.SensorPages
{
	public partial class SensorDataPage : ListViewPage
	{
		private SensorDataViewModel _viewModel;
		private Core.Utility.Chart.ChartGraphView _sensorTemperatureGraphView;
		private Core.Utility.Chart.ChartGraphView _sensorGraph2View;
		private Core.Utility.Chart.ChartGraphView _sensorGraph3View;
		private View _sensorDetailView;
		private View _sensorImageView;
		private Sensor _sensor;

		public ObservableCollection<View> ItemsSource { get; set; }
		public SensorGraphViewModel SensorTemperatureGraphViewModel { get; set; }
		public SensorGraphViewModel SensorMaturityGraphViewModel { get; set; }
		public SensorGraphViewModel SensorStrengthGraphViewModel { get; set; }
		public SensorGraphViewModel SensorHumidityGraphViewModel { get; set; }
		public SensorGraphViewModel SensorTemperatureHumidityGraphViewModel { get; set; }
		public SensorDetailViewModel detailViewModel { get; set; }

		public SensorDataPage(string sensorUUID, SmartSensorDevice device)
		{
			InitializeComponent();
			NavigationPage.SetBackButtonTitle(this, string.Empty);

			var serviceManager = DALServiceManager.UISingleton();
			// The sensor is always fetched here by UUID, so the Sensor-taking overload never uses
			// the object it receives beyond its UUID.
			_sensor = serviceManager.GetSensorByUUID(sensorUUID);
			if (_sensor != null)
			{
				try { _viewModel = new SensorDataViewModel(_sensor, this, device); } catch { };
				detailViewModel = new SensorDetailViewModel(_sensor);
				BindingContext = _viewModel;

				SensorTemperatureGraphViewModel = new SensorGraphViewModel(_sensor, ChartType.Temperature);
				SensorMaturityGraphViewModel = new SensorGraphViewModel(_sensor, ChartType.Maturity);
				SensorStrengthGraphViewModel = new SensorGraphViewModel(_sensor, ChartType.Strength);
				_viewModel.SetCarouselViewModels(detailViewModel, SensorTemperatureGraphViewModel, SensorMaturityGraphViewModel, SensorStrengthGraphViewModel);

				// Must run after the detail and graph view models above are assigned, because each
				// carousel view is built from one of them.
				SetCarouselView();

				ToolbarItems.Add(new ToolbarItem
				{
					IconImageSource = "horizontal_dots_menu_white",
					Command = _viewModel.MoreOptionsTapCommand

				});
				// Assigned only after SetCarouselView has created the collection. Before that call
				// ItemsSource is still null.
				myCarousel.ItemsSource = ItemsSource;

				// Any platform other than iOS and Android keeps the font sizes set in XAML.
				switch (Device.RuntimePlatform)
				{
					case Device.iOS:
						btnData.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
						btnTemperature.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
						btnMaturity.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
						btnStrength.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
						btnImage.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
						break;
					case Device.Android:
						btnData.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Button));
						btnTemperature.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Button));
						btnMaturity.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Button));
						btnStrength.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Button));
						btnImage.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Button));
						break;
				}
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// A null sensor means the constructor skipped all setup, so the page leaves as soon as
			// it is shown.
			if (_sensor == null)
			{
				ServiceLocator.GetService<INavigationService>().GoBack();
			}
		}
		public SensorDataPage(string sensorUUID) : this(sensorUUID, null)
		{
		}

		/// <summary>
		/// Funnels into the main constructor, which reads sensor.UUID and so needs a non-null
		/// sensor.
		/// </summary>
		public SensorDataPage(Sensor sensor, SmartSensorDevice device = null) : this(sensor.UUID, device) { }

		private void SetCarouselView()
		{
			ItemsSource = new ObservableCollection<View>();
			_sensorDetailView = new SensorDetailView(detailViewModel);
			_sensorGraph2View = new Core.Utility.Chart.ChartGraphView(SensorMaturityGraphViewModel, default(System.DateTime));
			_sensorGraph3View = new Core.Utility.Chart.ChartGraphView(SensorStrengthGraphViewModel, default(System.DateTime));
			_sensorTemperatureGraphView = new Core.Utility.Chart.ChartGraphView(SensorTemperatureGraphViewModel, default(System.DateTime));
			_sensorImageView = new SensorImageView(_viewModel);

			// Insertion order fixes the carousel's page order. The temperature graph comes second,
			// even though it is created last.
			ItemsSource.Add(_sensorDetailView);
			ItemsSource.Add(_sensorTemperatureGraphView);
			ItemsSource.Add(_sensorGraph2View);
			ItemsSource.Add(_sensorGraph3View);
			ItemsSource.Add(_sensorImageView);
		}

		public override void OnPageDisposing()
		{
			base.OnPageDisposing();
			// The null check covers pages whose sensor lookup failed, where no view model was ever
			// created.
			_viewModel?.StopAll();
		}
	}
}
