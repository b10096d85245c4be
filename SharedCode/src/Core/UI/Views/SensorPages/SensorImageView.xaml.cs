/*
 * Shows a compiled XAML view whose bindings read from the sensor data view model passed in.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using Core.UI.ViewModels;

namespace Core.UI.Views.SensorPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorImageView : ContentView
    {
        public SensorImageView(SensorDataViewModel sensorDataViewModel)
        {
            InitializeComponent();

            // Child elements built by InitializeComponent inherit this context, so their XAML
            // bindings resolve against this view model.
            BindingContext = sensorDataViewModel;
        }
    }
}
