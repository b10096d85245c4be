// Stand-in for the Syncfusion SfCheckBox control: a Forms CheckBox with a text beside it. IsChecked
// may be null (undecided); every change of it raises StateChanged.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class StateChangedEventArgs : EventArgs
    {
        public bool? IsChecked { get; internal set; }
    }

    public class SfCheckBox : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(SfCheckBox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfCheckBox)b).OnIsCheckedChanged((bool?)n));
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfCheckBox));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfCheckBox), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfCheckBox), 14d);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(SfCheckBox), TextAlignment.Start);
        public static readonly BindableProperty CheckedColorProperty = BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(SfCheckBox), Color.Default,
            propertyChanged: (b, o, n) => ((SfCheckBox)b).UpdateColor());
        public static readonly BindableProperty UncheckedColorProperty = BindableProperty.Create(nameof(UncheckedColor), typeof(Color), typeof(SfCheckBox), Color.Default,
            propertyChanged: (b, o, n) => ((SfCheckBox)b).UpdateColor());
        /// <summary>
        /// Nothing in this stub reads CornerRadius, so the box keeps the Forms CheckBox's own
        /// corners, whereas Syncfusion rounds the box by it.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(SfCheckBox), 0d);

        readonly CheckBox box = new CheckBox();
        bool syncing;

        public SfCheckBox()
        {
            var label = new Label { VerticalOptions = LayoutOptions.Center };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            label.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));
            label.SetBinding(Label.HorizontalTextAlignmentProperty, new Binding(nameof(HorizontalTextAlignment), source: this));
            box.CheckedChanged += (s, e) =>
            {
                if (!syncing)
                    OnTapped(e.Value);
            };
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { box, label } };
            UpdateColor();
        }

        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public Color CheckedColor { get => (Color)GetValue(CheckedColorProperty); set => SetValue(CheckedColorProperty, value); }
        public Color UncheckedColor { get => (Color)GetValue(UncheckedColorProperty); set => SetValue(UncheckedColorProperty, value); }
        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }

        public event EventHandler<StateChangedEventArgs> StateChanged;

        /// <summary>What a tap on the box does; value is the box's new state.</summary>
        protected virtual void OnTapped(bool value)
        {
            IsChecked = value;
        }

        protected virtual void OnIsCheckedChanged(bool? value)
        {
            SyncBox();
            StateChanged?.Invoke(this, new StateChangedEventArgs { IsChecked = value });
        }

        /// <summary>Shows IsChecked on the box.</summary>
        protected void SyncBox()
        {
            syncing = true;
            // The Forms CheckBox has no third state, so a null IsChecked shows here as an empty
            // box, whereas Syncfusion draws an intermediate mark for it.
            box.IsChecked = IsChecked == true;
            syncing = false;
            UpdateColor();
        }

        void UpdateColor()
        {
            box.Color = IsChecked == true ? CheckedColor : UncheckedColor;
        }
    }
}
