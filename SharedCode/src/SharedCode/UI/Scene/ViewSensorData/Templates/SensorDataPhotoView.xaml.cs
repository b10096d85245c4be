/*
 * Content view whose layout comes entirely from its XAML, compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SharedCode.UI.Scene.ViewSensorData.Templates
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SensorDataPhotoView : ContentView
	{
		public SensorDataPhotoView()
		{
			// Builds the controls declared in the XAML; they stay null until this runs.
			InitializeComponent();

		}
	}
}
