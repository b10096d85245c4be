using Core.UI.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.UI.Views
{
    /// <summary>
    /// The mixes list of the older pages (route "SRMixes"): edit mixes, or pick one for the
    /// sensor data page or the sensor form that opened it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SRMixesPage : ContentPage
    {
        public SRMixesViewModel ViewModel { get; private set; }

        public SRMixesPage() : this(SRMixesPageOpenType.Edit)
        {
        }

        public SRMixesPage(SRMixesPageOpenType openType)
        {
            InitializeComponent();
            ViewModel = new SRMixesViewModel(this, openType);
            BindingContext = ViewModel;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        public SRMixesPage(SensorDataViewModel dataViewModel, SRMixesPageOpenType openType) : this(openType)
        {
            ViewModel.DataViewModel = dataViewModel;
            dataViewModel.mixPage = this;
        }

        public SRMixesPage(NewSensorViewModel sensorViewModel, SRMixesPageOpenType openType) : this(openType)
        {
            ViewModel.SensorViewModel = sensorViewModel;
        }
    }
}
