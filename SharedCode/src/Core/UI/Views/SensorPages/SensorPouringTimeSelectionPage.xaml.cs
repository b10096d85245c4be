/*
 * Shows a sensor's temperature chart for picking a pouring time. The constructor creates one graph
 * view model and gives the same instance to the page view model together with PouringAtAI, loads
 * data, binds the page, then adds a chart marked at the local time of pouringAtAI. Back presses
 * are handed to the view model.
 */
using Core.UI.ViewModels.SensorDataPageViewModels;
using Core.Utility;
using Core.Utility.Chart;
using Core.Utility.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.UI.Views.SensorPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorPouringTimeSelectionPage : ContentPage
    {
        ChartGraphView _sensorTemperatureGraphView = null;
        public SensorGraphViewModel SensorTemperatureGraphViewModel { get; set; }
        public SensorPouringTimeSelectionViewModel ContextViewModel { get; set; }
        private DAL.DBModel.Sensor _sensor = null;
        /// <summary>
        /// pouringAtAI is in UTC seconds, as the conversion for the chart marker shows.
        /// </summary>
        public SensorPouringTimeSelectionPage(DAL.DBModel.Sensor sensor, long pouringAtAI)
        {
            InitializeComponent();

            _sensor = sensor;
            SensorTemperatureGraphViewModel = new SensorGraphViewModel(_sensor, ChartType.Temperature);
            ContextViewModel = new SensorPouringTimeSelectionViewModel(_sensor, this){ SensorTemperatureGraphViewModel = SensorTemperatureGraphViewModel ,PouringAtAI=pouringAtAI};
            ContextViewModel.LoadData();
            BindingContext = ContextViewModel;
            _sensorTemperatureGraphView = new ChartGraphView(SensorTemperatureGraphViewModel, DateTimeTool.GetLocalDatetimeFromUTCSeconds(pouringAtAI));
            _sensorTemperatureGraphView.VerticalOptions = LayoutOptions.FillAndExpand;
            
            mainLayout.Children.Add(_sensorTemperatureGraphView);
        }

        /// <summary>
        /// Styles the navigation bar only when the page is hosted in a NavigationPage.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent is NavigationPage navpage)
            {
                navpage.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                navpage.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
            }
        }

        /// <summary>
        /// Returning true suppresses default back navigation; the view model decides what happens.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ContextViewModel.BackButtonPressed(this);
            return true;
        }
    }
}
