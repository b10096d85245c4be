/*
 * Builds the page that hosts the gradient chart and supplies a factory for its tooltip layout. The
 * constructor hands the chart and Y axis created from XAML to the presenter's shared graph model,
 * so code working through that model drives the controls on this page. GenerateToolTipTemplate
 * returns a DataTemplate that builds a vertical stack for the point under the tooltip. The stack
 * holds a timestamp, then a probe title with cable and body rows for each series, then an optional
 * differential row.
 */
using System;
using Xamarin.Forms;
using Syncfusion.SfChart.XForms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.Utility;
using Core.Utility.Chart;
using Core.Utility.Services;

namespace SharedCode.UI.Scene.DisplayGradientGraph.Templates
{
    public partial class GradientPage : ContentPage
    {
        DisplayGradientGraphPresenter Presenter { get; set; }
        public DisplayGradientGraphModel GraphItems { get; set; }

        /// <summary>
        /// InitializeComponent must run first, because Chart and yAxis are only assigned while the
        /// XAML loads. GraphItems and Presenter.GraphItems then refer to the same model object, so
        /// the chart and axis set here are visible through either property.
        /// </summary>
        public GradientPage(DisplayGradientGraphPresenter bindingContext)
        {
            InitializeComponent();
            Presenter = bindingContext;
            GraphItems = Presenter.GraphItems;
            Presenter.GraphItems.GradientSfChart = Chart;
            Presenter.GraphItems.YAxis = yAxis;
        }

