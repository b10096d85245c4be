/*
 * Content view for the first welcome walkthrough page; it loads its XAML layout, then gives the
 * page and its skip button one shared color.
 */
using Xamarin.Forms;
using Core.Utility;
using Core.DAL.SmartRock;
using Core.Utility.Localization;

namespace Core.UI.Views.Tutorials.Templates
{
	public partial class WelcomeWalkthroughFirstPage : ContentView
	{
		public WelcomeWalkthroughFirstPage()
		{
			InitializeComponent();

            // This must come after InitializeComponent, because btnSkip is only assigned once the
            // XAML has been loaded.
            BackgroundColor = GTColor.getLannelorBaseColor();
            btnSkip.BackgroundColor = GTColor.getLannelorBaseColor();
		}
    }
}
