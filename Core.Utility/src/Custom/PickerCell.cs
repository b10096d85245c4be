/*
 * Puts a Picker under the FormCell title and forwards the cell's ItemsSource, SelectedItem, Title
 * and IsEnabled to it, through bindings sourced on the cell. SelectedItem runs both ways. A choice
 * made in the picker reaches the cell, and from there any TwoWay binding placed on it.
 */
using System.Collections;
using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// Form row with a title and a picker over ItemsSource; SelectedItem is bound two-way and
    /// ItemDisplayBinding names what each item shows.
    /// </summary>
    public class PickerCell : FormCell
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(PickerCell), default(IList));

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(PickerCell), default(object), BindingMode.TwoWay);

        /// <summary>
        /// The change handler writes straight to the base TitleLabel. None is the default, and no
        /// handler runs for an unchanged value, so the label keeps its own style until a different
        /// value is set.
        /// </summary>
        public static readonly BindableProperty TitleFontAttributeProperty =
            BindableProperty.Create(nameof(TitleFontAttribute), typeof(FontAttributes), typeof(PickerCell), FontAttributes.None,
                propertyChanged: (bindable, oldValue, newValue) => ((PickerCell)bindable).TitleLabel.FontAttributes = (FontAttributes)newValue);

        readonly Picker _picker;

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public FontAttributes TitleFontAttribute
        {
            get => (FontAttributes)GetValue(TitleFontAttributeProperty);
            set => SetValue(TitleFontAttributeProperty, value);
        }

        /// <summary>
        /// A plain pass-through to the inner Picker rather than a bindable property, so it is
        /// assigned directly and cannot itself be data-bound.
        /// </summary>
        public BindingBase ItemDisplayBinding
        {
            get => _picker.ItemDisplayBinding;
            set => _picker.ItemDisplayBinding = value;
        }

        public PickerCell()
        {
            _picker = new Picker();
            _picker.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(ItemsSource), source: this));
            _picker.SetBinding(Picker.SelectedItemProperty, new Binding(nameof(SelectedItem), BindingMode.TwoWay, source: this));
            // Title feeds both the base title label and the picker's own prompt.
            _picker.SetBinding(Picker.TitleProperty, new Binding(nameof(Title), source: this));
            _picker.SetBinding(VisualElement.IsEnabledProperty, new Binding(nameof(IsEnabled), source: this));
            AddContent(_picker);
        }
    }
}
