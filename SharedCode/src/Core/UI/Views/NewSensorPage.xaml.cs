/*
 * Sets up the page for entering a sensor, either from a SmartSensorDevice and a Section or from an
 * existing Sensor. Both constructors build a NewSensorViewModel, bind it, take the page title from
 * it and attach tap handlers that forward to its commands. Back presses are handed to the view
 * model as well.
 */
using Core.Utility.Pages;
using Core.UI.ViewModels;
using Core.BLE.Models;
using Core.DAL.DBModel;
using Xamarin.Forms;

namespace Core.UI.Views
{
    public partial class NewSensorPage : ModalContentPage
    {
        public NewSensorViewModel ViewModel { get; private set; }

        public NewSensorPage(SmartSensorDevice device, Section section)
        {
            InitializeComponent();
            // The page passes itself so the view model can act on it.
            ViewModel = new NewSensorViewModel(this, device, section);
            BindingContext = ViewModel;
            Title = ViewModel.HeaderText;
            // This must follow InitializeComponent, which creates gridPouringTime,
            // lblSelectConcreteMix and gridThreshold.
            SetTapGestures();
        }

        public NewSensorPage(Sensor sensor)
        {
            InitializeComponent();
            ViewModel = new NewSensorViewModel(this, sensor);
            BindingContext = ViewModel;
            Title = ViewModel.HeaderText;
            SetTapGestures();
        }

        protected override bool OnBackButtonPressed()
        {
            ViewModel.BackButtonPressed(this);
            // Returning true suppresses the default back navigation, so the view model's
            // BackButtonPressed decides what happens.
            return true;
        }

        private void SetTapGestures()
        {
            var pouringTimePickerGestureRecognizer = new TapGestureRecognizer();
            pouringTimePickerGestureRecognizer.Tapped += (sender, e) =>
            {
                // The tapped element is passed as the command parameter.
                ViewModel.PickPouringTimeCommand.Execute(sender);
            };

            gridPouringTime.GestureRecognizers.Add(pouringTimePickerGestureRecognizer);



            var mixPickerGestureRecognizer = new TapGestureRecognizer();
            mixPickerGestureRecognizer.Tapped += (sender, e) =>
            {
                ViewModel.PickMixCommand.Execute(sender);
            };

            lblSelectConcreteMix.GestureRecognizers.Add(mixPickerGestureRecognizer);

            var thresholdTimePickerGestureRecognizer = new TapGestureRecognizer();
            thresholdTimePickerGestureRecognizer.Tapped += (sender, e) =>
            {
                ViewModel.PickThresholdCommand.Execute(sender);
            };

            gridThreshold.GestureRecognizers.Add(thresholdTimePickerGestureRecognizer);
        }
    }
}
