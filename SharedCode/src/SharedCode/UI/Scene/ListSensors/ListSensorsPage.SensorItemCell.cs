/*
 * Builds, in code, the card that shows one sensor in the page's sensor list, with its binding
 * context being that sensor's item. A white three-column grid is wrapped in a soft shadow, and
 * each visual state is a pair of overlapping views whose visibility is bound to one flag and to
 * that flag through the page's invert converter. The flags are IsUpdating,
 * IsThreshold_StrengthAvailable, IsTemperatureAvailable and CannotConnectSensor. Styles, margins
 * and converters come from FindPageResource, which looks in the page's own resources before the
 * application's. Fixed texts come from Translate.
 */
using Core.Utility.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using System.Collections.ObjectModel;
using SharedCode.UI.Scene.ListSensors;
using Core.Utility.Localization;
using Sharpnado.Shades;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.ProgressBar;

namespace SharedCode.UI.Scene.ListSensors
{
    public partial class ListSensorsPage : CustomNavBarPage
    {
        private ViewCell CreateSensorItemCell()
        {
            // Fetched once and reused for every inverted binding below, so every pair in the card
            // flips on the same converter instance.
            var invert = (IValueConverter)FindPageResource("invert");

            var viewCell = new ViewCell();
            var rootGrid = new Grid();

            // The shadow extension is built in code rather than XAML; casting it to the typed
            // markup interface and calling ProvideValue with no service provider yields the
            // read-only shade collection that Shadows expects.
            var shade = new SingleShadeExtension
            {
                Offset = new Point(0, 0),
                BlurRadius = 3d,
                Opacity = 0.1,
                Color = Color.Black
            };
            var shadows = new Shadows
            {
                Padding = new Thickness(5d),
                CornerRadius = 0,
                Shades = ((IMarkupExtension<ReadOnlyCollection<Shade>>)shade).ProvideValue(null)
            };

            // Star widths 23, 63 and 14 add up to 100, so columns take 23%, 63% and 14% of the
            // width: at 300 units that is 69, 189 and 42. No child sets a card row, so every child
            // sits in row 0 and the two other Auto rows have no content.
            var cardGrid = new Grid { BackgroundColor = Color.White };
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(23, GridUnitType.Star) });
            cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(63, GridUnitType.Star) });
            cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(14, GridUnitType.Star) });

            // Busy indicator while the sensor is updating
            var busyGrid = new Grid();
            // The busy grid, the threshold gauge and the no-threshold gauge all land in column 0,
            // row 0 and overlap; only their visibility bindings decide which one is seen.
            Grid.SetColumn(busyGrid, 0);
            busyGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUpdating"));
            var busyIndicator = new SfBusyIndicator
            {
                Style = (Style)FindPageResource("busyIndicatorDefaultStyle")
            };
            busyGrid.Children.Add(busyIndicator);
            cardGrid.Children.Add(busyGrid);

            // Strength gauge with threshold
            var strengthGrid = new Grid { RowSpacing = 0d };
            Grid.SetColumn(strengthGrid, 0);
            // Bound to IsUpdating through invert, the opposite flag from the busy grid above, so
            // the gauge takes the busy indicator's place.
            strengthGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUpdating", converter: invert));
            strengthGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var strengthProgress = new SfCircularProgressBar();
            Grid.SetRow(strengthProgress, 0);
            strengthProgress.SetBinding(ProgressBarBase.ProgressColorProperty, new Binding("StrengthProgressColor"));
            // Two-way, so a change the progress bar makes to its Progress value is written back to
            // the item's CurrentStrengthPercentage.
            strengthProgress.SetBinding(ProgressBarBase.ProgressProperty, new Binding("CurrentStrengthPercentage", BindingMode.TwoWay));
            strengthProgress.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsThreshold_StrengthAvailable"));
            strengthProgress.Style = (Style)FindPageResource("circularProgressDefaultStyle");
            strengthGrid.Children.Add(strengthProgress);

            var strengthLabel = new Label();
            // The percentage label shares row 0 with the gauge and is added after it, so it is
            // drawn over the ring. A value of 42 is shown as "42%".
            strengthLabel.SetBinding(Label.TextProperty, new Binding("CurrentStrengthPercentage", stringFormat: "{0}%"));
            Grid.SetRow(strengthLabel, 0);
            strengthLabel.Style = (Style)FindPageResource("LabelStrengthProgressStyle");
            strengthLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsThreshold_StrengthAvailable"));
            strengthGrid.Children.Add(strengthLabel);
            cardGrid.Children.Add(strengthGrid);

            // Strength gauge without threshold
            var noThresholdGrid = new Grid();
            // No column is set, so this grid defaults to column 0, on top of the threshold gauge.
            // Inside it, the progress bar shows only when IsThreshold_StrengthAvailable passes
            // through invert, which makes it the counterpart of the threshold gauge.
            noThresholdGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUpdating", converter: invert));

            var noThresholdProgress = new SfCircularProgressBar();
            noThresholdProgress.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsThreshold_StrengthAvailable", converter: invert));
            noThresholdProgress.Style = (Style)FindPageResource("circularProgressNoThresholdStyle");

            var noThresholdContent = new Grid();
            // A single star row takes the whole height of the content grid regardless of its
            // factor, so the label fills the gauge's inner area.
            noThresholdContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
            var noThresholdLabel = new Label
            {
                Style = (Style)FindPageResource("CircularProgressNoThresholdLabel")
            };
            noThresholdContent.Children.Add(noThresholdLabel);
            noThresholdProgress.Content = noThresholdContent;
            noThresholdGrid.Children.Add(noThresholdProgress);
            cardGrid.Children.Add(noThresholdGrid);

            // Details when temperature is available
            var temperatureStack = new StackLayout();
            // Column 1 holds two alternative detail layouts, this stack and the no-temperature
            // grid, switched by IsTemperatureAvailable directly or through invert.
            Grid.SetColumn(temperatureStack, 1);
            temperatureStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTemperatureAvailable"));

            var titleStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 3d };
            var titleLabel = new Label();
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            titleLabel.Style = (Style)FindPageResource("LabelBoldLargeStyle");
            titleStack.Children.Add(titleLabel);
            var unreadImage = new Image { Source = "update_available.png" };
            // The update image is shown when IsRead, passed through invert, is true.
            unreadImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsRead", converter: invert));
            unreadImage.Style = (Style)FindPageResource("ReadSensorImageStyle");
            titleStack.Children.Add(unreadImage);
            temperatureStack.Children.Add(titleStack);

            var readingStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0d };
            var temperatureLabel = new Label();
            temperatureLabel.SetBinding(Label.TextProperty, new Binding("LatestTemperature"));
            temperatureLabel.Style = (Style)FindPageResource("LabelBoldMediumStyle");
            readingStack.Children.Add(temperatureLabel);
            var warningImage = new Image { Source = "warning.png" };
            warningImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("LatestIsMaximumTemperatureLimitReached"));
            warningImage.Style = (Style)FindPageResource("warningImageStyle");
            readingStack.Children.Add(warningImage);
            var latestStrengthLabel = new Label();
            latestStrengthLabel.SetBinding(Label.TextProperty, new Binding("LatestStrength"));
            latestStrengthLabel.Style = (Style)FindPageResource("LabelBoldMediumStyle");
            // The margin is unboxed from the resource, so the resource stored under this key must
            // be a Thickness or the cast throws.
            latestStrengthLabel.Margin = (Thickness)FindPageResource("SpacingExtraSmallLeft");
            readingStack.Children.Add(latestStrengthLabel);
            temperatureStack.Children.Add(readingStack);

            var subtitleStack = new StackLayout();
            // Within the visible subtitle area, the Subtitle text and the translated updating text
            // alternate on IsUpdating. The whole area swaps with the red cannot-connect text on
            // CannotConnectSensor.
            subtitleStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("CannotConnectSensor", converter: invert));
            var subtitleLabel = new Label();
            subtitleLabel.SetBinding(Label.TextProperty, new Binding("Subtitle"));
            subtitleLabel.Style = (Style)FindPageResource("LabelGreySubtitleStyle");
            subtitleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUpdating", converter: invert));
            subtitleStack.Children.Add(subtitleLabel);
            var updatingLabel = new Label
            {
                Text = Translate("updating_text"),
                Style = (Style)FindPageResource("LabelGreySubtitleStyle")
            };
            updatingLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUpdating"));
            subtitleStack.Children.Add(updatingLabel);
            temperatureStack.Children.Add(subtitleStack);

            var cannotConnectStack = new StackLayout();
            cannotConnectStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("CannotConnectSensor"));
            var cannotConnectLabel = new Label
            {
                Text = Translate("cannnot_connect_sensor_text"),
                Style = (Style)FindPageResource("LabelRedSubtitleStyle")
            };
            cannotConnectStack.Children.Add(cannotConnectLabel);
            temperatureStack.Children.Add(cannotConnectStack);
            cardGrid.Children.Add(temperatureStack);

            // Details when no temperature is available
            var noTemperatureGrid = new Grid { RowSpacing = 0d };
            Grid.SetColumn(noTemperatureGrid, 1);
            noTemperatureGrid.Margin = (Thickness)FindPageResource("SpacingExtraSmallTop");
            // This grid declares no rows. Its title row is row 0, and the subtitle and
            // cannot-connect grids both go in row 1, where they overlap and are switched by
            // CannotConnectSensor.
            noTemperatureGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTemperatureAvailable", converter: invert));

            var noTempTitleStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 3d };
            var noTempTitleLabel = new Label();
            noTempTitleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            noTempTitleLabel.Style = (Style)FindPageResource("LabelNoTempBoldLargeStyle");
            noTempTitleStack.Children.Add(noTempTitleLabel);
            var noTempUnreadImage = new Image { Source = "update_available.png" };
            noTempUnreadImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsRead", converter: invert));
            noTempUnreadImage.Style = (Style)FindPageResource("ReadNoTempImageStyle");
            noTempTitleStack.Children.Add(noTempUnreadImage);
            noTemperatureGrid.Children.Add(noTempTitleStack);

            var noTempSubtitleGrid = new Grid();
            Grid.SetRow(noTempSubtitleGrid, 1);
            noTempSubtitleGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("CannotConnectSensor", converter: invert));
            var noTempSubtitleLabel = new Label();
            noTempSubtitleLabel.SetBinding(Label.TextProperty, new Binding("Subtitle"));
            noTempSubtitleLabel.Style = (Style)FindPageResource("LabelGreySubtitleStyle");
            noTempSubtitleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUpdating", converter: invert));
            noTempSubtitleGrid.Children.Add(noTempSubtitleLabel);
            var noTempUpdatingLabel = new Label
            {
                Text = Translate("updating_text"),
                Style = (Style)FindPageResource("LabelGreySubtitleStyle")
            };
            noTempUpdatingLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUpdating"));
            noTempSubtitleGrid.Children.Add(noTempUpdatingLabel);
            noTemperatureGrid.Children.Add(noTempSubtitleGrid);

            var noTempCannotConnectGrid = new Grid();
            Grid.SetRow(noTempCannotConnectGrid, 1);
            noTempCannotConnectGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("CannotConnectSensor"));
            var noTempCannotConnectLabel = new Label
            {
                Text = Translate("cannnot_connect_sensor_text"),
                Style = (Style)FindPageResource("LabelRedSubtitleStyle")
            };
            noTempCannotConnectGrid.Children.Add(noTempCannotConnectLabel);
            noTemperatureGrid.Children.Add(noTempCannotConnectGrid);
            cardGrid.Children.Add(noTemperatureGrid);

            // More actions and signal
            var sensorListView = this.FindByName<SfListView>("SensorListView");

            var actionGrid = new Grid { RowSpacing = 0d };
            Grid.SetColumn(actionGrid, 2);
            actionGrid.Margin = (Thickness)FindPageResource("TwoMarginTop");
            actionGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsButtonVisible", source: sensorListView));

            var moreTap = new TapGestureRecognizer();
            moreTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.MoreItemCommand", source: sensorListView));
            // The "." path passes the sensor item bound to this cell as the command parameter, so
            // the command knows which sensor was tapped.
            moreTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            // The tap is attached to the whole action grid, so tapping anywhere in column 2 runs
            // the command, including on the signal image.
            actionGrid.GestureRecognizers.Add(moreTap);

            var rightImage = new Image();
            rightImage.SetBinding(Image.SourceProperty, new Binding("RightImage"));
            // Only IsVisible on the item controls this image, while the grid around it follows the
            // list view's IsButtonVisible.
            rightImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));
            rightImage.Style = (Style)FindPageResource("ImageNormalStyle");
            rightImage.HorizontalOptions = LayoutOptions.Center;
            Grid.SetRow(rightImage, 0);
            // EndAndExpand in row 0 and StartAndExpand in row 1 push the two images toward the
            // boundary between their rows, so they sit close together in the middle of the column.
            rightImage.VerticalOptions = LayoutOptions.EndAndExpand;
            actionGrid.Children.Add(rightImage);

            var signalImage = new Image();
            signalImage.SetBinding(Image.SourceProperty, new Binding("SignalImage", BindingMode.TwoWay));
            signalImage.Style = (Style)FindPageResource("ImageNormalStyle");
            signalImage.HorizontalOptions = LayoutOptions.Center;
            Grid.SetRow(signalImage, 1);
            signalImage.VerticalOptions = LayoutOptions.StartAndExpand;
            actionGrid.Children.Add(signalImage);
            cardGrid.Children.Add(actionGrid);

            // The shadow wraps the card with 5 units of padding on each side. The root grid is the
            // cell's view, and every call returns a new cell tree with its own bindings.
            shadows.Content = cardGrid;
            rootGrid.Children.Add(shadows);
            viewCell.View = rootGrid;
            return viewCell;
        }

        /// <summary>
        /// The page's own Resources are checked first, so a page-level key overrides an
        /// application-level key with the same name. If neither has the key, the application
        /// dictionary's indexer raises an exception rather than returning null. Callers cast the
        /// result straight to Style, Thickness or IValueConverter.
        /// </summary>
        private object FindPageResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// The translation markup extension is used outside XAML: it is given the key, and
        /// ProvideValue is called with a null service provider. Its result is cast to string, so
        /// the cell labels get plain text once at build time rather than a binding.
        /// </summary>
        private static string Translate(string key)
        {
            var translate = new TranslateExtension { Text = key };
            return (string)((IMarkupExtension)translate).ProvideValue(null);
        }
    }
}
