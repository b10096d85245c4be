/*
 * Displays sensor readings as a Syncfusion line chart whose tooltips, trackball labels, legend
 * colours and optional secondary axis are set up from a SensorDataGraphPresenter. When the binding
 * context changes, the view stores the presenter, gives it the zoom/pan behaviour, and builds
 * tooltip templates for the main, body and secondary series. Each template is a factory that
 * stacks a timestamp label, one row per visible series and an optional pouring-time row, using
 * converters built over the series' item collections. The presenter must be set before the
 * templates run, because the factory reads its PouringTimeDate each time.
 */
using System;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Core.Utility;
using Core.Utility.Services;
using System.Collections.ObjectModel;
using Core.Utility.Chart;
using SharedCode.UI.Scene.ViewSensorData.ViewModels;
using Xamarin.Essentials;
using static Core.Utility.StringService;

namespace SharedCode.UI.Scene.ViewSensorData.Templates
{
    public partial class SensorDataGraphView : ContentView
    {
        /// <summary>
        /// Set in OnBindingContextChanged and read later by the tooltip factories and the legend
        /// handler, so those paths expect a presenter to be bound first.
        /// </summary>
        public SensorDataGraphPresenter viewModel { get; set; }

        public SensorDataGraphView()
        {
            InitializeComponent();

            // On iOS only, the chart built by InitializeComponent is passed to the registered
            // IChartService; other platforms leave the strip lines as declared.
            if (Device.RuntimePlatform == Device.iOS)
            {
                IChartService chartService = ServiceLocator.GetService<IChartService>();
                chartService.UpdateStripLines(Chart);
            }
        }
        private DataTemplate GenerateToolTipTemplate(Color? tootlTipLabelColor,
                                                     FastLineSeries series1,
                                                     FastLineSeries series2,
                                                     DateTime pouringTime,
                                                     string cableLabel,
                                                     string bodyLabel)
        {
            // The lambda runs each time the chart creates the template content, so the series
            // visibility and item-count checks below use the state at that moment, not at build
            // time.
            return new DataTemplate(() =>
            {
                var tooltipParentStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };

                var toolTipStack1 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };

                var label1Main = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    Text = cableLabel + ":",
                    TextColor = tootlTipLabelColor.Value,
                    Padding = new Thickness(0, 0, 10, 0),
                };

                var label2Value1Main = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    TextColor = tootlTipLabelColor ?? default(Color),
                };

                var label3Unit1Main = new Label
                {
                    FontSize = 12,
                    TextColor = tootlTipLabelColor ?? default(Color),
                };
                label3Unit1Main.SetBinding(Label.TextProperty, new Binding(path: "Unit"));
                // Path "." binds the whole tooltip context to the converter, which gets the first
                // series' item collection rather than a single property value.
                label2Value1Main.SetBinding(Label.TextProperty, new Binding(path: ".", converter: new Converter(series1.ItemsSource as ObservableCollection<ChartDataModel>), stringFormat: "{0}"));

                toolTipStack1.Children.Add(label1Main);
                toolTipStack1.Children.Add(label2Value1Main);
                toolTipStack1.Children.Add(label3Unit1Main);

