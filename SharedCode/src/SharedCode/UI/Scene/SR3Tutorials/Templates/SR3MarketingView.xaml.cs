/*
 * Code-behind for a Xamarin.Forms ContentView that only loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SharedCode.UI.Scene.SR3Tutorials.Templates 
{
	public partial class SR3MarketingView : ContentView 
    {
		public SR3MarketingView ()
		{
			// Builds the XAML-declared elements; named elements are null until this runs.
			InitializeComponent ();
		}
	}
}
