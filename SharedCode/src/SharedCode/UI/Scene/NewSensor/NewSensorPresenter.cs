using System;
using Core.Utility.Custom.ImagePicker;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.NewSensor
{
    /// <summary>
    /// Presenter of the sensor form; the page binds to it. It wires itself to the interactor and
    /// router handed over through the data passing object, and opens the page's hidden date and
    /// time pickers for the pouring time.
    /// </summary>
    public class NewSensorPresenter : DetailPresenterBase, NewSensorDisplayLogic
    {
        #region variables
        private NewSensorModel.SensorFormFields _formFields = new NewSensorModel.SensorFormFields();
        private NewSensorModel.SensorDisplayFormFields _displayFormFields = new NewSensorModel.SensorDisplayFormFields();
        private DateTime _minimumDateTime = DateTime.MinValue;
        private DatePicker _dp;
        private TimePicker _tp;
        private bool _isPickingPouringTime;
        #endregion

        #region VIP
        public NewSensorBusinessLogic Interactor { get; private set; }
        public NewSensorDataStore DataStore { get; private set; }
        public NewSensorRoutingLogic Router { get; private set; }
        #endregion

        public NewSensorPresenter(NewSensorDataPassing dataPassing)
        {
            Router = dataPassing as NewSensorRoutingLogic;
            DataStore = dataPassing?.DataStore;
            Interactor = DataStore as NewSensorBusinessLogic;

            // The save button follows the bottom button command, which the interactor enables.
            BottomButtonCommand.CanExecuteChanged += (sender, e) => OnPropertyChanged(nameof(IsSaveButtonEnabled));

            if (Interactor != null)
            {
                Interactor.Presenter = this;
                Interactor.Router = Router;
                Interactor.LoadSensor();
                Interactor.UpdateTitle();
                Interactor.UpdateSubtitle();
                Interactor.UpdateBottomButton();
            }
        }

        #region Form
        public NewSensorModel.SensorFormFields FormFields
        {
            get { return _formFields; }
            set { SetProperty(ref _formFields, value); }
        }

        public NewSensorModel.SensorDisplayFormFields DisplayFormFields
        {
            get { return _displayFormFields; }
            set { SetProperty(ref _displayFormFields, value); }
        }

        public bool IsSaveButtonEnabled => BottomButtonCommand.CanExecute(null);

        protected override void ExecuteBottomButtonCommand()
        {
            Interactor?.Save();
        }

        public Command CancelCommand => new Command(async () =>
        {
            if (Interactor != null)
            {
                await Interactor.CancelAsync();
            }
        });

        /// <summary>
        /// Connects to the sensor again after a failed attempt.
        /// </summary>
        public Command RetryCommand => new Command(() => Interactor?.RetrySensorConnection());
        #endregion

        #region Photo
        /// <summary>
        /// Offers taking or choosing a photo on the page; the interactor receives the image.
        /// </summary>
        public void DisplayImagePicker()
        {
            if (!((Router as NewSensorRouter)?.ScenePage is ContentPage page))
                return;

            Device.BeginInvokeOnMainThread(async () =>
            {
                await ImagePicker.Instance().showImagePickerDialogAsync(page, FormFields.ImageBytes != null);
            });
        }
        #endregion

        #region Pouring time
        /// <summary>
        /// The pouring time may not be earlier than this.
        /// </summary>
        public DateTime MinimumDateTime
        {
            get { return _minimumDateTime; }
            set { SetProperty(ref _minimumDateTime, value); }
        }

        public DatePicker DP
        {
            get { return _dp; }
            set
            {
                if (_dp != null)
                    _dp.Unfocused -= DatePicker_Unfocused;
                _dp = value;
                if (_dp != null)
                    _dp.Unfocused += DatePicker_Unfocused;
            }
        }

        public TimePicker TP
        {
            get { return _tp; }
            set
            {
                if (_tp != null)
                    _tp.Unfocused -= TimePicker_Unfocused;
                _tp = value;
                if (_tp != null)
                    _tp.Unfocused += TimePicker_Unfocused;
            }
        }

        /// <summary>
        /// Opens the date picker, then the time picker; the time chosen (not before the minimum)
        /// goes to the interactor.
        /// </summary>
        public void DisplayDateTimePickerAsync(DateTime selectedDateTime, DateTime minimumDateTime)
        {
            if (DP == null || TP == null)
                return;

            MinimumDateTime = minimumDateTime;
            if (selectedDateTime < minimumDateTime)
                selectedDateTime = minimumDateTime;

            DP.MinimumDate = minimumDateTime.Date;
            DP.Date = selectedDateTime.Date;
            TP.Time = selectedDateTime.TimeOfDay;
            _isPickingPouringTime = true;
            DP.Focus();
        }

        private void DatePicker_Unfocused(object sender, FocusEventArgs e)
        {
            if (_isPickingPouringTime)
                TP?.Focus();
        }

        private void TimePicker_Unfocused(object sender, FocusEventArgs e)
        {
            if (!_isPickingPouringTime)
                return;

            _isPickingPouringTime = false;
            var chosen = DP.Date.Date + TP.Time;
            if (chosen < MinimumDateTime)
                chosen = MinimumDateTime;
            Interactor?.SetSelectedPouringTime(chosen);
        }
        #endregion
    }
}
