/*
 * Code-behind for a sensor data detail view. The constructor builds the XAML, points the parallax
 * view at the temperature detail view, fills the localized min/max labels, sizes the gauge headers
 * and subscribes to label-change messages. When a binding context arrives, the view caches it as a
 * SensorDataDetailPresenter, binds the strength gauge to it, hands it DP and TP, and applies
 * platform-specific padding and list height. Segment selections are forwarded to the presenter's
 * TemperatureTypeCommand, and tapped list items are deselected after a short delay.
 */
using SharedCode.UI.Scene.ViewSensorData.ViewModels;
using Core.Utility;
using Core.Utility.Messages;
using Core.Utility.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

#pragma warning disable 619
namespace SharedCode.UI.Scene.ViewSensorData.Templates
{

    public partial class SensorDataDetailViewv2
    {

        private SensorDataDetailPresenter Presenter { get; set; }

        public SensorDataDetailViewv2()
        {

            try
            {

                InitializeComponent();

                // InitializeComponent must run first, because it creates sfParallaxView and
                // temperatureDetailView.
                sfParallaxView.Source = temperatureDetailView;

                // Each label is two localized strings joined by a single space.
                lblMinReached.Text = StringService.GetLocalizedString("all_min")
                                     + " " + StringService.GetLocalizedString("sensor_details_reached");
                lblMaxReached.Text = StringService.GetLocalizedString("all_max")
                                     + " " + StringService.GetLocalizedString("sensor_details_reached");


                GaugeHeader.TextSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Syncfusion.SfGauge.XForms.Header));
                GaugeHeaderTitle.TextSize = Device.GetNamedSize(NamedSize.Small, typeof(Syncfusion.SfGauge.XForms.Header));

                SubscribeMessagingCenter();

            }
            catch (Exception e)
            {
                // Any setup failure is only logged, so the view keeps whatever was set before the
                // exception.
                Logger.Debug(e);
            }
        }

        private void SubscribeMessagingCenter()
        {

            // Each "body_cable_label_changed" message from a ViewSensorDataInteractor replaces the
            // segment items, with the cable label at index 0 and the body label at index 1; this
            // is the index later passed to TemperatureTypeCommand.
            MessagingCenter.Subscribe<ViewSensorDataInteractor>(this, "body_cable_label_changed", interactor =>
            {
                temperatureType.ItemsSource = new List<string>
                {
                    interactor.Sensor.TruncatedCableLabel,
                    interactor.Sensor.TruncatedBodyLabel
                };
            });



        }

        private void SfSegmentedControl_SelectionChanged(object sender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs e)
        {

            if (Presenter != null)
            {
                Presenter = BindingContext as SensorDataDetailPresenter;
            }

            // If no presenter is cached, the selection is ignored.
            Presenter?.TemperatureTypeCommand.Execute(e.Index);
        }

        protected override void OnBindingContextChanged()
        {
            try
            {
                base.OnBindingContextChanged();

                if (BindingContext != null)
                {

                    // A context of any other type leaves Presenter null, and the gauge is then
                    // bound to null.
                    Presenter = BindingContext as SensorDataDetailPresenter;

                    if (StrengthGauge != null)
                    {
                        StrengthGauge.BindingContext = Presenter;
                    }

                    if (Presenter != null)
                    {
                        Presenter.DP = DP;
                        Presenter.TP = TP;
                    }
                }

                // Any platform other than "Android" takes the else branch.
                if (Device.RuntimePlatform == "Android")
                {
                    frame.Padding = new Thickness(25, 20, 25, -30);
                    // The list is sized for three rows plus a fixed extra; with a RowHeight of 50
                    // this gives 181.5 here and 171.5 in the else branch.
                    listViewItems.HeightRequest = listViewItems.RowHeight * 3 + 31.5;
                    mixWithoutCalibration.Padding = new Thickness(30, 55, 30, 0);
                    mixWithoutPouringTime.Padding = new Thickness(30, 55, 30, 0);
                }
                else
                {
                    frame.Padding = new Thickness(25, 0, 25, 5);
                    listViewItems.HeightRequest = listViewItems.RowHeight * 3 + 21.5;
                    mixWithoutCalibration.Padding = new Thickness(30, 45, 30, 0);
                    mixWithoutPouringTime.Padding = new Thickness(30, 45, 30, 0);
                }
            }
            catch (Exception e)
            {
                // Errors are not rethrown; they go out as an Error message on the "message"
                // channel, with the string "ViewSensorDataInteractor" as the sender.
                MessagingCenter.Send<object, Core.Utility.Messages.Message>(
                    "ViewSensorDataInteractor", "message",
                    new Message
                    {
                        Type = MessageType.Error,
                        Text = "Error while setting the binding context " + e.Message
                    });
            }
        }

        async void ListSettingsItems_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
            {
                // A null item returns at once, without the delay.
                return;
            }
            // The selection stays visible for half a second before it is cleared.
            await Task.Delay(500);

            // deselect selected item from the listview
            var listView = sender as ListView;
            // If the sender is not a ListView, the selection is left as it is.
            if (listView != null)
            {
                listView.SelectedItem = null;
            }
        }

    }

}
#pragma warning restore 619
