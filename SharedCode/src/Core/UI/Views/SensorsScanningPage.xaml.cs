using Core.DAL.DBModel;
using Core.UI.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.UI.Views
{
    /// <summary>
    /// The sensors found by a Bluetooth scan (route "SensorsScanning"): to tag one in the section,
    /// or, without a section, to open the data of a tagged one.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorsScanningPage : ContentPage
    {
        public SensorsScanningViewModel ViewModel { get; private set; }

        public SensorsScanningPage() : this(null)
        {
        }

        public SensorsScanningPage(Section section)
        {
            InitializeComponent();
            ViewModel = new SensorsScanningViewModel(this, section, ScanningBar);
            BindingContext = ViewModel;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
