// Stand-in for the Syncfusion SfGauge controls: a circular gauge holding scales with pointers, and
// headers whose texts it shows as labels. It hands its BindingContext to its headers, scales and
// pointers so their bindings work.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.SfGauge.XForms
{
    public enum ViewAlignment { Start, Center, End }

    public enum RangeCap { None, Start, End, Both }

    public class Header : BindableObject
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Header));
        public static readonly BindableProperty TextSizeProperty = BindableProperty.Create(nameof(TextSize), typeof(double), typeof(Header), 12d);
        public static readonly BindableProperty ForegroundColorProperty = BindableProperty.Create(nameof(ForegroundColor), typeof(Color), typeof(Header), Color.Default);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(Header), FontAttributes.None);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(Header));
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(Point), typeof(Header), default(Point));
        public static readonly BindableProperty HorizontalHeaderPositionProperty = BindableProperty.Create(nameof(HorizontalHeaderPosition), typeof(ViewAlignment), typeof(Header), ViewAlignment.Center);
        public static readonly BindableProperty VerticalHeaderPositionProperty = BindableProperty.Create(nameof(VerticalHeaderPosition), typeof(ViewAlignment), typeof(Header), ViewAlignment.Center);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public double TextSize { get => (double)GetValue(TextSizeProperty); set => SetValue(TextSizeProperty, value); }
        public Color ForegroundColor { get => (Color)GetValue(ForegroundColorProperty); set => SetValue(ForegroundColorProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        /// <summary>Place in the gauge as shares of its size (0.5, 0.5 = centre).</summary>
        public Point Position { get => (Point)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public ViewAlignment HorizontalHeaderPosition { get => (ViewAlignment)GetValue(HorizontalHeaderPositionProperty); set => SetValue(HorizontalHeaderPositionProperty, value); }
        public ViewAlignment VerticalHeaderPosition { get => (ViewAlignment)GetValue(VerticalHeaderPositionProperty); set => SetValue(VerticalHeaderPositionProperty, value); }
    }

    public abstract class Pointer : BindableObject
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(Pointer), 0d);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(Pointer), Color.Default);

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class RangePointer : Pointer
    {
        /// <summary>
        /// Offset, Thickness and RangeCap are plain properties in this stub, so they cannot be
        /// bound, unlike in Syncfusion's gauge, where they are bindable properties.
        /// </summary>
        public double Offset { get; set; }
        public double Thickness { get; set; } = 10;
        public RangeCap RangeCap { get; set; }
    }

    public class Scale : BindableObject
    {
        public Scale()
        {
            Pointers.CollectionChanged += (s, e) => Adopt(e);
        }

        /// <summary>
        /// StartValue through EnableAutoInterval are plain properties in this stub, so they cannot
        /// be bound, unlike the bindable properties of Syncfusion's scale.
        /// </summary>
        public double StartValue { get; set; }
        public double EndValue { get; set; } = 100;
        public double StartAngle { get; set; } = 130;
        public double SweepAngle { get; set; } = 280;
        public double RadiusFactor { get; set; } = 1;
        public Color RimColor { get; set; } = Color.Default;
        public double RimThickness { get; set; } = 10;
        public double ScaleStartOffset { get; set; }
        public bool ShowLabels { get; set; } = true;
        public bool ShowTicks { get; set; } = true;
        public bool EnableAutoInterval { get; set; }
        public ObservableCollection<Pointer> Pointers { get; } = new ObservableCollection<Pointer>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var pointer in Pointers)
                SetInheritedBindingContext(pointer, BindingContext);
        }

        void Adopt(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (BindableObject item in e.NewItems)
                    SetInheritedBindingContext(item, BindingContext);
        }
    }

    public class SfCircularGauge : ContentView
    {
        readonly StackLayout texts = new StackLayout();

        public SfCircularGauge()
        {
            Headers.CollectionChanged += (s, e) => Rebuild();
            Scales.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (BindableObject item in e.NewItems)
                        SetInheritedBindingContext(item, BindingContext);
            };
            // Only header texts are shown, while Syncfusion's gauge also draws its scales, rims,
            // ticks, labels and pointers; here they are never drawn.
            Content = texts;
        }

        public ObservableCollection<Header> Headers { get; } = new ObservableCollection<Header>();
        public ObservableCollection<Scale> Scales { get; } = new ObservableCollection<Scale>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var header in Headers)
                SetInheritedBindingContext(header, BindingContext);
            foreach (var scale in Scales)
                SetInheritedBindingContext(scale, BindingContext);
        }

        /// <summary>One label per header, showing its text.</summary>
        void Rebuild()
        {
            texts.Children.Clear();
            foreach (var header in Headers)
            {
                SetInheritedBindingContext(header, BindingContext);
                // Header Position, both header alignments and FontFamily are ignored, so the
                // labels are stacked and centred, whereas Syncfusion places each header at its
                // Position.
                var label = new Label { HorizontalTextAlignment = TextAlignment.Center };
                label.SetBinding(Label.TextProperty, new Binding(nameof(Header.Text), source: header));
                label.SetBinding(Label.FontSizeProperty, new Binding(nameof(Header.TextSize), source: header));
                label.SetBinding(Label.TextColorProperty, new Binding(nameof(Header.ForegroundColor), source: header));
                label.SetBinding(Label.FontAttributesProperty, new Binding(nameof(Header.FontAttributes), source: header));
                texts.Children.Add(label);
            }
        }
    }
}
