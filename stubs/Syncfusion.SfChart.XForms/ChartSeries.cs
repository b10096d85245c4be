// Stand-in for the Syncfusion SfChart control: series. A series holds its ItemsSource and reads
// each item's X and Y values through XBindingPath and YBindingPath.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public abstract class ChartSeries : ChartElement
    {
        public static readonly BindableProperty ItemsSourceProperty = Property<ChartSeries, object>(nameof(ItemsSource));
        public static readonly BindableProperty XBindingPathProperty = Property<ChartSeries, string>(nameof(XBindingPath));
        public static readonly BindableProperty YBindingPathProperty = Property<ChartSeries, string>(nameof(YBindingPath));
        public static readonly BindableProperty ColorProperty = Property<ChartSeries, Color>(nameof(Color), Color.Default);
        public static readonly BindableProperty LabelProperty = Property<ChartSeries, string>(nameof(Label));
        public static readonly BindableProperty IsVisibleProperty = Property<ChartSeries, bool>(nameof(IsVisible), true);
        public static readonly BindableProperty IsVisibleOnLegendProperty = Property<ChartSeries, bool>(nameof(IsVisibleOnLegend), true);
        public static readonly BindableProperty EnableTooltipProperty = Property<ChartSeries, bool>(nameof(EnableTooltip));
        public static readonly BindableProperty TooltipTemplateProperty = Property<ChartSeries, DataTemplate>(nameof(TooltipTemplate));
        public static readonly BindableProperty TrackballLabelTemplateProperty = Property<ChartSeries, DataTemplate>(nameof(TrackballLabelTemplate));
        public static readonly BindableProperty OpacityProperty = Property<ChartSeries, double>(nameof(Opacity), 1d);
        public static readonly BindableProperty EnableAntiAliasingProperty = Property<ChartSeries, bool>(nameof(EnableAntiAliasing), true);
        public static readonly BindableProperty LegendIconProperty = Property<ChartSeries, ChartLegendIcon>(nameof(LegendIcon), ChartLegendIcon.Rectangle);
        public static readonly BindableProperty ListenPropertyChangeProperty = Property<ChartSeries, bool>(nameof(ListenPropertyChange));
        public static readonly BindableProperty YAxisProperty = Property<ChartSeries, ChartAxis>(nameof(YAxis), changed: (b, o, n) => ((ChartElement)b).Adopt((BindableObject)n));

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string XBindingPath { get => (string)GetValue(XBindingPathProperty); set => SetValue(XBindingPathProperty, value); }
        public string YBindingPath { get => (string)GetValue(YBindingPathProperty); set => SetValue(YBindingPathProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsVisibleOnLegend { get => (bool)GetValue(IsVisibleOnLegendProperty); set => SetValue(IsVisibleOnLegendProperty, value); }
        public bool EnableTooltip { get => (bool)GetValue(EnableTooltipProperty); set => SetValue(EnableTooltipProperty, value); }
        public DataTemplate TooltipTemplate { get => (DataTemplate)GetValue(TooltipTemplateProperty); set => SetValue(TooltipTemplateProperty, value); }
        public DataTemplate TrackballLabelTemplate { get => (DataTemplate)GetValue(TrackballLabelTemplateProperty); set => SetValue(TrackballLabelTemplateProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public bool EnableAntiAliasing { get => (bool)GetValue(EnableAntiAliasingProperty); set => SetValue(EnableAntiAliasingProperty, value); }
        public ChartLegendIcon LegendIcon { get => (ChartLegendIcon)GetValue(LegendIconProperty); set => SetValue(LegendIconProperty, value); }
        public bool ListenPropertyChange { get => (bool)GetValue(ListenPropertyChangeProperty); set => SetValue(ListenPropertyChangeProperty, value); }
        /// <summary>The axis the Y values are measured on; null means the chart's SecondaryAxis.</summary>
        public ChartAxis YAxis { get => (ChartAxis)GetValue(YAxisProperty); set => SetValue(YAxisProperty, value); }

        protected override IEnumerable<BindableObject> ChartChildren => new BindableObject[] { YAxis };

        /// <summary>The items' (x, y) values: numbers as they are, dates as OLE automation dates.</summary>
        public IList<(double X, double Y, object Item)> GetPoints()
        {
            var points = new List<(double, double, object)>();
            if (!(ItemsSource is IEnumerable items))
                return points;
            foreach (var item in items)
            {
                if (item == null)
                    continue;
                var x = ToDouble(Read(item, XBindingPath));
                var y = ToDouble(Read(item, YBindingPath));
                // An item whose Y is NaN is dropped, so the drawn line joins its neighbours.
                // SfChart by default shows such an empty point as a gap.
                if (x.HasValue && y.HasValue && !double.IsNaN(y.Value))
                    points.Add((x.Value, y.Value, item));
            }
            return points;
        }

        static object Read(object item, string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            object value = item;
            foreach (var part in path.Split('.'))
            {
                if (value == null)
                    return null;
                value = value.GetType().GetProperty(part)?.GetValue(value);
            }
            return value;
        }

        static double? ToDouble(object value)
        {
            switch (value)
            {
                case null: return null;
                case DateTime date: return date.ToOADate();
                case DateTimeOffset offset: return offset.DateTime.ToOADate();
                case IConvertible convertible:
                    try { return convertible.ToDouble(System.Globalization.CultureInfo.InvariantCulture); }
                    catch (FormatException) { return null; }
                    catch (InvalidCastException) { return null; }
                default: return null;
            }
        }
    }

    public abstract class XyDataSeries : ChartSeries
    {
        public static readonly BindableProperty StrokeWidthProperty = Property<XyDataSeries, double>(nameof(StrokeWidth), 2d);
        public static readonly BindableProperty StrokeDashArrayProperty = Property<XyDataSeries, double[]>(nameof(StrokeDashArray));

        public double StrokeWidth { get => (double)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }
        public double[] StrokeDashArray { get => (double[])GetValue(StrokeDashArrayProperty); set => SetValue(StrokeDashArrayProperty, value); }
    }

    public class LineSeries : XyDataSeries
    {
    }

    public class FastLineSeries : XyDataSeries
    {
    }

    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
    }
}
