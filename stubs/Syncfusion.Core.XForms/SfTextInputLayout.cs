// Stand-in for the Syncfusion SfTextInputLayout control: a layout holding a hint above its input
// view (the input view's Parent is the layout itself) and an error text shown while HasError.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ContainerType { Filled, Outlined, None }

    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : StackLayout
    {
        public static readonly BindableProperty InputViewProperty = BindableProperty.Create(nameof(InputView), typeof(View), typeof(SfTextInputLayout),
            propertyChanged: (b, o, n) => ((SfTextInputLayout)b).OnInputViewChanged((View)o, (View)n));
        public static readonly BindableProperty HintProperty = BindableProperty.Create(nameof(Hint), typeof(string), typeof(SfTextInputLayout));
        public static readonly BindableProperty IsHintAlwaysFloatedProperty = BindableProperty.Create(nameof(IsHintAlwaysFloated), typeof(bool), typeof(SfTextInputLayout), false);
        public static readonly BindableProperty HasErrorProperty = BindableProperty.Create(nameof(HasError), typeof(bool), typeof(SfTextInputLayout), false);
        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(SfTextInputLayout));
        public static readonly BindableProperty FocusedColorProperty = BindableProperty.Create(nameof(FocusedColor), typeof(Color), typeof(SfTextInputLayout), Color.Default);
        public static readonly BindableProperty UnfocusedColorProperty = BindableProperty.Create(nameof(UnfocusedColor), typeof(Color), typeof(SfTextInputLayout), Color.Default);
        /// <summary>
        /// This stub stores ContainerType, ContainerBackgroundColor and IsHintAlwaysFloated but
        /// never reads them, so every layout looks the same, with the hint label always above the
        /// input; in Syncfusion they pick the filled, outlined or bare container and keep the hint
        /// floated.
        /// </summary>
        public static readonly BindableProperty ContainerTypeProperty = BindableProperty.Create(nameof(ContainerType), typeof(ContainerType), typeof(SfTextInputLayout), ContainerType.Filled);
        public static readonly BindableProperty ContainerBackgroundColorProperty = BindableProperty.Create(nameof(ContainerBackgroundColor), typeof(Color), typeof(SfTextInputLayout), Color.Default);
        public static readonly BindableProperty EnablePasswordVisibilityToggleProperty = BindableProperty.Create(nameof(EnablePasswordVisibilityToggle), typeof(bool), typeof(SfTextInputLayout), false,
            propertyChanged: (b, o, n) => ((SfTextInputLayout)b).passwordToggle.IsVisible = (bool)n);

        readonly Label hint = new Label { FontSize = 12 };
        readonly Label error = new Label { FontSize = 12, TextColor = Color.Red, IsVisible = false };
        readonly Button passwordToggle;

        public SfTextInputLayout()
        {
            Spacing = 0;
            hint.SetBinding(Label.TextProperty, new Binding(nameof(Hint), source: this));
            error.SetBinding(Label.TextProperty, new Binding(nameof(ErrorText), source: this));
            error.SetBinding(IsVisibleProperty, new Binding(nameof(HasError), source: this));
            // The password toggle here is a text button placed under the input, unlike
            // Syncfusion's eye icon at the end of the field.
            passwordToggle = new Button { Text = "Show", IsVisible = false, Command = new Command(TogglePassword) };
            Children.Add(hint);
            Children.Add(passwordToggle);
            Children.Add(error);
        }

        public View InputView { get => (View)GetValue(InputViewProperty); set => SetValue(InputViewProperty, value); }
        public string Hint { get => (string)GetValue(HintProperty); set => SetValue(HintProperty, value); }
        public bool IsHintAlwaysFloated { get => (bool)GetValue(IsHintAlwaysFloatedProperty); set => SetValue(IsHintAlwaysFloatedProperty, value); }
        public bool HasError { get => (bool)GetValue(HasErrorProperty); set => SetValue(HasErrorProperty, value); }
        public string ErrorText { get => (string)GetValue(ErrorTextProperty); set => SetValue(ErrorTextProperty, value); }
        public Color FocusedColor { get => (Color)GetValue(FocusedColorProperty); set => SetValue(FocusedColorProperty, value); }
        public Color UnfocusedColor { get => (Color)GetValue(UnfocusedColorProperty); set => SetValue(UnfocusedColorProperty, value); }
        public ContainerType ContainerType { get => (ContainerType)GetValue(ContainerTypeProperty); set => SetValue(ContainerTypeProperty, value); }
        public Color ContainerBackgroundColor { get => (Color)GetValue(ContainerBackgroundColorProperty); set => SetValue(ContainerBackgroundColorProperty, value); }
        public bool EnablePasswordVisibilityToggle { get => (bool)GetValue(EnablePasswordVisibilityToggleProperty); set => SetValue(EnablePasswordVisibilityToggleProperty, value); }

        void OnInputViewChanged(View oldView, View newView)
        {
            if (oldView != null)
            {
                oldView.Focused -= OnFocusChanged;
                oldView.Unfocused -= OnFocusChanged;
                Children.Remove(oldView);
            }
            if (newView != null)
            {
                newView.Focused += OnFocusChanged;
                newView.Unfocused += OnFocusChanged;
                Children.Insert(1, newView);
            }
            OnFocusChanged(this, null);
        }

        void OnFocusChanged(object sender, FocusEventArgs e)
        {
            // Here the focus colours only tint the hint text; Syncfusion also applies them to the
            // container's border or underline.
            hint.TextColor = InputView != null && InputView.IsFocused ? FocusedColor : UnfocusedColor;
        }

        /// <summary>Shows or hides the password typed in an Entry input view.</summary>
        void TogglePassword()
        {
            if (InputView is Entry entry)
            {
                entry.IsPassword = !entry.IsPassword;
                passwordToggle.Text = entry.IsPassword ? "Show" : "Hide";
            }
        }
    }
}
