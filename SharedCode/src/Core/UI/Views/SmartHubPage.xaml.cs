using Core.UI.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.UI.Views
{
    /// <summary>
    /// SmartHub mode (route "SmartHub", modal): switching it on first asks for the background
    /// location disclosure; the last scan and download run is listed below.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmartHubPage : ContentPage
    {
        public SmartHubSettingsViewModel ViewModel { get; private set; }

        public SmartHubPage()
        {
            InitializeComponent();
            ViewModel = new SmartHubSettingsViewModel(this);
            BindingContext = ViewModel;
        }

        /// <summary>
        /// On: the disclosure popup asks first and its Accept turns the hub on. Off: the hub stops
        /// at once.
        /// </summary>
        void HubSwitch_OnToggled(object sender, ToggledEventArgs e)
        {
            if (e.Value == ViewModel.IsSmartHubEnabled)
            {
                return;
            }
            if (e.Value)
            {
                ViewModel.ShowLocationPopup = true;
            }
            else
            {
                ViewModel.IsSmartHubEnabled = false;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            ViewModel.CancelCommand.Execute(this);
            return true;
        }
    }
}
