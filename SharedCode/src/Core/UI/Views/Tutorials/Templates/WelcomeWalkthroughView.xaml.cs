/*
 * Styles a walkthrough view after its XAML loads: base color for skip and title, theme colors for
 * the done button, and a white background.
 */
using Core.Utility;
using Xamarin.Forms;

namespace Core.UI.Views.Tutorials.Templates
{
	public partial class WelcomeWalkthroughView : ContentView
	{
		public WelcomeWalkthroughView()
		{
			// Runs first because it creates btnSkip, title and btnDone, which the lines below then
			// color.
			InitializeComponent ();

            btnSkip.TextColor = GTColor.getLannelorBaseColor();
            title.TextColor = GTColor.getLannelorBaseColor();
            btnDone.BackgroundColor = ThemeManager.Current.LannelorBackgroundColor;

            this.BackgroundColor = Color.White;
            btnDone.TextColor = ThemeManager.Current.NavToolBarTextColor;

		}
	}
}
