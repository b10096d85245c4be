/*
 * Builds, in code, the row template for the sensor list on ListSensorsPage: each row is a ViewCell
 * holding a framed three-column grid with a progress area, sensor details and a selection mark.
 * Every dynamic value is bound by property name to the row's binding context. Views that take
 * turns in the same cell are bound to one flag, one directly and the other through the converter
 * stored under the key "invert". Styles, margins and that converter are looked up by key, first in
 * the page's resources and then in the application's. Fixed texts are localized once, when each
 * row is built.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Core.Utility.Pages;
using Syncfusion.DataSource.Events;
using Core.DAL.Smartrock.Entities;
using Core.DAL.Smartrock.Managers;
using Syncfusion.XForms.ProgressBar;
using Core.BLE.Entities;
using Core.DAL.SmartRock.Entities;
using Core.Utility.Localization;
using Core.DAL.SmartRock.Entities.ModuleRequestsEntity;
using Core.DAL.SmartRock.Entities.IO;
using Syncfusion.ListView.XForms;
using Core.Utility.Custom;
using SharedCode.UI.Scene.AddSmartrock;
using SharedCode.UI.Scene.DashboardTabbed;
using Syncfusion.SfBusyIndicator.XForms;
using Core.Utility.Extensions;
using Core.Utility.Runnables;

namespace SharedCode.UI.Scene.ListSensors
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListSensorsPage : CustomNavBarPage
    {
        /// <summary>
        /// Looks in the page's own Resources first and falls back to Application.Current.Resources.
        /// A key missing from both makes the application dictionary's indexer throw. A value of the
        /// wrong type makes the cast throw; for example, a Thickness key must hold a boxed
        /// Thickness.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Runs TranslateExtension directly with a null service provider and casts its result to
        /// string. The text is fixed when the label is created, so a later language change does not
        /// update labels that already exist.
        /// </summary>
        private static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// The factory lambda runs once for every cell the list creates. Each run builds a fresh
        /// view tree, so no views are shared between rows. All resource lookups are repeated per
        /// cell.
        /// </summary>
        private DataTemplate CreateSensorItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // Fetched once per cell and reused by every inverted visibility binding below.
                var invert = GetResource<IValueConverter>("invert");

                // Star widths split the row 23:67:10; on a 300-unit-wide row that gives 69, 201
                // and 30 units. No child sets a row other than 0, so views placed in the same
                // column overlap, and their visibility bindings decide which one is seen.
                var mainGrid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(23, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(67, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) }
                    }
                };

                // Busy indicator while the sensor is updating
                var busyGrid = new Grid();
                // Column 0 stacks three alternatives: this busy grid while IsUpdating is true, and
                // otherwise the strength grid and the no-threshold grid, which are both bound
                // through the inverted IsUpdating.
                Grid.SetColumn(busyGrid, 0);
                busyGrid.SetBinding(VisualElement.IsVisibleProperty, "IsUpdating");
                busyGrid.Children.Add(new SfBusyIndicator { Style = GetResource<Style>("busyIndicatorDefaultStyle") });
                mainGrid.Children.Add(busyGrid);

                // Strength progress when a threshold is available
                var strengthGrid = new Grid { RowSpacing = 0 };
                Grid.SetColumn(strengthGrid, 0);
                // Both children of this grid are also gated on IsThreshold_StrengthAvailable, so
                // the grid shows nothing when no strength threshold exists.
                strengthGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUpdating", converter: invert));
                strengthGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var strengthProgress = new SfCircularProgressBar();
                Grid.SetRow(strengthProgress, 0);
                strengthProgress.SetBinding(ProgressBarBase.ProgressColorProperty, "StrengthProgressColor");
                // A zero duration makes the bar show the bound value at once instead of animating
                // towards it.
                strengthProgress.SetValue(ProgressBarBase.AnimationDurationProperty, 0);
                // TwoWay means a change to Progress made on the bar is written back to
                // CurrentStrengthPercentage on the bound item.
                strengthProgress.SetBinding(ProgressBarBase.ProgressProperty, new Binding("CurrentStrengthPercentage", BindingMode.TwoWay));
                strengthProgress.SetBinding(VisualElement.IsVisibleProperty, "IsThreshold_StrengthAvailable");
                strengthProgress.Style = GetResource<Style>("circularProgressDefaultStyle");
                strengthGrid.Children.Add(strengthProgress);

                var strengthLabel = new Label();
                // The percentage text sits on top of the bar in the same row; a value of 75 is
                // shown as "75%".
                strengthLabel.SetBinding(Label.TextProperty, new Binding("CurrentStrengthPercentage", stringFormat: "{0}%"));
                Grid.SetRow(strengthLabel, 0);
                strengthLabel.Style = GetResource<Style>("LabelStrengthProgressStyle");
                strengthLabel.SetBinding(VisualElement.IsVisibleProperty, "IsThreshold_StrengthAvailable");
                strengthGrid.Children.Add(strengthLabel);
                mainGrid.Children.Add(strengthGrid);

                // Progress placeholder when no threshold is available
                var noThresholdGrid = new Grid();
                // No column is set, so this grid falls into column 0 and overlaps the strength
                // grid. Both are visible whenever the row is not updating, so their inner views
                // decide which one shows.
                noThresholdGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUpdating", converter: invert));

                var noThresholdProgress = new SfCircularProgressBar();
                // This is the inverse of the strength bar's condition, so the placeholder ring
                // takes the strength bar's place when no threshold is available.
                noThresholdProgress.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsThreshold_StrengthAvailable", converter: invert));
                noThresholdProgress.Style = GetResource<Style>("circularProgressNoThresholdStyle");

                var noThresholdContent = new Grid();
                // The content grid has a single star row holding a label whose appearance comes
                // entirely from its style; no text is bound here.
                noThresholdContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
                noThresholdContent.Children.Add(new Label { Style = GetResource<Style>("CircularProgressNoThresholdLabel") });
                noThresholdProgress.Content = noThresholdContent;

                noThresholdGrid.Children.Add(noThresholdProgress);
                mainGrid.Children.Add(noThresholdGrid);

                // Details when a temperature is available
                var temperatureStack = new StackLayout();
                // Column 1 shows either this stack or noTemperatureGrid, chosen by
                // IsTemperatureAvailable; the two build the same title, subtitle and error texts
                // with different styles.
                Grid.SetColumn(temperatureStack, 1);
                temperatureStack.SetBinding(VisualElement.IsVisibleProperty, "IsTemperatureAvailable");

                var titleStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 3 };
                var titleLabel = new Label();
                titleLabel.SetBinding(Label.TextProperty, "Title");
                titleLabel.Style = GetResource<Style>("LabelBoldLargeStyle");
                titleStack.Children.Add(titleLabel);

                var unreadImage = new Image { Source = "update_available.png" };
                // The update marker is shown only while IsRead is false.
                unreadImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsRead", converter: invert));
                unreadImage.Style = GetResource<Style>("ReadSensorImageStyle");
                titleStack.Children.Add(unreadImage);
                temperatureStack.Children.Add(titleStack);

                var readingsStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
                var temperatureLabel = new Label();
                temperatureLabel.SetBinding(Label.TextProperty, "LatestTemperature");
                temperatureLabel.Style = GetResource<Style>("LabelBoldMediumStyle");
                readingsStack.Children.Add(temperatureLabel);

                var warningImage = new Image { Source = "warning.png" };
                // The warning icon sits between the temperature and strength readings and appears
                // only when LatestIsMaximumTemperatureLimitReached is true.
                warningImage.SetBinding(VisualElement.IsVisibleProperty, "LatestIsMaximumTemperatureLimitReached");
                warningImage.Style = GetResource<Style>("warningImageStyle");
                readingsStack.Children.Add(warningImage);

                var latestStrengthLabel = new Label();
                latestStrengthLabel.SetBinding(Label.TextProperty, "LatestStrength");
                latestStrengthLabel.Style = GetResource<Style>("LabelBoldMediumStyle");
                latestStrengthLabel.Margin = GetResource<Thickness>("SpacingExtraSmallLeft");
                readingsStack.Children.Add(latestStrengthLabel);
                temperatureStack.Children.Add(readingsStack);

                var subtitleStack = new StackLayout();
                // Hidden while CannotConnectSensor is true, and cannotConnectStack below is shown
                // in its place. Inside it, the subtitle and the "updating" text swap on
                // IsUpdating.
                subtitleStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("CannotConnectSensor", converter: invert));

                var subtitleLabel = new Label();
                subtitleLabel.SetBinding(Label.TextProperty, "Subtitle");
                subtitleLabel.Style = GetResource<Style>("LabelGreySubtitleStyle");
                subtitleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUpdating", converter: invert));
                subtitleStack.Children.Add(subtitleLabel);

                var updatingLabel = new Label { Text = Translate("updating_text") };
                updatingLabel.Style = GetResource<Style>("LabelGreySubtitleStyle");
                updatingLabel.SetBinding(VisualElement.IsVisibleProperty, "IsUpdating");
                subtitleStack.Children.Add(updatingLabel);
                temperatureStack.Children.Add(subtitleStack);

                var cannotConnectStack = new StackLayout();
                cannotConnectStack.SetBinding(VisualElement.IsVisibleProperty, "CannotConnectSensor");
                var cannotConnectLabel = new Label { Text = Translate("cannnot_connect_sensor_text") };
                cannotConnectLabel.Style = GetResource<Style>("LabelRedSubtitleStyle");
                cannotConnectStack.Children.Add(cannotConnectLabel);
                temperatureStack.Children.Add(cannotConnectStack);
                mainGrid.Children.Add(temperatureStack);

                // Details when no temperature is available
                var noTemperatureGrid = new Grid { RowSpacing = 0 };
                Grid.SetColumn(noTemperatureGrid, 1);
                // The top margin and the NoTemp styles set this layout apart from the temperature
                // stack.
                noTemperatureGrid.Margin = GetResource<Thickness>("SpacingExtraSmallTop");
                noTemperatureGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTemperatureAvailable", converter: invert));

                var noTempTitleStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 3 };
                var noTempTitleLabel = new Label();
                noTempTitleLabel.SetBinding(Label.TextProperty, "Title");
                noTempTitleLabel.Style = GetResource<Style>("LabelNoTempBoldLargeStyle");
                noTempTitleStack.Children.Add(noTempTitleLabel);

                var noTempUnreadImage = new Image { Source = "update_available.png" };
                noTempUnreadImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsRead", converter: invert));
                noTempUnreadImage.Style = GetResource<Style>("ReadNoTempImageStyle");
                noTempTitleStack.Children.Add(noTempUnreadImage);
                noTemperatureGrid.Children.Add(noTempTitleStack);

                var noTempSubtitleGrid = new Grid();
                // The subtitle grid and the cannot-connect grid both sit in row 1 and swap on
                // CannotConnectSensor, while the title keeps row 0.
                Grid.SetRow(noTempSubtitleGrid, 1);
                noTempSubtitleGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("CannotConnectSensor", converter: invert));

                var noTempSubtitleLabel = new Label();
                noTempSubtitleLabel.SetBinding(Label.TextProperty, "Subtitle");
                noTempSubtitleLabel.Style = GetResource<Style>("LabelGreySubtitleStyle");
                // Same swap as in the temperature stack: the bound Subtitle appears only while the
                // row is not updating.
                noTempSubtitleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUpdating", converter: invert));
                noTempSubtitleGrid.Children.Add(noTempSubtitleLabel);

                var noTempUpdatingLabel = new Label { Text = Translate("updating_text") };
                noTempUpdatingLabel.Style = GetResource<Style>("LabelGreySubtitleStyle");
                noTempUpdatingLabel.SetBinding(VisualElement.IsVisibleProperty, "IsUpdating");
                noTempSubtitleGrid.Children.Add(noTempUpdatingLabel);
                noTemperatureGrid.Children.Add(noTempSubtitleGrid);

                var noTempCannotConnectGrid = new Grid();
                Grid.SetRow(noTempCannotConnectGrid, 1);
                noTempCannotConnectGrid.SetBinding(VisualElement.IsVisibleProperty, "CannotConnectSensor");
                var noTempCannotConnectLabel = new Label { Text = Translate("cannnot_connect_sensor_text") };
                noTempCannotConnectLabel.Style = GetResource<Style>("LabelRedSubtitleStyle");
                noTempCannotConnectGrid.Children.Add(noTempCannotConnectLabel);
                noTemperatureGrid.Children.Add(noTempCannotConnectGrid);
                mainGrid.Children.Add(noTemperatureGrid);

                // Selection mark
                var selectionStack = new StackLayout();
                // Column 2 holds the selection mark. Its image source is fixed here with no
                // binding, so every row starts with "not_selected.png".
                Grid.SetRow(selectionStack, 0);
                Grid.SetColumn(selectionStack, 2);
                var selectionImage = new Image();
                selectionImage.Margin = GetResource<Thickness>("MinorMarginTop");
                selectionImage.Style = GetResource<Style>("ImageNormalStyle");
                selectionImage.VerticalOptions = LayoutOptions.Center;
                selectionImage.HorizontalOptions = LayoutOptions.Center;
                selectionImage.Source = "not_selected.png";
                selectionStack.Children.Add(selectionImage);
                mainGrid.Children.Add(selectionStack);

                // The object initializer assigns Style before OutlineColor, so the transparent
                // outline is a local value that overrides any outline color the style sets.
                var frame = new Frame
                {
                    Style = GetResource<Style>("frameStyle"),
                    OutlineColor = Color.Transparent,
                    Content = mainGrid
                };

                // The extra grid around the frame is the view handed to the ViewCell that the list
                // displays for each item.
                var rootGrid = new Grid();
                rootGrid.Children.Add(frame);

                return new ViewCell { View = rootGrid };
            });
        }
    }
}
