using Core.UI.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.UI.Views
{
    /// <summary>
    /// The thresholds list of the older pages (route "Thresholds"): edit thresholds, or pick one
    /// for the sensor form that opened it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThresholdsPage : ContentPage
    {
        public ThresholdsViewModel ViewModel { get; private set; }

        public ThresholdsPage() : this(ThresholdsPageOpenType.Edit)
        {
        }

        public ThresholdsPage(ThresholdsPageOpenType openType)
        {
            InitializeComponent();
            ViewModel = new ThresholdsViewModel(this, openType);
            BindingContext = ViewModel;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        public ThresholdsPage(NewSensorViewModel sensorViewModel, ThresholdsPageOpenType openType) : this(openType)
        {
            ViewModel.SensorViewModel = sensorViewModel;
        }
    }
}
