/*
 * Displays sensor details as a XAML content view whose bindings read from the supplied view model.
 */
namespace Core.UI.Views.SensorPages
{
    using Core.UI.ViewModels.SensorDataPageViewModels;
    using Xamarin.Forms;

    public partial class SensorDetailView : ContentView
    {
        public SensorDetailView(SensorDetailViewModel viewModel)
        {
            this.InitializeComponent();
            // Bindings declared in the XAML resolve against this view model.
            this.BindingContext = viewModel;
        }
    }
}
