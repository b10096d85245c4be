using Core.DAL.DBModel;
using Core.UI.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.UI.Views
{
    /// <summary>
    /// The sensors of one section in the older pages (route "Sensors"); the bar shows while the
    /// sensors are scanned over Bluetooth.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorsPage : ContentPage
    {
        public SensorsViewModel ViewModel { get; private set; }

        public SensorsPage(Section section)
        {
            InitializeComponent();
            ViewModel = new SensorsViewModel(section, this, ScanningBar);
            BindingContext = ViewModel;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
