// Stand-in for the Syncfusion SfSegmentedControl control: one button per ItemsSource entry; a tap
// selects that segment and raises SelectionChanged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public int Index { get; internal set; }
        public object Value { get; internal set; }
    }

    public class SelectionIndicatorSettings : BindableObject
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(SelectionIndicatorSettings), Color.Default);
        /// <summary>
        /// Nothing in this stub reads the indicator's CornerRadius, whereas Syncfusion rounds the
        /// selection indicator by it.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(SelectionIndicatorSettings), 0d);

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public class SfSegmentedControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(SfSegmentedControl),
            propertyChanged: (b, o, n) => ((SfSegmentedControl)b).OnItemsSourceChanged(o, n));
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfSegmentedControl), -1, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfSegmentedControl)b).OnSelectedIndexChanged((int)n));
        public static readonly BindableProperty ColorProperty = Styled(nameof(Color), typeof(Color), Color.Default);
        public static readonly BindableProperty BorderColorProperty = Styled(nameof(BorderColor), typeof(Color), Color.Default);
        public static readonly BindableProperty FontColorProperty = Styled(nameof(FontColor), typeof(Color), Color.Default);
        public static readonly BindableProperty SelectionTextColorProperty = Styled(nameof(SelectionTextColor), typeof(Color), Color.Default);
        public static readonly BindableProperty SegmentBackgroundColorProperty = Styled(nameof(SegmentBackgroundColor), typeof(Color), Color.Default);
        public static readonly BindableProperty FontAttributesProperty = Styled(nameof(FontAttributes), typeof(FontAttributes), FontAttributes.None);
        public static readonly BindableProperty CornerRadiusProperty = Styled(nameof(CornerRadius), typeof(double), 0d);
        public static readonly BindableProperty SegmentHeightProperty = Styled(nameof(SegmentHeight), typeof(double), -1d);
        public static readonly BindableProperty SegmentWidthProperty = Styled(nameof(SegmentWidth), typeof(double), -1d);
        public static readonly BindableProperty SegmentPaddingProperty = Styled(nameof(SegmentPadding), typeof(double), 0d);
        public static readonly BindableProperty SelectionIndicatorSettingsProperty = Styled(nameof(SelectionIndicatorSettings), typeof(SelectionIndicatorSettings), null);

        static BindableProperty Styled(string name, Type type, object defaultValue) =>
            BindableProperty.Create(name, type, typeof(SfSegmentedControl), defaultValue, propertyChanged: (b, o, n) => ((SfSegmentedControl)b).UpdateLook());

        readonly StackLayout row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        readonly List<Button> segments = new List<Button>();

        public SfSegmentedControl()
        {
            Content = row;
        }

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public Color FontColor { get => (Color)GetValue(FontColorProperty); set => SetValue(FontColorProperty, value); }
        public Color SelectionTextColor { get => (Color)GetValue(SelectionTextColorProperty); set => SetValue(SelectionTextColorProperty, value); }
        public Color SegmentBackgroundColor { get => (Color)GetValue(SegmentBackgroundColorProperty); set => SetValue(SegmentBackgroundColorProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public double SegmentHeight { get => (double)GetValue(SegmentHeightProperty); set => SetValue(SegmentHeightProperty, value); }
        public double SegmentWidth { get => (double)GetValue(SegmentWidthProperty); set => SetValue(SegmentWidthProperty, value); }
        public double SegmentPadding { get => (double)GetValue(SegmentPaddingProperty); set => SetValue(SegmentPaddingProperty, value); }
        public SelectionIndicatorSettings SelectionIndicatorSettings { get => (SelectionIndicatorSettings)GetValue(SelectionIndicatorSettingsProperty); set => SetValue(SelectionIndicatorSettingsProperty, value); }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        void OnItemsSourceChanged(object oldSource, object newSource)
        {
            if (oldSource is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= OnSourceCollectionChanged;
            if (newSource is INotifyCollectionChanged newObservable)
                newObservable.CollectionChanged += OnSourceCollectionChanged;
            Rebuild();
        }

        void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        IList<object> Items => (ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();

        void Rebuild()
        {
            row.Children.Clear();
            segments.Clear();
            var items = Items;
            for (var i = 0; i < items.Count; i++)
            {
                var index = i;
                // A segment's text is always the item's ToString(), so an object without its own
                // ToString shows its type name.
                var button = new Button { Text = items[i]?.ToString(), Command = new Command(() => SelectedIndex = index) };
                segments.Add(button);
                row.Children.Add(button);
            }
            UpdateLook();
        }

        void OnSelectedIndexChanged(int index)
        {
            UpdateLook();
            var items = Items;
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { Index = index, Value = index >= 0 && index < items.Count ? items[index] : null });
        }

        void UpdateLook()
        {
            BackgroundColor = Color;
            for (var i = 0; i < segments.Count; i++)
            {
                var selected = i == SelectedIndex;
                var button = segments[i];
                button.TextColor = selected ? SelectionTextColor : FontColor;
                // This stub marks the selected segment only by recolouring its button; a null
                // SelectionIndicatorSettings gives Color.Default. Syncfusion instead draws a
                // separate selection indicator over the segments.
                button.BackgroundColor = selected ? SelectionIndicatorSettings?.Color ?? Color.Default : SegmentBackgroundColor;
                button.FontAttributes = FontAttributes;
                button.BorderColor = BorderColor;
                // This stub sets CornerRadius and BorderColor on every segment button, with the
                // radius truncated (7.9 becomes 7), whereas Syncfusion applies them to the
                // control's outer border.
                button.CornerRadius = (int)CornerRadius;
                button.Padding = new Thickness(SegmentPadding);
                button.HeightRequest = SegmentHeight;
                button.WidthRequest = SegmentWidth;
            }
        }
    }
}
