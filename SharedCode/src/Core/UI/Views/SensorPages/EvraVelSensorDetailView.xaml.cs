/*
 * Builds a XAML-compiled sensor detail view whose bindings resolve against the view model passed
 * to its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Core.UI.ViewModels.SensorDataPageViewModels;

namespace Core.UI.Views.SensorPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EvraVelSensorDetailView : ContentView
    {
        public EvraVelSensorDetailView(SensorDetailViewModel viewModel)
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so the XAML-declared bindings use this view
            // model.
            BindingContext = viewModel;
        }
    }
}
