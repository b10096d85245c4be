/*
 * Builds the popup body in code and binds it to a DowloadingPopupDialogViewModel it creates
 * itself. That model is exposed as ViewModel, so the owner changes what the popup shows by setting
 * its properties. Signal, status, progress bar, percentage and log stack vertically above a
 * centered row of Offline, Reconnect and Cancel buttons.
 */
using Xamarin.Forms;

namespace Core.Utility.Popup
{
    /// <summary>
    /// Content of the sensor download popup, bound to its own DowloadingPopupDialogViewModel.
    /// </summary>
    public class PopupDialogDownloadingView : ContentView
    {
        public DowloadingPopupDialogViewModel ViewModel { get; }

        public PopupDialogDownloadingView()
        {
            ViewModel = new DowloadingPopupDialogViewModel();
            // The child bindings name only a path, so they resolve against this context, which the
            // children inherit.
            BindingContext = ViewModel;
            BackgroundColor = Color.White;

            var signal = new Image { WidthRequest = 30, HeightRequest = 30, HorizontalOptions = LayoutOptions.Center };
            signal.SetBinding(Image.SourceProperty, nameof(DowloadingPopupDialogViewModel.SignalImage));

            var status = new Label { HorizontalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold };
            status.SetBinding(Label.TextProperty, nameof(DowloadingPopupDialogViewModel.StatusText));
            status.SetBinding(Label.TextColorProperty, nameof(DowloadingPopupDialogViewModel.StatusTextColor));

            var progress = new ProgressBar();
            // ProgressBar.Progress takes 0 to 1, matching DownloadPercentage's range.
            progress.SetBinding(ProgressBar.ProgressProperty, nameof(DowloadingPopupDialogViewModel.DownloadPercentage));

            var percentage = new Label { HorizontalTextAlignment = TextAlignment.Center };
            percentage.SetBinding(Label.TextProperty, nameof(DowloadingPopupDialogViewModel.DisplayPercentage));

            var log = new Label { HorizontalTextAlignment = TextAlignment.Center, FontSize = 12, TextColor = Color.Gray };
            log.SetBinding(Label.TextProperty, nameof(DowloadingPopupDialogViewModel.DownloadLog));

            // Button texts are read once, here, from localized strings.
            var offline = new Button { Text = StringService.GetLocalizedString("sensor_data_offline") };
            // While the bound command is still null, clicking the button runs nothing.
            offline.SetBinding(Button.CommandProperty, nameof(DowloadingPopupDialogViewModel.CommandOffline));
            // Offline and Reconnect show only while their flags are true; Cancel has no visibility
            // binding and always shows.
            offline.SetBinding(IsVisibleProperty, nameof(DowloadingPopupDialogViewModel.Canffline));

            var reconnect = new Button { Text = StringService.GetLocalizedString("all_reconnect") };
            reconnect.SetBinding(Button.CommandProperty, nameof(DowloadingPopupDialogViewModel.CommandReconnect));
            reconnect.SetBinding(IsVisibleProperty, nameof(DowloadingPopupDialogViewModel.CanReconnect));

            var cancel = new Button { Text = StringService.GetLocalizedString("all_cancel_capital") };
            cancel.SetBinding(Button.CommandProperty, nameof(DowloadingPopupDialogViewModel.CommandCancel));

            Content = new StackLayout
            {
                Padding = new Thickness(20),
                Spacing = 10,
                Children =
                {
                    signal,
                    status,
                    progress,
                    percentage,
                    log,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Center,
                        Children = { offline, reconnect, cancel },
                    },
                },
            };
        }
    }
}
