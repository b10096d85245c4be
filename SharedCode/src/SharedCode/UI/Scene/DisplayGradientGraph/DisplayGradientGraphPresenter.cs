/*
 * Builds the two chart tabs of a gradient and fills them with line series. The constructor wires
 * the presenter, interactor and router, builds the tabs, then starts loading the graphs. The
 * interactor calls back into DisplayGradientGraph with the sensors and into
 * DisplayDifferentialGraph with the threshold. The charts, axes and strip line that these methods
 * draw on live in GraphItems. The tab templates put them there while LoadTabUI runs, so every
 * drawing step checks the axes and strip line for null before it touches them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Chart;
using Core.Utility.Custom;
using Core.Utility.Messages;
using Core.Utility.Services;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.DisplayGradientGraph.Templates;
using SharedCode.UI.Scene.NewGradient;
using Syncfusion.SfChart.XForms;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.DisplayGradientGraph
{
    /// <summary>
    /// Presenter of the gradient analysis: two tabs, the gradient chart (cable and body line of
    /// every sensor) and the differential chart (spread between probes, with the threshold line).
    /// </summary>
    public class DisplayGradientGraphPresenter : PresenterBase, DisplayGradientGraphDisplayLogic
    {
        private DisplayGradientGraphModel _graphItems = new DisplayGradientGraphModel();
        private bool _isDataAvailable;

        public DisplayGradientGraphDataPassing DataPassing { get; set; }
        public DisplayGradientGraphRoutingLogic Router { get; set; }
        public DisplayGradientGraphBusinessLogic Interactor { get; set; }
        public DisplayGradientGraphDataStore DataStore { get; set; }

        public DisplayGradientGraphPresenter(DisplayGradientGraphDataPassing dataPassing)
        {
            // The passed object serves as both data passing and router, and its data store is also
            // the interactor. The interactor needs Router and Presenter set before the Update
            // calls, because those calls report back to this presenter.
            DataPassing = dataPassing;
            Router = DataPassing as DisplayGradientGraphRoutingLogic;
            DataStore = DataPassing.DataStore;
            Interactor = DataStore as DisplayGradientGraphBusinessLogic;
            Interactor.Router = Router;
            Interactor.Presenter = this;

            // The more menu (edit, export, delete) exists only for a saved gradient.
            IsRightActionMenuVisible = DataStore.Gradient != null;
            IsRightActionImageVisible = DataStore.Gradient != null;
            // Both flags are false when no saved gradient was passed in, so the menu and its icon
            // stay hidden.
            RightImageSource = ResourceManager.GetIconOf3dotMenu();

            Interactor.UpdateTitle();
            Interactor.UpdateSubtitle();
            Interactor.UpdateBottomButton();

            // The tabs hand their charts to GraphItems, so they must exist before the series are
            // drawn.
            LoadTabUI();
            // The task is discarded, so the constructor returns before the graphs have loaded and
            // the charts fill in later.
            _ = Interactor.LoadGraphs();
        }

        public DisplayGradientGraphModel GraphItems
        {
            get => _graphItems;
            set
            {
                _graphItems = value;
                OnPropertyChanged(nameof(GraphItems));
            }
        }

        public bool IsDataAvailable
        {
            get => _isDataAvailable;
            set => SetProperty(ref _isDataAvailable, value);
        }

        /// <summary>
        /// A new Command wrapping ClickOnMore is returned on every read of the property.
        /// </summary>
        public override ICommand RightActionCommand => new Command(() => Interactor.ClickOnMore());

        /// <summary>
        /// Builds the two tabs once; later calls keep the existing ones.
        /// </summary>
        public void LoadTabUI()
        {
            // The existing TabItems show that the tabs were built already. Rebuilding them would
            // create fresh template pages and new chart references in GraphItems.
            if (GraphItems.TabItems != null)
            {
                return;
            }

            var gradientPage = new GradientPage(this);
            var differentialPage = new DifferentialPage(this);

            GraphItems.TabItems = new TabItemCollection
            {
                new SfTabItem { Title = StringService.GetLocalizedString("gradient_tab_title"), Content = TakeContent(gradientPage) },
                new SfTabItem { Title = StringService.GetLocalizedString("gradient_differential"), Content = TakeContent(differentialPage) }
            };
        }

        /// <summary>
        /// Moves a template page's view into a tab; its bindings read this presenter.
        /// </summary>
        private View TakeContent(ContentPage page)
        {
            var view = page.Content;
            // Clearing the page's content detaches the view from its template page, so the tab can
            // host it as its own content.
            page.Content = null;
            view.BindingContext = this;
            return view;
        }

        public void DisplayGradientGraph(List<Sensor> UpdateSensorList)
        {
            var chart = GraphItems.GradientSfChart;
            // Clearing first lets a redraw replace the old series instead of adding to them.
            chart.Series.Clear();

            var lineSeriesCollection = new List<LineSeriesCollection>();
            // Sensors without shifted temperature data get no series and no tooltip entry.
            foreach (var sensor in UpdateSensorList.Where(s => s.ShiftedTemperatureData.Count > 0))
            {
                var cable = NewLineSeries(sensor.ShiftedTemperatureData, $"{sensor.Name} {sensor.CableLabel}");
                // A body series is always built, from an empty list when there is no humidity
                // data. The tooltip pairing then has a series for every sensor, even when it is
                // not drawn.
                var body = NewLineSeries(sensor.ShiftedHumiditiesData ?? new List<ChartDataModel>(), $"{sensor.Name} {sensor.BodyLabel}");
                chart.Series.Add(cable);
                if (sensor.ShiftedHumiditiesData != null && sensor.ShiftedHumiditiesData.Count > 0)
                {
                    chart.Series.Add(body);
                }
                lineSeriesCollection.Add(new LineSeriesCollection { CableLineSeries = cable, BodyLineSeries = body });
            }

            // One tooltip template is shared by all series. It is built from every sensor's cable
            // and body pair and from the differential points.
            var tooltip = GradientPage.GenerateToolTipTemplate(Color.White, false, lineSeriesCollection, GraphItems.ListDifferentialSeries);
            foreach (var series in chart.Series)
            {
                series.TooltipTemplate = tooltip;
            }

            // The axis is left unchanged when the template has not supplied it or when the list is
            // empty.
            if (GraphItems.YAxis != null && UpdateSensorList.Count > 0)
            {
                GraphItems.YAxis.Minimum = Interactor.GetAxisMinimum();
                GraphItems.YAxis.Maximum = Interactor.GetAxisMaximum(null);
            }
            GraphItems.YAxisTitleMain = StringService.GetLocalizedString("all_temperature_capital");
        }

        /// <summary>
        /// Draws the spread between probes; a threshold adds a red line at its allowed spread.
        /// The limit is stored in degrees Celsius, so it is scaled by 1.8 for Fahrenheit.
        /// </summary>
        public void DisplayDifferentialGraph(ParameterThreshold threshold)
        {
            var points = GraphItems.ListDifferentialSeries ?? new List<ChartDataModel>();
            var chart = GraphItems.DifferentialSfChart;
            chart.Series.Clear();

            var series = NewLineSeries(points, StringService.GetLocalizedString("gradient_differential"));
            series.TooltipTemplate = DifferentialPage.GenerateToolTipTemplate(Color.White, points);
            chart.Series.Add(series);

            // With no points the spread starts at 0, so only a threshold can raise the axis.
            double maximum = points.Count > 0 ? points.Max(p => (double)p.YValue.Value) : 0;
            double? limit = null;
            if (threshold?.TempLimitUpper != null)
            {
                limit = AppSettingValues.GetUnit() == UnitType.Metric ? threshold.TempLimitUpper.Value : threshold.TempLimitUpper.Value * 1.8;
                // The axis maximum covers both the largest spread and the limit, so the red line
                // stays in view.
                maximum = Math.Max(maximum, limit.Value);
            }

            if (GraphItems.ThresholdStripLine != null)
            {
                GraphItems.ThresholdStripLine.IsVisible = limit.HasValue;
                if (limit.HasValue)
                {
                    GraphItems.ThresholdStripLine.Start = limit.Value;
                    // The line is 1 % of the maximum thick, but never thinner than 0.05. A maximum
                    // of 12 gives 0.12, and a maximum of 3 gives 0.05.
                    GraphItems.ThresholdStripLine.Width = Math.Max(maximum * 0.01, 0.05);
                    GraphItems.ThresholdStripLine.FillColor = Color.Red;
                    GraphItems.ThresholdStripLine.Text = threshold.Name;
                }
            }

            GraphItems.IsVisibleHorizontalStripLineUpperMain = limit.HasValue;
            // Without a threshold the horizontal line is hidden and its start falls back to 0.
            GraphItems.HorizontalStripLineUpperStartMain = limit ?? 0;
            GraphItems.HorizontalStripLineUpperTextMain = threshold?.Name;

            if (GraphItems.DifferentialYAxis != null)
            {
                GraphItems.DifferentialYAxis.Minimum = 0;
                // A 5 % margin plus 0.5 is added, then the result is rounded to two decimals. For
                // example, a spread of 3 with a metric limit of 5 gives a maximum of 5 and an axis
                // top of 5.75. The same limit in Fahrenheit gives 9 and 9.95.
                GraphItems.DifferentialYAxis.Maximum = Math.Round(maximum * 1.05 + 0.5, 2);
            }
        }

        private static LineSeries NewLineSeries(List<ChartDataModel> points, string label)
        {
            // Each series binds to the XValue and YValue of ChartDataModel and has tooltips turned
            // on.
            return new LineSeries
            {
                ItemsSource = points,
                XBindingPath = nameof(ChartDataModel.XValue),
                YBindingPath = nameof(ChartDataModel.YValue),
                Label = label,
                EnableTooltip = true
            };
        }

        public void DisplayMoreMenu(string title, IList<ImageMenuItem> menuItems)
        {
            // The menu is not shown here. A Message of type PopUpCustom is sent on the "message"
            // channel, and the party listening on that channel displays the menu items.
            MessagingCenter.Send<object, Message>(this, "message", new Message
            {
                Type = MessageType.PopUpCustom,
                Title = title,
                MenuItems = menuItems.ToList()
            });
        }

        /// <summary>
        /// "Save as new case" opens the gradient form with these sensors.
        /// </summary>
        protected override void ExecuteBottomButtonCommand()
        {
            var formFields = new GradientFormFields
            {
                GradientSensors = new ObservableCollection<Sensor>(DataStore.SensorList ?? new List<Sensor>()),
                Threshold = DataStore.Threshold
            };
            var dataStore = new NewGradientInteractor
            {
                OpenFor = OpenType.Create,
                NavigatedFrom = "Master",
                GradientFormFields = formFields
            };
            // The new interactor is opened in create mode and marked as coming from "Master".
            Router?.RouteToNewGradient(dataStore);
        }
    }
}
