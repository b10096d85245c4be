using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.NewGradient
{
    /// <summary>
    /// Binding context of the gradient form. The router carries the interactor as its data store.
    /// </summary>
    public class NewGradientPresenter : PresenterBase, NewGradientDisplayLogic
    {
        private GradientFormFields _formFields = new GradientFormFields();

        public NewGradientDataPassing DataPassing { get; set; }
        public NewGradientRoutingLogic Router { get; set; }
        public NewGradientInteractor Interactor { get; set; }

        public NewGradientPresenter(NewGradientDataPassing dataPassing)
        {
            DataPassing = dataPassing;
            Router = dataPassing as NewGradientRoutingLogic;
            Interactor = dataPassing.DataStore as NewGradientInteractor;
            Interactor.Router = Router;
            Interactor.Presenter = this;

            // The form is filled before the title, since an edit is known only once the gradient
            // has been read.
            Interactor.LoadGradient();
            Interactor.UpdateTitle();
            Interactor.UpdateSubtitle();
            Interactor.UpdateBottomButton();
        }

        public GradientFormFields FormFields
        {
            get => _formFields;
            set
            {
                _formFields = value;
                OnPropertyChanged(nameof(FormFields));
            }
        }

        public bool IsFromSensorPage => Interactor?.IsFromSensorPage ?? false;

        public void DisplayGradientInForm(GradientFormFields gradientFormFields)
        {
            FormFields = gradientFormFields;
        }

        /// <summary>
        /// Refreshes the picked sensors' names shown in the form.
        /// </summary>
        public void SetSelectedSensorsLabel()
        {
            FormFields?.UpdateSelectedSensorsString();
        }

        public Command SensorsTapped => new Command(() => Interactor?.RouteToSensorSelection());

        public Command GradientThresholdClickedCommand => new Command(() => Interactor?.SetThreshold());

        public Command CancelCommand => new Command(async () => await Interactor.CancelAsync());

        protected override void ExecuteBottomButtonCommand()
        {
            Interactor?.Save();
        }
    }
}