        /// <summary>
        /// The lambda captures lineSeriesCollection and differentialList by reference and walks
        /// them each time a tooltip is built. Changes made to those lists after this call therefore
        /// show up in later tooltips. Every cable series ItemsSource must be a non-empty
        /// List&lt;ChartDataModel&gt;, because the first element is read for the probe name.
        /// </summary>
        public static DataTemplate GenerateToolTipTemplate(Color? tootlTipLabelColor, bool IsBodySource, List<LineSeriesCollection> lineSeriesCollection, List<ChartDataModel> differentialList = null)
        {
            tootlTipLabelColor = tootlTipLabelColor ?? default(Color);
            return new DataTemplate(() =>
            {
                StackLayout parentstack = new StackLayout() { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                var datetimelabel = new Label { FontSize = 12 };
                datetimelabel.TextColor = tootlTipLabelColor ?? default(Color);
                // The hovered point's XValue is shown as month, day and 12-hour time, so 14:30 on
                // 5 March becomes "Mar 05 02:30 PM".
                datetimelabel.SetBinding(Label.TextProperty, new Binding("XValue", stringFormat: "{0:MMM dd hh:mm tt}"));
                parentstack.Children.Add(datetimelabel);
                // Rows are added in collection order, three per series: the probe title, the cable
                // row, then the body row.
                foreach (LineSeriesCollection series in lineSeriesCollection)
                {
                    StackLayout temperaturePointStackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                    var title = new Label { FontSize = 12, FontAttributes = FontAttributes.Bold };
                    // Like the date label above, a null tooltip colour has already fallen back
                    // to the default colour, so this dereference always has a value.
                    title.TextColor = tootlTipLabelColor.Value;
                    var cableTitle = new Label { FontSize = 12, FontAttributes = FontAttributes.Bold, Text = $"{StringService.GetLocalizedString("temperature_type_cable")}:" };
                    cableTitle.TextColor = tootlTipLabelColor.Value;
                    cableTitle.Padding = new Thickness(0, 0, 10, 0);
                    var valueLabel = new Label { FontAttributes = FontAttributes.Bold, FontSize = 12 };
                    var unitlabel = new Label { FontSize = 12 };
                    unitlabel.TextColor = tootlTipLabelColor.Value;
                    unitlabel.SetBinding(Label.TextProperty, new Binding("Unit"));
                    valueLabel.TextColor = tootlTipLabelColor.Value;
                    var cableList = series.CableLineSeries.ItemsSource as List<ChartDataModel>;
                    // The probe name is the text before the first space in the first cable point's
                    // SensorName, so "P1 Top" gives "P1". A name with no space is used whole.
                    string probeName = cableList[0].SensorName.Split(' ')[0].ToString();
                    title.Text = probeName;
                    // Each tooltip gets its own ObservableCollection copy of the cable series
                    // points.
                    YValueConverter converter = new YValueConverter(new ObservableCollection<ChartDataModel>(series.CableLineSeries.ItemsSource as List<ChartDataModel>));
                    // Binding to "." hands the whole tooltip binding context to the converter,
                    // paired with this series' points; YValueConverter decides what text comes
                    // out.
                    valueLabel.SetBinding(Label.TextProperty, new Binding(".", converter: converter));
                    // The probe name is logged each time the template builds a tooltip.
                    Logger.Debug(title.Text);
                    parentstack.Children.Add(title);
                    temperaturePointStackLayout.Children.Add(cableTitle);
                    temperaturePointStackLayout.Children.Add(valueLabel);
                    temperaturePointStackLayout.Children.Add(unitlabel);
                    parentstack.Children.Add(temperaturePointStackLayout);
                    StackLayout bodyPointStackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                    var bodyTitle = new Label { FontSize = 12, FontAttributes = FontAttributes.Bold, Text = $"{StringService.GetLocalizedString("temperature_type_body")}:" };
                    bodyTitle.TextColor = tootlTipLabelColor.Value;
                    bodyTitle.Padding = new Thickness(0, 0, 10, 0);
                    var bodyvalueLabel = new Label { FontAttributes = FontAttributes.Bold, FontSize = 12 };
                    bodyvalueLabel.TextColor = tootlTipLabelColor.Value;
                    var bodyUnitLabel = new Label { FontSize = 12 };
                    bodyUnitLabel.TextColor = tootlTipLabelColor.Value;
                    bodyUnitLabel.SetBinding(Label.TextProperty, new Binding("Unit"));
                    bodyTitle.TextColor = tootlTipLabelColor.Value;
                    // The body row follows the same pattern as the cable row, but its converter is
                    // built from the body series points. That lets the same hovered point yield a
                    // separate body reading.
                    var bodyConverter = new YValueConverter(new ObservableCollection<ChartDataModel>(series.BodyLineSeries.ItemsSource as List<ChartDataModel>));
                    bodyvalueLabel.SetBinding(Label.TextProperty, new Binding(".", converter: bodyConverter));
                    bodyPointStackLayout.Children.Add(bodyTitle);
                    bodyPointStackLayout.Children.Add(bodyvalueLabel);
                    bodyPointStackLayout.Children.Add(bodyUnitLabel);
                    parentstack.Children.Add(bodyPointStackLayout);
                }
                // The differential row is added only when a list with at least one point is
                // supplied; null and empty lists both leave the tooltip without it. When present,
                // it always comes after all series rows.
                if (differentialList != null && differentialList.Count > 0)
                {
                    StackLayout temperaturePointStackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                    var cableTitle = new Label { FontSize = 12, FontAttributes = FontAttributes.Bold, Text = $"{StringService.GetLocalizedString("gradient_differential")}:" };
                    cableTitle.TextColor = tootlTipLabelColor.Value;
                    cableTitle.Padding = new Thickness(0, 0, 10, 0);
                    var valueLabel = new Label { FontAttributes = FontAttributes.Bold, FontSize = 12 };
                    var unitlabel = new Label { FontSize = 12 };
                    unitlabel.TextColor = tootlTipLabelColor.Value;
                    unitlabel.SetBinding(Label.TextProperty, new Binding("Unit"));
                    valueLabel.TextColor = tootlTipLabelColor.Value;
                    // The differential points are copied into their own ObservableCollection, just
                    // as each series' points are above.
                    YValueConverter converter = new YValueConverter(new ObservableCollection<ChartDataModel>(differentialList as List<ChartDataModel>));
                    valueLabel.SetBinding(Label.TextProperty, new Binding(".", converter: converter));
                    temperaturePointStackLayout.Children.Add(cableTitle);
                    temperaturePointStackLayout.Children.Add(valueLabel);
                    temperaturePointStackLayout.Children.Add(unitlabel);
                    parentstack.Children.Add(temperaturePointStackLayout);
                }
                // A new stack is returned on every invocation, so no views are shared between
                // tooltip instances.
                return parentstack;
            });
        }
    }
}