                var toolTipStack2 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };

                var label1Body = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    Text = bodyLabel + ":",
                    TextColor = tootlTipLabelColor.Value,
                    Padding = new Thickness(0, 0, 10, 0),
                };

                var label2Value1Body = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    TextColor = tootlTipLabelColor ?? default(Color),
                };

                var label3Unit1Body = new Label
                {
                    FontSize = 12,
                    TextColor = tootlTipLabelColor ?? default(Color),
                };
                label3Unit1Body.SetBinding(Label.TextProperty, new Binding(path: "Unit"));
                // Same pattern as the main row, but the converter gets the second series'
                // collection, which is the body series or the secondary series depending on the
                // caller.
                label2Value1Body.SetBinding(Label.TextProperty, new Binding(path: ".", converter: new Converter(series2.ItemsSource as ObservableCollection<ChartDataModel>), stringFormat: "{0}"));

                toolTipStack2.Children.Add(label1Body);
                toolTipStack2.Children.Add(label2Value1Body);
                toolTipStack2.Children.Add(label3Unit1Body);

                var labelValue2Main = new Label
                {
                    FontSize = 12,
                    TextColor = tootlTipLabelColor ?? default(Color)
                };
                // Formats the point's X date, e.g. a reading at 14:05 on March 3 shows as "Mar 03
                // 02:05 PM", with the month and AM/PM text set by the current culture.
                labelValue2Main.SetBinding(Label.TextProperty, new Binding(path: "XValue", stringFormat: "{0:MMM dd hh:mm tt}"));

                tooltipParentStack.Children.Add(labelValue2Main);

                var label1 = new Label
                {
                    FontSize = 12,
                    Text = GetLocalizedString("tooltip_time_pouring") + ":",
                    TextColor = tootlTipLabelColor.Value,
                    FontAttributes = FontAttributes.Bold,
                };

                var label2Value = new Label
                {
                    FontSize = 12,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = tootlTipLabelColor.Value
                };
                // Uses the presenter's PouringTimeDate read when the template runs, along with the
                // first series' items.
                label2Value.SetBinding(Label.TextProperty, new Binding(path: ".", converter: new XValueConverter(series1.ItemsSource as ObservableCollection<ChartDataModel>, viewModel.PouringTimeDate), stringFormat: "{0}"));

                // If both series are visible, the timestamp comes first, then the first series
                // row, and the second row only if its series has at least one item. If both are
                // hidden, the first else branch applies and only the second series row is shown.
                if (series1.IsVisible && series2.IsVisible)
                {
                    tooltipParentStack.Children.Add(toolTipStack1);

                    if ((series2.ItemsSource as ObservableCollection<ChartDataModel>).Count > 0)
                    {
                        tooltipParentStack.Children.Add(toolTipStack2);
                    }
                }
                else if (!series1.IsVisible)
                {
                    // The stack already holds the timestamp label, so it is cleared and rebuilt to
                    // hold just the timestamp followed by the one visible row.
                    tooltipParentStack.Children.Clear();
                    tooltipParentStack.Children.Add(labelValue2Main);
                    tooltipParentStack.Children.Add(toolTipStack2);
                }
                else if (!series2.IsVisible)
                {
                    tooltipParentStack.Children.Clear();
                    tooltipParentStack.Children.Add(labelValue2Main);
                    tooltipParentStack.Children.Add(toolTipStack1);
                }

                // The pouring-time caption and value are added only when the presenter has a
                // non-default PouringTimeDate.
                if (viewModel.PouringTimeDate != default)
                {
                    tooltipParentStack.Children.Add(label1);
                    tooltipParentStack.Children.Add(label2Value);
                }

                return tooltipParentStack;
            });
        }

        /// <summary>
        /// Re-runs on every binding context change and rebuilds all templates, so the tooltips
        /// follow the newly bound presenter's labels and colours.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            viewModel = BindingContext as SensorDataGraphPresenter;

            // A context that is not a SensorDataGraphPresenter leaves the chart as it was, and any
            // templates built earlier stay in place.
            if (viewModel == null)
            {
                return;
            }

            // Gives the presenter the zoom/pan behaviour declared in XAML so it can drive the
            // chart's zoom from its side.
            viewModel.ZoomPanGraphBehaviour = zoomPan;

            dataSeriesBody.EnableTooltip = true;
            dataSeriesBody.TooltipTemplate = GenerateToolTipTemplate(viewModel?.MainSeriesColor, dataSeriesMain, dataSeriesBody, viewModel.PouringTimeDate, viewModel?.CableLabel, viewModel?.BodyLabel);
            // Draws the body series dashed, with dashes of 5 and gaps of 6, so it stands apart
            // from the solid main series.
            dataSeriesBody.StrokeDashArray = new double[] { 5, 6 };
            dataSeriesBody.Label = viewModel.BodyLabel;

            // The main series gets separate template instances for the tooltip and the trackball
            // label, both pairing main with body.
            dataSeriesMain.TooltipTemplate = GenerateToolTipTemplate(viewModel?.MainSeriesColor, dataSeriesMain, dataSeriesBody, viewModel.PouringTimeDate, viewModel?.CableLabel, viewModel?.BodyLabel);
            dataSeriesMain.TrackballLabelTemplate = GenerateToolTipTemplate(viewModel?.MainSeriesColor, dataSeriesMain, dataSeriesBody, viewModel.PouringTimeDate, viewModel?.CableLabel, viewModel?.BodyLabel);
            dataSeriesMain.Label = viewModel.CableLabel;

            // Secondary templates pair the main series with the secondary one in the secondary
            // colour, but they reuse the cable and body labels for their captions.
            if (viewModel?.IsVisibleDataPointsSecondary ?? false)
            {
                dataSeriesSecondary.TooltipTemplate = GenerateToolTipTemplate(viewModel?.SecondarySeriesColor, dataSeriesMain, dataSeriesSecondary, viewModel.PouringTimeDate, viewModel?.CableLabel, viewModel?.BodyLabel);
                dataSeriesSecondary.TrackballLabelTemplate = GenerateToolTipTemplate(viewModel?.SecondarySeriesColor, dataSeriesMain, dataSeriesSecondary, viewModel.PouringTimeDate, viewModel?.CableLabel, viewModel?.BodyLabel);

                // A new axis on the opposite side gives the secondary series its own Y scale. Its
                // labels and title take the secondary colour so they can be matched to that line.
                var yAxis = new NumericalAxis
                {
                    OpposedPosition = true,
                    LabelStyle = new ChartAxisLabelStyle
                    {
                        FontSize = 13,
                    }
                };

                yAxis.LabelStyle.TextColor = viewModel?.SecondarySeriesColor ?? default(Color);
                yAxis.Title.TextColor = viewModel?.SecondarySeriesColor ?? default(Color);
                yAxis.Title.Text = viewModel?.SecondaryYAxisTitle;

                dataSeriesSecondary.YAxis = yAxis;
            }
        }

        /// <summary>
        /// Sets the clicked legend icon to the main series colour when the item is enabled and to
        /// the off colour when it is disabled, for every legend item, including the body and
        /// secondary entries.
        /// </summary>
        void Chart_LegendItemClicked(object sender, ChartLegendItemClickedEventArgs e)
        {
            var colorOff = Color.FromHex("#d3d3d3");
            if (e.LegendItem.IsEnabled)
            {
                e.LegendItem.IconColor = viewModel.MainSeriesColor;
            }
            else
            {
                e.LegendItem.IconColor = colorOff;
            }
        }
    }
}
