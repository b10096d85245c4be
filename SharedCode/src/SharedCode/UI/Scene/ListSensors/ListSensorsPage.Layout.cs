/*
 * Assembles the page body in code the first time its binding context becomes a
 * ListSensorsPresenter. The XAML content is lifted out and put in a pull-to-refresh, under bars
 * whose visibility follows presenter flags. That stack is the first tab, next to a floor plan tab,
 * and the tab view sits inside the booster popup layout, which becomes the page content. Most
 * bindings are paths resolved against the page's binding context, the presenter. The list's
 * selection mode and the tab title colors bind to the presenter as an explicit source.
 */
using Core.Utility;
using SharedCode.UI.Scene.DisplayBoosterPopup;
using Syncfusion.ListView.XForms;
using Syncfusion.SfImageEditor.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.ProgressBar;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SharedCode.UI.Scene.ListSensors
{
    /// <summary>
    /// The parts of the sensor list page that its XAML file does not declare: the tabs (list and
    /// floor plan), the sort options, the selection bar, the booster tile and popup, the new-sensor
    /// button and the floor plan editor. They are built once the page gets its presenter, around
    /// the list view of the XAML. The XAML is compiled, as the left-out SensorItemTemplate part asked.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListSensorsPage
    {
        #region Views
        private readonly SfTabView ListSensorsTabView = new SfTabView();
        private readonly SfImageEditor editor = new SfImageEditor();
        private readonly Button btnNewSensor = new Button();
        private readonly DisplayBoosterPopupPage BoosterDisplay = new DisplayBoosterPopupPage();
        /// <summary>
        /// The sort options are fields rather than locals, so other page code can reach them after
        /// the build.
        /// </summary>
        private readonly SfRadioButton SensorName = new SfRadioButton();
        private readonly SfRadioButton Temperature = new SfRadioButton();
        private readonly SfRadioButton StrengthPercentageAchieved = new SfRadioButton();
        private readonly SfRadioButton SignalStrength = new SfRadioButton();
        private readonly SfRadioButton LastUpdated = new SfRadioButton();
        private readonly SfRadioButton LastTagged = new SfRadioButton();
        /// <summary>
        /// Limits BuildLayout to one run. Path bindings follow any later binding context, while
        /// explicit-source bindings stay on the first presenter.
        /// </summary>
        private bool isLayoutBuilt;

        /// <summary>
        /// The sensor list of the XAML; rows are picked on it after a long press.
        /// </summary>
        private SfListView SensorListLongPressed => SensorsListView;
        #endregion

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The pattern both checks the type and casts; a context of any other type leaves the
            // page unbuilt until a later change.
            if (!isLayoutBuilt && BindingContext is ListSensorsPresenter presenter)
            {
                isLayoutBuilt = true;
                BuildLayout(presenter);
            }
        }

        private void BuildLayout(ListSensorsPresenter presenter)
        {
            // One theme color serves the scan bar, the sort button, the new-sensor and done
            // buttons, and the floor plan buttons.
            var themeColor = ThemeManager.Current.LannelorBackgroundColor;
            this.SetBinding(TitleProperty, nameof(ListSensorsPresenter.Title));

            // The list of the XAML shows the presenter's rows and reports taps, long presses and
            // selection changes to this page.
            if (SensorsListView.BindingContext is ListSensorsViewModel listViewModel)
            {
                // The list keeps its own XAML binding context, so the presenter is handed to it
                // here; any other context type skips this step.
                listViewModel.Presenter = presenter;
            }
            // An explicit source is needed because the list's binding context is the view model,
            // not the presenter.
            SensorsListView.SetBinding(SfListView.SelectionModeProperty, new Binding(nameof(ListSensorsPresenter.ListSelectionMode), source: presenter));
            SensorsListView.ItemTapped += SensorListDisplay_OnItemTapped;
            SensorsListView.ItemHolding += ListView_OnItemHolding;
            SensorsListView.SelectionChanging += SensorListLongPressed_OnSelectionChanging;
            SensorsListView.SelectionChanged += SensorListLongPressed_OnSelectionChanged;
            // The XAML content is detached from the page before it goes into the pull-to-refresh,
            // because a view can have only one parent.
            var listContent = Content;
            Content = null;

            // Scan bar and averages
            var scanBar = new SfLinearProgressBar { IsIndeterminate = true, ProgressColor = themeColor };
            scanBar.SetBinding(IsVisibleProperty, nameof(ListSensorsPresenter.IsScanBarVisible));

            var averages = new Grid { Padding = new Thickness(10, 5), BackgroundColor = Color.White };
            // The two star columns split the free width equally between the averages, and the auto
            // column fits the sort button.
            averages.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            averages.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            averages.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            averages.Children.Add(AverageView("average_temperature_text", nameof(ListSensorsPresenter.AverageTemperature)), 0, 0);
            averages.Children.Add(AverageView("average_strength_text", nameof(ListSensorsPresenter.AverageStrength)), 1, 0);
            var sortButton = new Button { Text = Translate("scan_sensor_sort"), TextColor = themeColor, BackgroundColor = Color.Transparent };
            sortButton.SetBinding(Button.CommandProperty, nameof(ListSensorsPresenter.SortCommand));
            averages.Children.Add(sortButton, 2, 0);
            averages.SetBinding(IsVisibleProperty, nameof(ListSensorsPresenter.IsListVisible));

            // Sort options; the checked one is restored from the preferences on each appearance.
            var sortGroup = new SfRadioGroupKey();
            var sortOptions = new StackLayout { Padding = new Thickness(10, 0), BackgroundColor = Color.White };
            AddSortOption(sortOptions, sortGroup, SensorName, "all_name_capital", SensorName_OnStateChanged);
            AddSortOption(sortOptions, sortGroup, Temperature, "all_temperature_capital", SensorTemperature_OnStateChanged);
            AddSortOption(sortOptions, sortGroup, StrengthPercentageAchieved, "sort_strength_achieved", SensorPercentageAchieved_OnStateChanged);
            AddSortOption(sortOptions, sortGroup, SignalStrength, "sort_signal_strength", SensorSignalStrength_OnStateChanged);
            AddSortOption(sortOptions, sortGroup, LastUpdated, "sort_last_updated", SensorLastUpdated_OnStateChanged);
            AddSortOption(sortOptions, sortGroup, LastTagged, "sort_last_tagged", SensorLastTagged_OnStateChanged);
            sortOptions.SetBinding(IsVisibleProperty, nameof(ListSensorsPresenter.IsSortOptionsVisible));

            // Selection bar, shown while rows are picked
            var selectionBar = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 0), BackgroundColor = ThemeManager.Current.SelectionModeColor };
            var selectedCount = new Label { TextColor = Color.White, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
            // The count comes first, then the translated text, so a count of 3 shows "3 " plus the
            // text; the text is translated once, at build time.
            selectedCount.SetBinding(Label.TextProperty, new Binding(nameof(ListSensorsPresenter.SelectedItemsCount), stringFormat: "{0} " + Translate("sensors_selected_text")));
            selectionBar.Children.Add(selectedCount);
            selectionBar.Children.Add(CommandButton("select_all_text", nameof(ListSensorsPresenter.SelectAllCommand)));
            var moreButton = CommandButton("more_text", nameof(ListSensorsPresenter.MoreCommand));
            // Set once, not bound: picking sensors hides the more button.
            moreButton.IsVisible = presenter.DataStore?.OpenFor != SharedCode.UI.Models.OpenType.Selection;
            selectionBar.Children.Add(moreButton);
            selectionBar.Children.Add(CommandButton("all_cancel_capital", nameof(ListSensorsPresenter.CancelSelectionCommand)));
            selectionBar.SetBinding(IsVisibleProperty, nameof(ListSensorsPresenter.IsSelectionBar));

            // Booster tile
            var boosterTile = new Grid { Padding = new Thickness(10, 5), BackgroundColor = Color.White };
            boosterTile.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            boosterTile.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var boosterText = new StackLayout { Spacing = 0 };
            boosterText.Children.Add(new Label { Text = "SmartBooster", FontAttributes = FontAttributes.Bold });
            var boosterMac = new Label { TextColor = Color.Gray };
            // The path goes through DisplayedBooster, so the label stays blank while that is null.
            boosterMac.SetBinding(Label.TextProperty, "DisplayedBooster.BoosterMacAddress");
            boosterText.Children.Add(boosterMac);
            boosterTile.Children.Add(boosterText, 0, 0);
            var boosterSignal = new Image { HeightRequest = 24 };
            boosterSignal.SetBinding(Image.SourceProperty, "DisplayedBooster.SignalImage");
            boosterTile.Children.Add(boosterSignal, 1, 0);
            var boosterTap = new TapGestureRecognizer();
            // A tap anywhere on the tile runs BoosterCommand.
            boosterTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(ListSensorsPresenter.BoosterCommand));
            boosterTile.GestureRecognizers.Add(boosterTap);
            boosterTile.SetBinding(IsVisibleProperty, nameof(ListSensorsPresenter.IsBoosterAvailable));

            // The list, pulled down to sync with the cloud
            var pullToRefresh = new SfPullToRefresh { PullableContent = listContent as View, VerticalOptions = LayoutOptions.FillAndExpand };
            pullToRefresh.SetBinding(SfPullToRefresh.IsRefreshingProperty, nameof(ListSensorsPresenter.IsRefreshing));
            // Pulling down raises the page's refresh handler, and IsRefreshing drives the spinner.
            pullToRefresh.Refreshing += PullToRefresh_OnRefreshing;

            // New sensor, or confirming the picked sensors
            btnNewSensor.Text = Translate("sensors_new");
            btnNewSensor.TextColor = ThemeManager.Current.NavToolBarTextColor;
            btnNewSensor.BackgroundColor = themeColor;
            btnNewSensor.SetBinding(Button.CommandProperty, nameof(ListSensorsPresenter.BottomButtonCommand));
            var doneButton = new Button { Text = Translate("all_done"), TextColor = ThemeManager.Current.NavToolBarTextColor, BackgroundColor = themeColor };
            doneButton.SetBinding(Button.CommandProperty, nameof(ListSensorsPresenter.SelectionDoneCommand));
            doneButton.SetBinding(IsEnabledProperty, nameof(ListSensorsPresenter.IsSelectionModeEnabled));
            // Read once from DataStore.OpenFor; a null DataStore counts as not picking.
            bool isPicking = presenter.DataStore?.OpenFor == SharedCode.UI.Models.OpenType.Selection;
            var buttonBar = new StackLayout { VerticalOptions = LayoutOptions.End };
            // Only one of the two buttons enters the tree; the done button is enabled only while
            // IsSelectionModeEnabled is true.
            buttonBar.Children.Add(isPicking ? doneButton : btnNewSensor);
            if (isPicking)
            {
                // From the floor plan every pick is saved at once, so there is nothing to confirm.
                buttonBar.IsVisible = presenter.DataStore?.NavigatedFrom != GTConstant.FloorPlan;
            }

            // Children are stacked top to bottom in the order they are added.
            var listTab = new StackLayout { Spacing = 0, BackgroundColor = Color.WhiteSmoke };
            listTab.Children.Add(scanBar);
            listTab.Children.Add(selectionBar);
            listTab.Children.Add(averages);
            listTab.Children.Add(sortOptions);
            listTab.Children.Add(boosterTile);
            listTab.Children.Add(pullToRefresh);
            listTab.Children.Add(buttonBar);

            ListSensorsTabView.Items.Add(new SfTabItem { Title = Translate("sensors_title"), Content = listTab });
            ListSensorsTabView.Items.Add(new SfTabItem { Title = Translate("floor_plan_text"), Content = BuildFloorPlanTab() });
            // Both tabs get the same title color binding.
            foreach (var tab in ListSensorsTabView.Items)
            {
                tab.SetBinding(SfTabItem.TitleFontColorProperty, new Binding(nameof(ListSensorsPresenter.TabTitleColor), source: presenter));
            }
            ListSensorsTabView.SetBinding(SfTabView.TabHeaderBackgroundColorProperty, nameof(ListSensorsPresenter.TabViewColor));
            // Picking sensors shows the list only.
            ListSensorsTabView.DisplayMode = isPicking ? TabDisplayMode.NoHeader : TabDisplayMode.Text;

            // The popup layout wraps the page, so the booster popup opens over it.
            BoosterDisplay.SetBinding(SfPopupLayout.IsOpenProperty, nameof(ListSensorsPresenter.IsBoosterDetected));
            BoosterDisplay.Content = ListSensorsTabView;
            // The popup layout becomes the page content, with the tab view as its own content.
            Content = BoosterDisplay;
        }

        private View BuildFloorPlanTab()
        {
            var themeColor = ThemeManager.Current.LannelorBackgroundColor;

            // The editor shows whatever image FloorPlanImage holds.
            editor.SetBinding(SfImageEditor.SourceProperty, nameof(ListSensorsPresenter.FloorPlanImage));
            editor.VerticalOptions = LayoutOptions.FillAndExpand;

            var noPlan = new Label { Text = Translate("floor_plan_empty_text"), TextColor = Color.Gray, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(20) };
            // The empty-plan text shows only while HasFloorPlanImage is false.
            noPlan.SetBinding(IsVisibleProperty, nameof(ListSensorsPresenter.HasFloorPlanImage), converter: new InverseBooleanConverter());

            // The panel of the sensor whose marker is selected
            var details = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 5), BackgroundColor = Color.White };
            var sensorTitle = new Label { FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
            // Both labels bind through SensorForFloorPlan, so they stay blank while no sensor is
            // chosen.
            sensorTitle.SetBinding(Label.TextProperty, "SensorForFloorPlan.Title");
            details.Children.Add(sensorTitle);
            var sensorTemperature = new Label { VerticalOptions = LayoutOptions.Center };
            sensorTemperature.SetBinding(Label.TextProperty, "SensorForFloorPlan.LatestTemperature");
            details.Children.Add(sensorTemperature);
            details.Children.Add(CommandButton("open_sensor_text", nameof(ListSensorsPresenter.FloorPlanSensorDetailCommand), themeColor));
            details.Children.Add(CommandButton("more_text", nameof(ListSensorsPresenter.FloorPlanSensorMoreCommand), themeColor));
            details.SetBinding(IsVisibleProperty, nameof(ListSensorsPresenter.ShowSensorDetailsFloorPlan));

            var actions = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };
            actions.Children.Add(CommandButton("new_section_set_photo", nameof(ListSensorsPresenter.FloorPlanPhotoCommand), themeColor));
            var addSensor = CommandButton("floor_plan_add_sensor_text", nameof(ListSensorsPresenter.AddSensorToFloorPlanCommand), themeColor);
            // Together with the row binding below, adding a sensor shows only for a non-producer
            // and only when a plan image exists.
            addSensor.SetBinding(IsVisibleProperty, nameof(ListSensorsPresenter.HasFloorPlanImage));
            actions.Children.Add(addSensor);
            actions.SetBinding(IsVisibleProperty, nameof(ListSensorsPresenter.IsProducer), converter: new InverseBooleanConverter());

            var floorPlanTab = new StackLayout { Spacing = 0, BackgroundColor = Color.WhiteSmoke };
            floorPlanTab.Children.Add(noPlan);
            floorPlanTab.Children.Add(editor);
            floorPlanTab.Children.Add(details);
            floorPlanTab.Children.Add(actions);
            return floorPlanTab;
        }

        /// <summary>
        /// The title is translated once, while the value follows the bound path.
        /// </summary>
        private View AverageView(string titleKey, string valuePath)
        {
            var stack = new StackLayout { Spacing = 0 };
            stack.Children.Add(new Label { Text = Translate(titleKey), TextColor = Color.Gray, FontSize = 12 });
            var value = new Label { FontAttributes = FontAttributes.Bold };
            value.SetBinding(Label.TextProperty, valuePath);
            stack.Children.Add(value);
            return stack;
        }

        /// <summary>
        /// All six options share one group key, so checking one unchecks the others; each option
        /// reports to its own handler.
        /// </summary>
        private static void AddSortOption(StackLayout options, SfRadioGroupKey group, SfRadioButton option, string textKey,
            System.EventHandler<StateChangedEventArgs> onStateChanged)
        {
            option.Text = Translate(textKey);
            option.GroupKey = group;
            option.StateChanged += onStateChanged;
            options.Children.Add(option);
        }

        private static Button CommandButton(string textKey, string commandPath, Color? textColor = null)
        {
            // The text is white unless a color is given; the floor plan buttons pass the theme
            // color.
            var button = new Button { Text = Translate(textKey), TextColor = textColor ?? Color.White, BackgroundColor = Color.Transparent };
            button.SetBinding(Button.CommandProperty, commandPath);
            return button;
        }

        /// <summary>
        /// Shows a view when a flag is false.
        /// </summary>
        private class InverseBooleanConverter : IValueConverter
        {
            /// <summary>
            /// Only a bool true maps to false, so true gives false, false gives true, and null
            /// gives true, which shows the view.
            /// </summary>
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => !(value is bool b && b);

            /// <summary>
            /// Negates the same way in the other direction.
            /// </summary>
            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => !(value is bool b && b);
        }
    }
}
