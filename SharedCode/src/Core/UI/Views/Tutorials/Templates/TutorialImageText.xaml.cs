/*
 * Colors a tutorial template's done button, description label and background from the current
 * theme once the XAML loads, and adjusts the button margin on iOS.
 */
using Core.Utility;
using Xamarin.Forms;

namespace Core.UI.Views.Tutorials.Templates
{
    public partial class TutorialImageText : ContentView
    {
        public TutorialImageText()
        {
            // Must run first so the named controls exist before they are styled.
            InitializeComponent();
            btnDone.BackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
            btnDone.TextColor = ThemeManager.Current.PageBackgroundColor;
            lblDescription.TextColor = ThemeManager.Current.PageBackgroundColor;

            this.BackgroundColor = ThemeManager.Current.PageBackgroundColor;
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.btnDone.Margin = new Thickness(25, 19, 25, -1);
            }
        }
    }
}
