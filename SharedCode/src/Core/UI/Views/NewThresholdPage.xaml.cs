/*
 * Hosts a modal page that hands an optional threshold record, and the page itself, to a
 * NewThresholdViewModel that serves as its binding context. While the page is visible, the view
 * model's numeric-entry handlers are hooked to the temperature and strength fields.
 */
using Core.UI.ViewModels;
using Xamarin.Forms.Xaml;

namespace Core.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewThresholdPage : Core.Utility.Pages.ModalContentPage
	{
        public NewThresholdViewModel ViewModel { get; private set; }

        private DAL.DBModel.ParameterThreshold paramThreshold { get; set; }

        public NewThresholdPage(DAL.DBModel.ParameterThreshold threshold = null)
        {
            paramThreshold = threshold;
            InitializeValues();
        }

        public NewThresholdPage(ThresholdsViewModel thresholdViewModel, DAL.DBModel.ParameterThreshold threshold = null)
        {
            // ViewModel is created inside InitializeValues, so ThresholdsVM can only be assigned
            // after that call.
            paramThreshold = threshold;
            InitializeValues();
            ViewModel.ThresholdsVM = thresholdViewModel;
        }

        private void InitializeValues()
        {
            InitializeComponent();

            ViewModel = new NewThresholdViewModel(paramThreshold, this);
            BindingContext = ViewModel;


            // Handlers are attached on Appearing and removed on Disappearing, so repeated showings
            // do not stack duplicate subscriptions.
            this.Appearing += (sender, e) =>
            {
                //Add event handler to entry control for showing output based on input by user
                entryMinTemperature.TextChanged += ViewModel.HandleValueChangedOnEntryNumericTextBoxKeep4Digits;
                entryMaxTemperature.TextChanged += ViewModel.HandleValueChangedOnEntryNumericTextBoxKeep4Digits;
                entryStrength.TextChanged += ViewModel.HandleValueChangedOnEntryNumericTextBoxKeep6Digits;
            };

            this.Disappearing += (sender, e) =>
            {
                //Remove event handler to entry control
                entryMinTemperature.TextChanged -= ViewModel.HandleValueChangedOnEntryNumericTextBoxKeep4Digits;
                entryMaxTemperature.TextChanged -= ViewModel.HandleValueChangedOnEntryNumericTextBoxKeep4Digits;
                entryStrength.TextChanged -= ViewModel.HandleValueChangedOnEntryNumericTextBoxKeep6Digits;
            };
        }

        protected override bool OnBackButtonPressed()
        {
            ViewModel.BackButtonPressed(this);

            // Returning true stops the platform's default back navigation, leaving the response to
            // BackButtonPressed.
            return true;
        }
    }
}
