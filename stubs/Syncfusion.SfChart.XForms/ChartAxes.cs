// Stand-in for the Syncfusion SfChart control: axes. An axis knows its range and makes its labels,
// passing each through LabelCreated so callers can rewrite it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class ChartAxisLabelEventArgs : EventArgs
    {
        public string LabelContent { get; set; }
        public double Position { get; internal set; }
    }

    public abstract class ChartAxis : ChartElement
    {
        public static readonly BindableProperty TitleProperty = Child<ChartAxisTitle>(nameof(Title));
        public static readonly BindableProperty LabelStyleProperty = Child<ChartAxisLabelStyle>(nameof(LabelStyle));
        public static readonly BindableProperty MajorGridLineStyleProperty = Child<ChartLineStyle>(nameof(MajorGridLineStyle));
        public static readonly BindableProperty MinorTickStyleProperty = Child<ChartAxisTickStyle>(nameof(MinorTickStyle));
        public static readonly BindableProperty ShowMajorGridLinesProperty = Property<ChartAxis, bool>(nameof(ShowMajorGridLines), true);
        public static readonly BindableProperty ShowMinorGridLinesProperty = Property<ChartAxis, bool>(nameof(ShowMinorGridLines), true);
        public static readonly BindableProperty MinorTicksPerIntervalProperty = Property<ChartAxis, int>(nameof(MinorTicksPerInterval));
        public static readonly BindableProperty OpposedPositionProperty = Property<ChartAxis, bool>(nameof(OpposedPosition));
        public static readonly BindableProperty EdgeLabelsVisibilityModeProperty = Property<ChartAxis, EdgeLabelsVisibilityMode>(nameof(EdgeLabelsVisibilityMode));
        public static readonly BindableProperty IsVisibleProperty = Property<ChartAxis, bool>(nameof(IsVisible), true);
        public static readonly BindableProperty ZoomFactorProperty = Property<ChartAxis, double>(nameof(ZoomFactor), 1d);
        public static readonly BindableProperty ZoomPositionProperty = Property<ChartAxis, double>(nameof(ZoomPosition), 0d);

        static BindableProperty Child<T>(string name) where T : BindableObject, new()
        {
            return BindableProperty.Create(name, typeof(T), typeof(ChartAxis), defaultValueCreator: b => new T(),
                propertyChanged: (b, o, n) => ((ChartElement)b).Adopt((BindableObject)n));
        }

        public string Name { get; set; }
        public ChartAxisTitle Title { get => (ChartAxisTitle)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ChartAxisLabelStyle LabelStyle { get => (ChartAxisLabelStyle)GetValue(LabelStyleProperty); set => SetValue(LabelStyleProperty, value); }
        public ChartLineStyle MajorGridLineStyle { get => (ChartLineStyle)GetValue(MajorGridLineStyleProperty); set => SetValue(MajorGridLineStyleProperty, value); }
        public ChartAxisTickStyle MinorTickStyle { get => (ChartAxisTickStyle)GetValue(MinorTickStyleProperty); set => SetValue(MinorTickStyleProperty, value); }
        public bool ShowMajorGridLines { get => (bool)GetValue(ShowMajorGridLinesProperty); set => SetValue(ShowMajorGridLinesProperty, value); }
        public bool ShowMinorGridLines { get => (bool)GetValue(ShowMinorGridLinesProperty); set => SetValue(ShowMinorGridLinesProperty, value); }
        public int MinorTicksPerInterval { get => (int)GetValue(MinorTicksPerIntervalProperty); set => SetValue(MinorTicksPerIntervalProperty, value); }
        public bool OpposedPosition { get => (bool)GetValue(OpposedPositionProperty); set => SetValue(OpposedPositionProperty, value); }
        public EdgeLabelsVisibilityMode EdgeLabelsVisibilityMode { get => (EdgeLabelsVisibilityMode)GetValue(EdgeLabelsVisibilityModeProperty); set => SetValue(EdgeLabelsVisibilityModeProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        /// <summary>Share of the range in view (1 = all of it).</summary>
        public double ZoomFactor { get => (double)GetValue(ZoomFactorProperty); set => SetValue(ZoomFactorProperty, value); }
        /// <summary>Start of the view as a share of the range (0..1).</summary>
        public double ZoomPosition { get => (double)GetValue(ZoomPositionProperty); set => SetValue(ZoomPositionProperty, value); }

        public event EventHandler<ChartAxisLabelEventArgs> LabelCreated;

        protected override IEnumerable<BindableObject> ChartChildren =>
            new BindableObject[] { Title, LabelStyle, MajorGridLineStyle, MinorTickStyle }.Concat(StripLineItems.Cast<BindableObject>());

        internal abstract IEnumerable StripLineItems { get; }

        /// <summary>The axis range for the given data range: set bounds win, else the data's, padded.</summary>
        internal abstract (double Min, double Max) GetRange(double dataMin, double dataMax);

        /// <summary>Text of a label at an axis value, before LabelCreated.</summary>
        internal abstract string FormatLabel(double value);

        /// <summary>Makes the label shown at an axis value, letting LabelCreated change its text.</summary>
        public string CreateLabel(double value)
        {
            var args = new ChartAxisLabelEventArgs { LabelContent = FormatLabel(value), Position = value };
            LabelCreated?.Invoke(this, args);
            return args.LabelContent;
        }

        /// <summary>The part of a range that the zoom leaves in view.</summary>
        internal (double Min, double Max) Visible(double min, double max)
        {
            var factor = ZoomFactor <= 0 || ZoomFactor > 1 ? 1 : ZoomFactor;
            var start = min + (max - min) * Math.Max(0, Math.Min(1 - factor, ZoomPosition));
            return (start, start + (max - min) * factor);
        }
    }

    public class NumericalAxis : ChartAxis
    {
        public static readonly BindableProperty MinimumProperty = Property<NumericalAxis, double?>(nameof(Minimum));
        public static readonly BindableProperty MaximumProperty = Property<NumericalAxis, double?>(nameof(Maximum));
        public static readonly BindableProperty RangePaddingProperty = Property<NumericalAxis, NumericalPadding>(nameof(RangePadding), NumericalPadding.Auto);
        public static readonly BindableProperty StripLinesProperty = BindableProperty.Create(nameof(StripLines), typeof(NumericalStripLineCollection), typeof(NumericalAxis),
            defaultValueCreator: b => ((NumericalAxis)b).Track(new NumericalStripLineCollection()), propertyChanged: (b, o, n) => ((NumericalAxis)b).Track((NumericalStripLineCollection)n));

        public double? Minimum { get => (double?)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double? Maximum { get => (double?)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public NumericalPadding RangePadding { get => (NumericalPadding)GetValue(RangePaddingProperty); set => SetValue(RangePaddingProperty, value); }
        public NumericalStripLineCollection StripLines { get => (NumericalStripLineCollection)GetValue(StripLinesProperty); set => SetValue(StripLinesProperty, value); }

        NumericalStripLineCollection Track(NumericalStripLineCollection lines)
        {
            AdoptItems(lines);
            return lines;
        }

        internal override IEnumerable StripLineItems => StripLines ?? new NumericalStripLineCollection();

        internal override (double Min, double Max) GetRange(double dataMin, double dataMax)
        {
            // Auto and Additional both widen each end by 5% of the data span, and Round, None and
            // Normal add nothing. In Syncfusion, Round and Additional work in whole intervals
            // instead, with Additional adding one interval at each end.
            var pad = RangePadding == NumericalPadding.Additional || RangePadding == NumericalPadding.Auto ? (dataMax - dataMin) * 0.05 : 0;
            var min = Minimum ?? dataMin - pad;
            var max = Maximum ?? dataMax + pad;
            if (max <= min)
                max = min + 1;
            return (min, max);
        }

        internal override string FormatLabel(double value)
        {
            return value.ToString(string.IsNullOrEmpty(LabelStyle?.LabelFormat) ? "0.##" : LabelStyle.LabelFormat, CultureInfo.CurrentCulture);
        }
    }

    public class DateTimeAxis : ChartAxis
    {
        public static readonly BindableProperty IntervalTypeProperty = Property<DateTimeAxis, DateTimeIntervalType>(nameof(IntervalType), DateTimeIntervalType.Auto);
        public static readonly BindableProperty RangePaddingProperty = Property<DateTimeAxis, DateTimeRangePadding>(nameof(RangePadding), DateTimeRangePadding.Auto);
        public static readonly BindableProperty StripLinesProperty = BindableProperty.Create(nameof(StripLines), typeof(DateTimeStripLineCollection), typeof(DateTimeAxis),
            defaultValueCreator: b => ((DateTimeAxis)b).Track(new DateTimeStripLineCollection()), propertyChanged: (b, o, n) => ((DateTimeAxis)b).Track((DateTimeStripLineCollection)n));

        public DateTimeIntervalType IntervalType { get => (DateTimeIntervalType)GetValue(IntervalTypeProperty); set => SetValue(IntervalTypeProperty, value); }
        public DateTimeRangePadding RangePadding { get => (DateTimeRangePadding)GetValue(RangePaddingProperty); set => SetValue(RangePaddingProperty, value); }
        public DateTimeStripLineCollection StripLines { get => (DateTimeStripLineCollection)GetValue(StripLinesProperty); set => SetValue(StripLinesProperty, value); }

        DateTimeStripLineCollection Track(DateTimeStripLineCollection lines)
        {
            AdoptItems(lines);
            return lines;
        }

        internal override IEnumerable StripLineItems => StripLines ?? new DateTimeStripLineCollection();

        /// <summary>
        /// This DateTimeAxis has no Minimum or Maximum, so only the data and RangePadding set its
        /// range. Syncfusion's DateTimeAxis has settable Minimum and Maximum bounds that fix the
        /// range.
        /// </summary>
        internal override (double Min, double Max) GetRange(double dataMin, double dataMax)
        {
            if (dataMax <= dataMin)
                dataMax = dataMin + 1;
            var pad = RangePadding == DateTimeRangePadding.Additional ? (dataMax - dataMin) * 0.05 : 0;
            return (dataMin - pad, dataMax + pad);
        }

        /// <summary>Axis values are OLE automation dates; the label uses LabelStyle.LabelFormat.</summary>
        internal override string FormatLabel(double value)
        {
            var format = string.IsNullOrEmpty(LabelStyle?.LabelFormat) ? "g" : LabelStyle.LabelFormat;
            return DateTime.FromOADate(value).ToString(format, CultureInfo.CurrentCulture);
        }
    }
}
