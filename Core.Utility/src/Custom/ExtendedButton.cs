using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// Button whose platform renderer filters repeated taps and then calls SendClickedCommand.
    /// Save buttons (IsSaveButton) accept taps in quicker succession than other buttons.
    /// </summary>
    public class ExtendedButton : Button
    {
        public static readonly BindableProperty IsSaveButtonProperty =
            BindableProperty.Create(nameof(IsSaveButton), typeof(bool), typeof(ExtendedButton), false);

        /// <summary>
        /// Corner radius under its older name; it sets CornerRadius.
        /// </summary>
        public static readonly BindableProperty BorderRadiusProperty =
            BindableProperty.Create(nameof(BorderRadius), typeof(int), typeof(ExtendedButton), -1,
                propertyChanged: (bindable, oldValue, newValue) => ((ExtendedButton)bindable).CornerRadius = (int)newValue);

        public bool IsSaveButton
        {
            get => (bool)GetValue(IsSaveButtonProperty);
            set => SetValue(IsSaveButtonProperty, value);
        }

        public int BorderRadius
        {
            get => (int)GetValue(BorderRadiusProperty);
            set => SetValue(BorderRadiusProperty, value);
        }

        /// <summary>
        /// Runs Command with CommandParameter when the button is enabled and the command can run.
        /// </summary>
        public void SendClickedCommand()
        {
            if (!IsEnabled)
            {
                return;
            }

            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }
    }
}
