// Stand-in for the Syncfusion SfChart control: a Forms view holding axes, series, legend and
// behaviours, passing its BindingContext to them; GetStream draws it as a PNG.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class SfChart : View
    {
        public static readonly BindableProperty SeriesProperty = BindableProperty.Create(nameof(Series), typeof(ChartSeriesCollection), typeof(SfChart),
            defaultValueCreator: b => ((SfChart)b).Track(new ChartSeriesCollection()), propertyChanged: (b, o, n) => ((SfChart)b).Track((ChartSeriesCollection)n));
        public static readonly BindableProperty ChartBehaviorsProperty = BindableProperty.Create(nameof(ChartBehaviors), typeof(ChartBehaviorCollection), typeof(SfChart),
            defaultValueCreator: b => ((SfChart)b).Track(new ChartBehaviorCollection()), propertyChanged: (b, o, n) => ((SfChart)b).Track((ChartBehaviorCollection)n));
        public static readonly BindableProperty PrimaryAxisProperty = BindableProperty.Create(nameof(PrimaryAxis), typeof(ChartAxis), typeof(SfChart),
            propertyChanged: (b, o, n) => ((SfChart)b).Adopt(n));
        public static readonly BindableProperty SecondaryAxisProperty = BindableProperty.Create(nameof(SecondaryAxis), typeof(ChartAxis), typeof(SfChart),
            propertyChanged: (b, o, n) => ((SfChart)b).Adopt(n));
        public static readonly BindableProperty LegendProperty = BindableProperty.Create(nameof(Legend), typeof(ChartLegend), typeof(SfChart),
            propertyChanged: (b, o, n) => ((SfChart)b).Adopt(n));

        public ChartSeriesCollection Series { get => (ChartSeriesCollection)GetValue(SeriesProperty); set => SetValue(SeriesProperty, value); }
        public ChartBehaviorCollection ChartBehaviors { get => (ChartBehaviorCollection)GetValue(ChartBehaviorsProperty); set => SetValue(ChartBehaviorsProperty, value); }
        public ChartAxis PrimaryAxis { get => (ChartAxis)GetValue(PrimaryAxisProperty); set => SetValue(PrimaryAxisProperty, value); }
        public ChartAxis SecondaryAxis { get => (ChartAxis)GetValue(SecondaryAxisProperty); set => SetValue(SecondaryAxisProperty, value); }
        public ChartLegend Legend { get => (ChartLegend)GetValue(LegendProperty); set => SetValue(LegendProperty, value); }

        public event EventHandler<ChartLegendItemClickedEventArgs> LegendItemClicked;

        /// <summary>Every axis in use: primary, secondary and the series' own Y axes.</summary>
        public IEnumerable<ChartAxis> Axes =>
            new[] { PrimaryAxis, SecondaryAxis }.Concat(Series.Select(s => s.YAxis)).Where(a => a != null).Distinct();

        /// <summary>The legend's entries, one per series shown on the legend.</summary>
        public IList<ChartLegendItem> LegendItems
        {
            get
            {
                if (legendItems == null)
                    legendItems = Series.Where(s => s.IsVisibleOnLegend).Select(s => new ChartLegendItem(s)).ToList();
                return legendItems;
            }
        }
        List<ChartLegendItem> legendItems;

        /// <summary>
        /// What a tap on a legend entry does: with ToggleSeriesVisibility the series is hidden or
        /// shown again, then LegendItemClicked is raised.
        /// </summary>
        public void TapLegendItem(ChartLegendItem item)
        {
            // Syncfusion's chart has no public TapLegendItem and reacts to real touches on its
            // legend; this method only lets a host imitate such a tap.
            if (Legend != null && Legend.ToggleSeriesVisibility)
            {
                item.Series.IsVisible = !item.Series.IsVisible;
                item.IsEnabled = item.Series.IsVisible;
            }
            LegendItemClicked?.Invoke(this, new ChartLegendItemClickedEventArgs { LegendItem = item });
        }

        /// <summary>A PNG picture of the chart at its requested size.</summary>
        public Stream GetStream()
        {
            var width = WidthRequest > 0 ? WidthRequest : Width > 0 ? Width : 600;
            var height = HeightRequest > 0 ? HeightRequest : Height > 0 ? Height : 400;
            return ChartImage.Draw(this, (int)Math.Ceiling(width), (int)Math.Ceiling(height));
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var part in new BindableObject[] { PrimaryAxis, SecondaryAxis, Legend }.Concat(Series).Concat(ChartBehaviors))
                Adopt(part);
        }

        void Adopt(object part)
        {
            if (part is ChartBehavior behavior)
                behavior.Chart = this;
            if (part is BindableObject bindable)
                SetInheritedBindingContext(bindable, BindingContext);
        }

        T Track<T>(T items) where T : INotifyCollectionChanged, IEnumerable<BindableObject>
        {
            if (items == null)
                return items;
            foreach (var item in items)
                Adopt(item);
            items.CollectionChanged += (s, e) =>
            {
                legendItems = null;
                if (e.NewItems != null)
                    foreach (var item in e.NewItems)
                        Adopt(item);
            };
            legendItems = null;
            return items;
        }
    }
}
