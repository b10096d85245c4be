/*
 * Builds a Syncfusion line chart view that shows a main series, a body series and an optional
 * secondary series, all bound to a ChartGraphViewModel. The constructor configures axes, colours,
 * zoom/pan and tooltip templates once, after InitializeComponent has created the named chart
 * elements. Tooltips are DataTemplates built in code, with labels bound to the hovered
 * ChartDataModel. Converter looks up that point's OriginalYValue, and XValueConverter turns the
 * gap between the point's time and a pouring time into localized day and hour text. LabelToIcon
 * maps a label string to one of two glyph strings.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Syncfusion.SfChart.XForms;
using Core.Utility.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.Utility.Chart
{
    public partial class ChartGraphView : ContentView
    {

        /// <summary>
        /// Assigned once in the constructor and also used as the BindingContext, so XAML bindings
        /// and the code below read the same instance.
        /// </summary>
        public ChartGraphViewModel ViewModel { get; private set; }
        /// <summary>
        /// The constructor assigns this from its parameter, so when the argument is omitted it
        /// holds default(DateTime), not null. The tooltip treats both null and that default as "no
        /// AI pouring time" and leaves that row out.
        /// </summary>
        public DateTime? AIPouringTime { get; set; }

        public ChartGraphView(ChartGraphViewModel viewModel, DateTime ai_pouringtime = default)
        {

            try
            {
                // Must run first, because it creates xAxis, yAxis, the data series, zoomPan and
                // Chart, which every later line touches.
                InitializeComponent();
                AIPouringTime = ai_pouringtime;
                ViewModel = viewModel;
                BindingContext = ViewModel;
                xAxis.LabelCreated += (sender, e) =>
                {
                    // Each '/' in an axis label becomes a line break, so a label "a/b/c" is drawn
                    // on three lines.
                    var labelString = e.LabelContent;
                    var res = labelString.Split('/');
                    var finalString = string.Join("\n", res);
                    e.LabelContent = finalString;
                };

                dataSeriesMain.Color = ViewModel.MainSeriesColor;
                // SelectedDate must have a value here. If it does not, the cast throws, the catch
                // below only logs it, and every later setup step is skipped.
                dataSeriesMain.TooltipTemplate = GenerateToolTipTemplate(ViewModel.MainSeriesColor, dataSeriesMain, dataSeriesBody, (DateTime)ViewModel.SelectedDate);

                // Replaces whatever label style the axis had, so only the text colour set next
                // applies to the primary axis labels.
                yAxis.LabelStyle = new ChartAxisLabelStyle();

                if (GlobalValues.App == AppType.EvraVel)
                {
                    yAxis.LabelStyle.TextColor = ViewModel.MainSeriesColor;
                }
                else
                {
                    yAxis.LabelStyle.TextColor = Color.Gray;
                }

                // Hands the chart's zoom/pan behaviour to the view model so it can act on the
                // chart after construction.
                viewModel.ZoomPanGraphBehaviour = zoomPan;

                if (Device.RuntimePlatform == Device.iOS)
                {
                    // The strip-line update goes through the platform chart service and is
                    // requested only on iOS.
                    ServiceLocator.GetService<IChartService>().UpdateStripLines(Chart);
                }


                // The secondary series gets its own numerical axis on the opposite side, with its
                // own scale and colours. This happens only in the EvraVel variant. The other
                // variant instead dashes the body series below.
                if (ViewModel.IsVisibleDataPointsSecondary && GlobalValues.App == AppType.EvraVel)
                {
                    // OpposedPosition draws this axis on the side opposite the primary Y axis, so
                    // the two scales do not overlap.
                    var secondaryYAxis = new NumericalAxis()
                    {
                        OpposedPosition = true
                    };

                    dataSeriesSecondary.IsVisible = true;
                    dataSeriesSecondary.YAxis = secondaryYAxis;
                    secondaryYAxis.LabelStyle.TextColor = ViewModel.SecondaryYAxisColor;
                    secondaryYAxis.Title.TextColor = ViewModel.SecondaryYAxisColor;
                    secondaryYAxis.Title.Text = ViewModel.SecondaryYAxisTitle;

                    // The secondary series uses the single-column template for both its tooltip
                    // and its trackball label, showing only its own value, unit and time.
                    dataSeriesSecondary.TooltipTemplate = GenerateToolTipTemplate(ViewModel.SecondarySeriesColor);
                    dataSeriesSecondary.TrackballLabelTemplate = GenerateToolTipTemplate(ViewModel.SecondarySeriesColor);


                    // These label settings are applied only to the secondary axis.
                    secondaryYAxis.LabelStyle.FontSize = 13;
                    secondaryYAxis.LabelStyle.FontAttributes = FontAttributes.Bold;
                }
                else if (ViewModel.IsVisibleDataPointsSecondary & GlobalValues.App != AppType.EvraVel)
                {
                    // A dash array of {5, 6} draws 5 units of line and then leaves a 6-unit gap,
                    // which sets the body series apart visually.
                    dataSeriesBody.StrokeDashArray = new double[] { 5, 6 };
                    // The body series gets the same two-series template as the main series, so
                    // hovering either one shows both values.
                    dataSeriesBody.TooltipTemplate = GenerateToolTipTemplate(ViewModel.MainSeriesColor, dataSeriesMain, dataSeriesBody, (DateTime)ViewModel.SelectedDate);
                }
            }
            catch (Exception exc)
            {
                // Any exception leaves the view only partly configured, because the steps after
                // the failing line never run.
                Logger.Debug(exc);
            }
        }

        void Chart_LegendItemClicked(object sender, ChartLegendItemClickedEventArgs e)
        {
            // Enabled legend items take the main series colour. Disabled ones get a fixed hex
            // colour.
            if (e.LegendItem.IsEnabled)
            {
                e.LegendItem.IconColor = ViewModel.MainSeriesColor;
            }
            else
            {
                e.LegendItem.IconColor = Color.FromHex("#d3d3d3");
            }
        }

        //This method will specify the template for tooltip.
        DataTemplate GenerateToolTipTemplate(Color? tootlTipLabelColor, FastLineSeries series1, FastLineSeries series2, DateTime pouringTime)
        {
            // The factory lambda runs each time the tooltip content is created. Series visibility,
            // the body point count, SelectedDate and AIPouringTime are therefore read at hover
            // time, not when the template is built.
            return new DataTemplate(() =>
            {
                var parentStack = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

                var stack1 = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                // The .Value reads here and in the pouring-time labels require a non-null colour.
                // The other labels fall back to default(Color) when it is null.
                var dataType = new Label { FontAttributes = FontAttributes.Bold, FontSize = 12, Text = StringService.GetLocalizedString("temperature_type_cable") + ":", TextColor = tootlTipLabelColor.Value, Padding = new Thickness(0, 0, 10, 0) };
                var dataBody = new Label { FontAttributes = FontAttributes.Bold, FontSize = 12 };
                var unitCable = new Label { FontSize = 12, TextColor = tootlTipLabelColor ?? default };
                unitCable.SetBinding(Label.TextProperty, new Binding { Path = "Unit" });
                dataBody.TextColor = tootlTipLabelColor ?? default;
                // Binds to the hovered point itself (Path "."). Converter then searches series1's
                // ItemsSource for a point with the same XValue and shows that point's
                // OriginalYValue.
                dataBody.SetBinding(Label.TextProperty,
                    new Binding
                    {
                        Path = ".",
                        Converter = new Converter((((ChartSeries)series1).ItemsSource as ObservableCollection<ChartDataModel>)),
                        StringFormat = "{0}"
                    });
                ((Layout<View>)stack1).Children.Add(dataType);
                ((Layout<View>)stack1).Children.Add(dataBody);
                ((Layout<View>)stack1).Children.Add(unitCable);

                var stack2 = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                var dataType2 = new Label { FontAttributes = FontAttributes.Bold, FontSize = 12, Text = StringService.GetLocalizedString("temperature_type_body") + ":", TextColor = tootlTipLabelColor.Value, Padding = new Thickness(0, 0, 10, 0) };
                var dataBody2 = new Label { FontAttributes = FontAttributes.Bold, FontSize = 12 };
                var unitBody = new Label { FontSize = 12 };
                unitBody.TextColor = tootlTipLabelColor ?? default;
                unitBody.SetBinding(Label.TextProperty, new Binding { Path = "Unit" });
                dataBody2.TextColor = tootlTipLabelColor ?? default;
                // Same lookup as the cable column, but against series2's ItemsSource, so the body
                // column shows the body value recorded at the hovered time.
                dataBody2.SetBinding(Label.TextProperty,
                    new Binding
                    {
                        Path = ".",
                        Converter = new Converter((((ChartSeries)series2).ItemsSource as ObservableCollection<ChartDataModel>)),
                        StringFormat = "{0}"
                    });
                ((Layout<View>)stack2).Children.Add(dataType2);
                ((Layout<View>)stack2).Children.Add(dataBody2);
                ((Layout<View>)stack2).Children.Add(unitBody);

                var time = new Label { FontSize = 12 };
                time.TextColor = tootlTipLabelColor ?? default;
                // The format gives an abbreviated month, day, a 12-hour clock time and the AM/PM
                // designator.
                time.SetBinding(Label.TextProperty, new Binding { Path = "XValue", StringFormat = "{0:MMM dd hh:mm tt}" });
                ((Layout<View>)parentStack).Children.Add(time);

                // This pair shows the time elapsed from ViewModel.SelectedDate to the hovered
                // point, found through series1's points.
                var pouringTimeCableLabel = new Label { FontSize = 12, Text = StringService.GetLocalizedString("tooltip_time_pouring") + StringService.GetLocalizedString("tooltip_time_pouring_ai_current") + ":", TextColor = tootlTipLabelColor.Value, FontAttributes = FontAttributes.Bold };
                var pouringTimeCable = new Label { FontSize = 12, FontAttributes = FontAttributes.Bold, TextColor = tootlTipLabelColor.Value };
                pouringTimeCable.SetBinding(Label.TextProperty,
                    new Binding
                    {
                        Path = ".",
                        Converter = new XValueConverter((((ChartSeries)series1).ItemsSource as ObservableCollection<ChartDataModel>), ViewModel.SelectedDate.Value),
                        StringFormat = "{0}"
                    });


                var pouringTimeBodyLabel = new Label { FontSize = 12, Text = StringService.GetLocalizedString("tooltip_time_pouring") + StringService.GetLocalizedString("tooltip_time_pouring_ai_new") + ":", TextColor = tootlTipLabelColor.Value, FontAttributes = FontAttributes.Bold };
                var pouringTimeBody = new Label { FontSize = 12, FontAttributes = FontAttributes.Bold, TextColor = tootlTipLabelColor.Value };
                // Elapsed time measured from AIPouringTime and matched against series1's points.
                // The cast runs when the template is instantiated, not when it is built.
                pouringTimeBody.SetBinding(Label.TextProperty,
                    new Binding
                    {
                        Path = ".",
                        Converter = new XValueConverter((((ChartSeries)series1).ItemsSource as ObservableCollection<ChartDataModel>), (DateTime)AIPouringTime),
                        StringFormat = "{0}"

                    });

                // Layout cases: with both series visible, time is followed by the cable column,
                // and the body column only if series2 has at least one point. With series1 hidden,
                // only time and the body column are shown, whatever series2's state. With only
                // series2 hidden, only time and the cable column are shown.
                if (((ChartSeries)series1).IsVisible && ((ChartSeries)series2).IsVisible)
                {
                    ((Layout<View>)parentStack).Children.Add(stack1);
                    if ((((ChartSeries)series2).ItemsSource as ObservableCollection<ChartDataModel>).Count > 0)
                    {
                        ((Layout<View>)parentStack).Children.Add(stack2);
                    }
                }
                else
                if (!((ChartSeries)series1).IsVisible)
                {
                    ((Layout<View>)parentStack).Children.Clear();
                    ((Layout<View>)parentStack).Children.Add(time);
                    ((Layout<View>)parentStack).Children.Add(stack2);
                }
                else
                if (!((ChartSeries)series2).IsVisible)
                {
                    ((Layout<View>)parentStack).Children.Clear();
                    ((Layout<View>)parentStack).Children.Add(time);
                    ((Layout<View>)parentStack).Children.Add(stack1);
                }

                // The cable pouring-time row is added only when SelectedDate is neither null nor
                // default(DateTime).
                if (ViewModel.SelectedDate != null)
                {
                    if ((ViewModel.SelectedDate != default(DateTime)))
                    {
                        ((Layout<View>)parentStack).Children.Add(pouringTimeCableLabel);
                        ((Layout<View>)parentStack).Children.Add(pouringTimeCable);
                    }
                }

                // The AI row follows the same rule, so a constructor called without a pouring time
                // never shows it.
                if (AIPouringTime != null)
                {
                    if (AIPouringTime != default(DateTime))
                    {
                        ((Layout<View>)parentStack).Children.Add(pouringTimeBodyLabel);
                        ((Layout<View>)parentStack).Children.Add(pouringTimeBody);
                    }
                }
                return parentStack;
            });
        }

        /// <summary>
        /// Single-column tooltip showing value, unit and time for one series. It binds
        /// OriginalYValue directly instead of looking the point up in a collection.
        /// </summary>
        DataTemplate GenerateToolTipTemplate(Color tootlTipLabelColor)
        {
            return new DataTemplate(() =>
            {
                var stack = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

                var data = new Label { FontAttributes = FontAttributes.Bold, TextColor = tootlTipLabelColor, FontSize = 12 };
                data.SetBinding(Label.TextProperty, new Binding { Path = "OriginalYValue" });

                var unit = new Label { TextColor = tootlTipLabelColor, FontSize = 12 };
                unit.SetBinding(Label.TextProperty, new Binding { Path = "Unit" });

                var time = new Label { TextColor = tootlTipLabelColor, FontSize = 12 };
                time.SetBinding(Label.TextProperty, new Binding { Path = "XValue", StringFormat = "{0:MMM dd hh:mm tt}" });

                ((Layout<View>)stack).Children.Add(data);
                ((Layout<View>)stack).Children.Add(unit);
                ((Layout<View>)stack).Children.Add(time);
                return stack;
            });
        }
    }

    /// <summary>
    /// Compares the value's text with the localized cable label and picks one of two glyph strings.
    /// </summary>
    public class LabelToIcon : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                if (value.ToString().Equals(StringService.GetLocalizedString("temperature_type_cable")))
                {
                    // Returned only for an exact match with the localized cable label; any other
                    // non-null text gets the other string.
                    return "\uE0B8\uE0B8";
                }
                else
                {
                    return "\uE0B8 \uE0B8 \uE0B8";
                }
            }
            // A null value yields null, so the target shows nothing.
            return null;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // One-way only: converting back always throws.
            throw new NotImplementedException();
        }
    }

    public class Converter : IValueConverter
    {
        /// <summary>
        /// Points searched on every Convert call; captured once at construction, so later changes
        /// to the collection are seen.
        /// </summary>
        ObservableCollection<ChartDataModel> dataCollection;
        public Converter(ObservableCollection<ChartDataModel> dataCollection)
        {
            this.dataCollection = dataCollection;
        }
        /// <summary>
        /// Scans the whole collection, and the last point whose XValue equals the hovered point's
        /// wins. If nothing matches, or the value is not a ChartDataModel, the input is returned
        /// unchanged and the "{0}" format renders its ToString text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var startingValue = value as ChartDataModel;
            foreach (var data in dataCollection)
            {
                if (startingValue?.XValue == data.XValue)
                {
                    value = data.OriginalYValue;
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Returns the value unchanged; nothing is mapped back to the data.
            return value;
        }
    }
    public class XValueConverter : IValueConverter
    {

        ObservableCollection<ChartDataModel> dataCollection;
        /// <summary>
        /// Reference time from which elapsed time is measured for each hovered point.
        /// </summary>
        DateTime pouringTime;
        public XValueConverter(ObservableCollection<ChartDataModel> dataCollection, DateTime pouringTime)
        {
            this.dataCollection = dataCollection;
            this.pouringTime = pouringTime;
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var startingValue = value as ChartDataModel;
            // Stays a zero TimeSpan when no point matches, which ends in the "--" result below.
            var difference = new TimeSpan();

            foreach (var data in dataCollection)
            {
                if (startingValue?.XValue == data.XValue)
                {
                    difference = data.XValue - pouringTime;
                }
            }
            // Only whole days and hours are used; minutes are dropped. For example, 5 h 40 min
            // gives "5 " plus all_hours, and 45 minutes or any negative gap gives "--".
            if (difference.Days <= 0)
            {
                if (difference.Hours == 1)
                {
                    return string.Format("{0} " + StringService.GetLocalizedString("all_hour"), difference.Hours);
                }
                else if (difference.Hours > 1)
                {
                    return string.Format("{0} " + StringService.GetLocalizedString("all_hours"), difference.Hours);
                }
                else if (difference.Hours <= 0)
                {
                    return "--";
                }
            }
            else if (difference.Days > 0 && difference.Days == 1)
            {
                // Exactly one day: 1 day 3 h gives "1 all_day 3 all_hours", and 1 day 0 h gives "1
                // all_day" alone.
                if (difference.Hours == 1)
                {
                    return string.Format("{0} " + StringService.GetLocalizedString("all_day") + " {1} " + StringService.GetLocalizedString("all_hour"), difference.Days, difference.Hours);
                }
                else if (difference.Hours > 1)
                {
                    return string.Format("{0} " + StringService.GetLocalizedString("all_day") + " {1} " + StringService.GetLocalizedString("all_hours"), difference.Days, difference.Hours);
                }
                else if (difference.Hours <= 0)
                {
                    return string.Format("{0} " + StringService.GetLocalizedString("all_day"), difference.Days);
                }
            }
            else if (difference.Days > 1)
            {
                // More than one day uses the plural day word, for example 2 days 1 h gives "2
                // all_days 1 all_hour".
                if (difference.Hours == 1)
                {
                    return string.Format("{0} " + StringService.GetLocalizedString("all_days") + " {1} " + StringService.GetLocalizedString("all_hour"), difference.Days, difference.Hours);
                }
                else if (difference.Hours > 1)
                {
                    return string.Format("{0} " + StringService.GetLocalizedString("all_days") + " {1} " + StringService.GetLocalizedString("all_hours"), difference.Days, difference.Hours);
                }
                else if (difference.Hours <= 0)
                {
                    return string.Format("{0} " + StringService.GetLocalizedString("all_days"), difference.Days);
                }
            }
            return string.Format("{0} " + StringService.GetLocalizedString("all_days") + " {1} " + StringService.GetLocalizedString("all_hours"), difference.Days, difference.Hours);
        }
        /// <summary>
        /// Returns the value unchanged; the elapsed text is not parsed back into a time.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
