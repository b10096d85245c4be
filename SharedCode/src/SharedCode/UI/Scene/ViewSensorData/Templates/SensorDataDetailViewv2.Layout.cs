/*
 * Builds the sensor detail screen entirely in code: a two-band background inside a parallax view,
 * with a scroll view of header, temperature, strength and maturity cards, settings list and hidden
 * date and time pickers laid over it. Nearly every value comes from bindings to named properties
 * of the BindingContext. Each card tap passes its own string parameter to the shared bound
 * CardCommand. Converters are read from application resources by key, so those resources must
 * exist before the view is constructed.
 */
using Acr.UserDialogs;
using Core.Authentication.Security;
using Core.BLE.Exceptions;
using Core.BLE.Services.Handler;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.DTO;
using Core.Utility.Localization;
using SharedCode.UI.Custom;
using SharedCode.UI.Utility;
using Syncfusion.SfGauge.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.Cards;
using Syncfusion.XForms.ParallaxView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SharedCode.UI.Scene.ViewSensorData.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDataDetailViewv2 : ContentView
    {
        /// <summary>
        /// The two keys are used as a pair on SpecifiedStrength, so the gauge and the plain
        /// strength label are shown in opposite cases.
        /// </summary>
        private const string InverseStringToBoolConverterKey = "stringvalueinversetoboolConvert";
        private const string StringToBoolConverterKey = "stringvaluetoboolConvert";

        private Grid gridView;
        private SfParallaxView sfParallaxView;
        private Grid contentGridView;
        private ScrollView temperatureDetailView;
        private SfSegmentedControl temperatureType;
        private Label lblMinReached;
        private Label lblMaxReached;
        private Label lblMinLimit;
        private Label lblMaxLimit;
        private StackLayout mixWithoutCalibration;
        private StackLayout mixWithoutPouringTime;
        private StackLayout mixWithCalibration;
        private SfCircularGauge StrengthGauge;
        private Header GaugeHeaderTitle;
        private Header GaugeHeaderStrength;
        private Header GaugeHeader;
        private Frame frame;
        private CustomListView listViewItems;
        private DatePicker DP;
        private TimePicker TP;
        private StackLayout emptyStack;

        public SensorDataDetailViewv2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the layout of the view
        /// </summary>
        private void InitializeComponent()
        {
            double smallFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            double subtitleFontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label));

            // Background
            contentGridView = new Grid
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Fill,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(0.3, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(0.7, GridUnitType.Star) }
                }
            };

            StackLayout topBackground = new StackLayout();
            Grid.SetRow(topBackground, 0);
            topBackground.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");
            contentGridView.Children.Add(topBackground);

            StackLayout bottomBackground = new StackLayout { BackgroundColor = Color.FromRgb(241, 244, 247) };
            Grid.SetRow(bottomBackground, 1);
            contentGridView.Children.Add(bottomBackground);

            sfParallaxView = new SfParallaxView { Content = contentGridView };

            // Temperature type and last update
            temperatureType = new SfSegmentedControl
            {
                BorderColor = Color.Transparent,
                CornerRadius = 17,
                FontAttributes = FontAttributes.Bold,
                FontColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                SegmentBackgroundColor = Color.FromRgb(0, 51, 25),
                SegmentHeight = 30,
                SegmentPadding = 0,
                SegmentWidth = 105,
                SelectionIndicatorSettings = new SelectionIndicatorSettings
                {
                    CornerRadius = 12,
                    Color = Color.White
                }
            };
            temperatureType.SetBinding(VisualElement.IsVisibleProperty, "IsSmartRock3Sensor");
            temperatureType.SetBinding(SfSegmentedControl.ItemsSourceProperty, "TemperatureType", BindingMode.TwoWay);
            temperatureType.SetBinding(SfSegmentedControl.SelectedIndexProperty, "TemperatureTypeIndex");
            temperatureType.SelectionChanged += SfSegmentedControl_SelectionChanged;
            temperatureType.SetBinding(SfSegmentedControl.SelectionTextColorProperty, "BackgroundColor");
            temperatureType.SetBinding(SfSegmentedControl.ColorProperty, "BackgroundColor");

            Label lastUpdateLabel = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                FontSize = smallFontSize,
                HorizontalOptions = LayoutOptions.Center
            };
            lastUpdateLabel.SetBinding(Label.TextProperty, "LastUpdateString");
            lastUpdateLabel.SetBinding(Label.TextColorProperty, "TitleColor");

            StackLayout headerStack = new StackLayout { Spacing = 0 };
            headerStack.Children.Add(temperatureType);
            headerStack.Children.Add(lastUpdateLabel);

            // Temperature card
            Label temperatureUnitLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Green,
                VerticalTextAlignment = TextAlignment.Center
            };
            temperatureUnitLabel.SetBinding(Label.TextProperty, "TemperatureUnitText");

            StackLayout temperatureTitleStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            temperatureTitleStack.Children.Add(new Image { Source = "temp" });
            temperatureTitleStack.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                Text = Translate("all_temperature_uppercase"),
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center
            });
            temperatureTitleStack.Children.Add(temperatureUnitLabel);
            temperatureTitleStack.Children.Add(new Image
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "chevron"
            });

            Label temperatureTitleLabel = new Label
            {
                FontSize = smallFontSize,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Gray
            };
            temperatureTitleLabel.SetBinding(Label.TextProperty, "TemperatureTitle");

            Label latestTemperatureLabel = new Label
            {
                FontFamily = "HelveticaNeue-Light",
                FontSize = 55,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black
            };
            latestTemperatureLabel.SetBinding(Label.TextProperty, "LatestTemperature");

            StackLayout latestTemperatureStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            latestTemperatureStack.Children.Add(temperatureTitleLabel);
            latestTemperatureStack.Children.Add(latestTemperatureLabel);

            Grid temperatureLimitsGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 10),
                ColumnSpacing = 2,
                RowSpacing = 20,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) }
                }
            };

            // Minimum reached
            lblMinReached = new Label
            {
                FontSize = smallFontSize,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            lblMinReached.SetBinding(Label.TextColorProperty, "LabelTempMinReachedColor");

            Image minWarningImage = new Image { HeightRequest = 20, Source = "warning.png", WidthRequest = 20 };
            minWarningImage.SetBinding(VisualElement.IsVisibleProperty, "IsMinWarningIconDisplayed");

            Label minimumTemperatureLabel = new Label
            {
                FontSize = subtitleFontSize,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            minimumTemperatureLabel.SetBinding(Label.TextProperty, "MinimumTemperature");
            minimumTemperatureLabel.SetBinding(Label.TextColorProperty, "ColorMinimumTemperatureText");

            StackLayout minimumValueStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };
            minimumValueStack.Children.Add(minWarningImage);
            minimumValueStack.Children.Add(minimumTemperatureLabel);

            StackLayout minimumStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(minimumStack, 0);
            Grid.SetColumn(minimumStack, 0);
            minimumStack.Children.Add(lblMinReached);
            minimumStack.Children.Add(minimumValueStack);
            temperatureLimitsGrid.Children.Add(minimumStack);

            // Maximum reached
            lblMaxReached = new Label
            {
                FontSize = smallFontSize,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start
            };
            lblMaxReached.SetBinding(Label.TextColorProperty, "LabelTempMaxReachedColor");

            Image maxWarningImage = new Image { HeightRequest = 20, Source = "warning.png", WidthRequest = 20 };
            maxWarningImage.SetBinding(VisualElement.IsVisibleProperty, "IsMaxWarningIconDisplayed");

            Label maximumTemperatureLabel = new Label
            {
                FontSize = subtitleFontSize,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            maximumTemperatureLabel.SetBinding(Label.TextProperty, "MaximumTemperature");
            maximumTemperatureLabel.SetBinding(Label.TextColorProperty, "ColorMaximumTemperatureText");

            StackLayout maximumValueStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };
            maximumValueStack.Children.Add(maxWarningImage);
            maximumValueStack.Children.Add(maximumTemperatureLabel);

            StackLayout maximumStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(maximumStack, 0);
            Grid.SetColumn(maximumStack, 1);
            maximumStack.Children.Add(lblMaxReached);
            maximumStack.Children.Add(maximumValueStack);
            temperatureLimitsGrid.Children.Add(maximumStack);

            // Minimum threshold
            lblMinLimit = new Label
            {
                FontSize = smallFontSize,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            lblMinLimit.SetBinding(Label.TextProperty, "LabelThresholdMinLimit");
            lblMinLimit.SetBinding(Label.TextColorProperty, "LabelThresholdMinColor");

            Label thresholdMinLabel = new Label
            {
                FontSize = subtitleFontSize,
                HorizontalTextAlignment = TextAlignment.Start
            };
            thresholdMinLabel.SetBinding(Label.TextProperty, "ThresholdTempMinLimit");
            thresholdMinLabel.SetBinding(Label.TextColorProperty, "ThresholdMinColor");

            StackLayout thresholdMinValueStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };
            thresholdMinValueStack.Children.Add(thresholdMinLabel);

            StackLayout thresholdMinStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(thresholdMinStack, 1);
            Grid.SetColumn(thresholdMinStack, 0);
            thresholdMinStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("ThresholdName", converter: GetConverter(InverseStringToBoolConverterKey)));
            thresholdMinStack.Children.Add(lblMinLimit);
            thresholdMinStack.Children.Add(thresholdMinValueStack);
            temperatureLimitsGrid.Children.Add(thresholdMinStack);

            // Maximum threshold
            lblMaxLimit = new Label
            {
                FontSize = smallFontSize,
                HorizontalTextAlignment = TextAlignment.Start
            };
            lblMaxLimit.SetBinding(Label.TextProperty, "LabelThresholdMaxLimit");
            lblMaxLimit.SetBinding(Label.TextColorProperty, "LabelThresholdMaxColor");

            Label thresholdMaxLabel = new Label
            {
                FontSize = subtitleFontSize,
                HorizontalTextAlignment = TextAlignment.Start
            };
            thresholdMaxLabel.SetBinding(Label.TextProperty, "ThresholdTempMaxLimit");
            thresholdMaxLabel.SetBinding(Label.TextColorProperty, "ThresholdMaxColor");

            StackLayout thresholdMaxValueStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };
            thresholdMaxValueStack.Children.Add(thresholdMaxLabel);

            StackLayout thresholdMaxStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(thresholdMaxStack, 1);
            Grid.SetColumn(thresholdMaxStack, 1);
            thresholdMaxStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("ThresholdName", converter: GetConverter(InverseStringToBoolConverterKey)));
            thresholdMaxStack.Children.Add(lblMaxLimit);
            thresholdMaxStack.Children.Add(thresholdMaxValueStack);
            temperatureLimitsGrid.Children.Add(thresholdMaxStack);

            StackLayout temperatureCardContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 20
            };
            temperatureCardContent.Children.Add(temperatureTitleStack);
            temperatureCardContent.Children.Add(latestTemperatureStack);
            temperatureCardContent.Children.Add(temperatureLimitsGrid);

            TapGestureRecognizer temperatureCardTap = new TapGestureRecognizer { CommandParameter = "TemperatureCard" };
            temperatureCardTap.SetBinding(TapGestureRecognizer.CommandProperty, "CardCommand");

            SfCardView temperatureCard = new SfCardView
            {
                Padding = new Thickness(25),
                CornerRadius = new Thickness(20),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = temperatureCardContent
            };
            temperatureCard.GestureRecognizers.Add(temperatureCardTap);

            // Strength card
            mixWithoutCalibration = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 30
            };
            mixWithoutCalibration.SetBinding(VisualElement.IsVisibleProperty, "IsMixWithoutCalibrationAndPourTime");
            mixWithoutCalibration.Children.Add(new Image { Opacity = 0.25, Scale = 2, Source = "strength_black" });
            mixWithoutCalibration.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                Text = Translate("message_mix_lacks_maturity_calibration"),
                TextColor = Color.DarkGray,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            });

            mixWithoutPouringTime = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 30
            };
            mixWithoutPouringTime.SetBinding(VisualElement.IsVisibleProperty, "IsMixWithoutPouringTime");
            mixWithoutPouringTime.Children.Add(new Image { Opacity = 0.25, Scale = 2, Source = "strength_black" });
            mixWithoutPouringTime.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                Text = Translate("message_mix_lacks_pouring_time"),
                TextColor = Color.DarkGray,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            });

            StackLayout mixWithoutPouringTimeStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 20
            };
            mixWithoutPouringTimeStack.Children.Add(mixWithoutPouringTime);

            Label strengthUnitLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Green,
                VerticalTextAlignment = TextAlignment.Center
            };
            strengthUnitLabel.SetBinding(Label.TextProperty, "StrengthUnitText");

            StackLayout strengthTitleStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            strengthTitleStack.Children.Add(new Image
            {
                Margin = new Thickness(0, 0, 5, 0),
                Source = "strength_black"
            });
            strengthTitleStack.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                Text = Translate("all_strength_uppercase"),
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center
            });
            strengthTitleStack.Children.Add(strengthUnitLabel);
            strengthTitleStack.Children.Add(new Image
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "chevron"
            });

            // Strength gauge
            StrengthGauge = new SfCircularGauge
            {
                HeightRequest = 200,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 200
            };
            StrengthGauge.SetBinding(VisualElement.IsVisibleProperty, new Binding("SpecifiedStrength", converter: GetConverter(InverseStringToBoolConverterKey)));

            GaugeHeaderTitle = new Header
            {
                FontAttributes = FontAttributes.None,
                ForegroundColor = Color.Gray,
                HorizontalHeaderPosition = ViewAlignment.Center,
                Text = Translate("sensor_details_latest_temperature"),
                VerticalHeaderPosition = ViewAlignment.Start
            };
            if (Device.RuntimePlatform == Device.Android)
            {
                GaugeHeaderTitle.Position = new Point(0.5, 0.2);
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                GaugeHeaderTitle.Position = new Point(0.5, 0.3);
            }
            else
            {
                GaugeHeaderTitle.Position = default(Point);
            }
            StrengthGauge.Headers.Add(GaugeHeaderTitle);

            GaugeHeaderStrength = new Header
            {
                FontAttributes = FontAttributes.None,
                FontFamily = "HelveticaNeue-Light",
                ForegroundColor = Color.Black,
                HorizontalHeaderPosition = ViewAlignment.Center,
                Position = new Point(0.5, 0.6),
                TextSize = 55,
                VerticalHeaderPosition = ViewAlignment.Start
            };
            GaugeHeaderStrength.SetBinding(Header.TextProperty, "Strength");
            StrengthGauge.Headers.Add(GaugeHeaderStrength);

            GaugeHeader = new Header
            {
                FontAttributes = FontAttributes.None,
                ForegroundColor = Color.Black,
                HorizontalHeaderPosition = ViewAlignment.Center,
                VerticalHeaderPosition = ViewAlignment.Center
            };
            GaugeHeader.SetBinding(Header.TextProperty, "CurrentStrengthPercentage");
            StrengthGauge.Headers.Add(GaugeHeader);

            Scale strengthScale = new Scale
            {
                EnableAutoInterval = true,
                EndValue = 100,
                RadiusFactor = 1,
                RimColor = Color.FromRgb(224, 224, 224),
                RimThickness = 5,
                ScaleStartOffset = 0,
                ShowLabels = false,
                ShowTicks = false,
                StartAngle = 190,
                StartValue = 0,
                SweepAngle = 160
            };

            RangePointer strengthPointer = new RangePointer
            {
                RangeCap = RangeCap.Start,
                Thickness = 5,
                Offset = 1
            };
            strengthPointer.SetBinding(Pointer.ColorProperty, "ColorStrength");
            strengthPointer.SetBinding(Pointer.ValueProperty, "GaugeCurrentStrengthPercentage");
            strengthScale.Pointers.Add(strengthPointer);
            StrengthGauge.Scales.Add(strengthScale);

            StackLayout gaugeStack = new StackLayout { Spacing = 0 };
            gaugeStack.Children.Add(StrengthGauge);

            // Specified and target strength
            Grid strengthValuesGrid = new Grid
            {
                Padding = new Thickness(0, -45, 0, 0),
                ColumnSpacing = 2,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) }
                }
            };
            strengthValuesGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("SpecifiedStrength", converter: GetConverter(InverseStringToBoolConverterKey)));

            Label specifiedStrengthLabel = new Label
            {
                FontSize = subtitleFontSize,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black
            };
            specifiedStrengthLabel.SetBinding(Label.TextProperty, "SpecifiedStrength");

            StackLayout specifiedStrengthStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetColumn(specifiedStrengthStack, 0);
            specifiedStrengthStack.Children.Add(new Label
            {
                FontSize = smallFontSize,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Translate("sensor_details_strength_specified"),
                TextColor = Color.Gray
            });
            specifiedStrengthStack.Children.Add(specifiedStrengthLabel);
            strengthValuesGrid.Children.Add(specifiedStrengthStack);

            Label targetStrengthLabel = new Label
            {
                FontSize = subtitleFontSize,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black
            };
            targetStrengthLabel.SetBinding(Label.TextProperty, "TargetStrengthPercentage");

            StackLayout targetStrengthStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetColumn(targetStrengthStack, 1);
            targetStrengthStack.Children.Add(new Label
            {
                FontSize = smallFontSize,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = Translate("sensor_details_strength_target"),
                TextColor = Color.Gray
            });
            targetStrengthStack.Children.Add(targetStrengthLabel);
            strengthValuesGrid.Children.Add(targetStrengthStack);

            Label strengthWithoutSpecificationLabel = new Label
            {
                FontAttributes = FontAttributes.None,
                FontFamily = "HelveticaNeue-Light",
                FontSize = 55,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            strengthWithoutSpecificationLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SpecifiedStrength", converter: GetConverter(StringToBoolConverterKey)));
            strengthWithoutSpecificationLabel.SetBinding(Label.TextProperty, "Strength");

            mixWithCalibration = new StackLayout();
            mixWithCalibration.SetBinding(VisualElement.IsVisibleProperty, "IsMixAndPouringTimeAvailable");
            mixWithCalibration.Children.Add(strengthTitleStack);
            mixWithCalibration.Children.Add(gaugeStack);
            mixWithCalibration.Children.Add(strengthValuesGrid);
            mixWithCalibration.Children.Add(strengthWithoutSpecificationLabel);

            StackLayout strengthCardContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 20
            };
            strengthCardContent.Children.Add(mixWithoutCalibration);
            strengthCardContent.Children.Add(mixWithoutPouringTimeStack);
            strengthCardContent.Children.Add(mixWithCalibration);

            TapGestureRecognizer strengthCardTap = new TapGestureRecognizer { CommandParameter = "StrengthCard" };
            strengthCardTap.SetBinding(TapGestureRecognizer.CommandProperty, "CardCommand");

            SfCardView strengthCard = new SfCardView
            {
                Padding = new Thickness(25, -10, 25, 25),
                CornerRadius = new Thickness(20),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = strengthCardContent
            };
            strengthCard.SetBinding(VisualElement.IsVisibleProperty, "ShowStrenghtCard");
            strengthCard.GestureRecognizers.Add(strengthCardTap);

            // Sensor settings list
            StackLayout listFooter = new StackLayout { Padding = new Thickness(10) };
            listFooter.Children.Add(new BoxView { BackgroundColor = Color.White, HeightRequest = 10 });

            listViewItems = new CustomListView
            {
                RowHeight = 80,
                VerticalOptions = LayoutOptions.Start,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, -15, 0, 0),
                SeparatorVisibility = Device.RuntimePlatform == Device.Android ? SeparatorVisibility.None : SeparatorVisibility.Default,
                ItemTemplate = new DataTemplate(LoadSettingsItemTemplate),
                Footer = listFooter
            };
            listViewItems.ItemTapped += ListSettingsItems_OnItemTapped;
            listViewItems.SetBinding(ListView.ItemsSourceProperty, "SensorSettingsList");
            listViewItems.SetBinding(ListView.SelectedItemProperty, "SelectedItem", BindingMode.TwoWay);

            frame = new Frame
            {
                CornerRadius = 20f,
                HasShadow = false,
                OutlineColor = Color.White,
                Content = listViewItems
            };

            DP = new DatePicker { IsVisible = false };
            TP = new TimePicker { IsVisible = false };

            // Maturity card
            Grid maturityGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            Label maturityUnitLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Green,
                VerticalOptions = LayoutOptions.Center
            };
            maturityUnitLabel.SetBinding(Label.TextProperty, "MaturityUnitText");

            StackLayout maturityTitleStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetColumn(maturityTitleStack, 0);
            maturityTitleStack.Children.Add(new Image
            {
                Margin = new Thickness(0, 0, 5, 0),
                Source = "maturity_black"
            });
            maturityTitleStack.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = Translate("all_maturity_uppercase"),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            });
            maturityTitleStack.Children.Add(maturityUnitLabel);
            maturityGrid.Children.Add(maturityTitleStack);

            Label maturityLabel = new Label
            {
                FontSize = subtitleFontSize,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            maturityLabel.SetBinding(Label.TextProperty, "Maturity");

            StackLayout maturityValueStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 5, 0)
            };
            Grid.SetColumn(maturityValueStack, 1);
            maturityValueStack.Children.Add(maturityLabel);
            maturityValueStack.Children.Add(new Image { Source = "chevron" });
            maturityGrid.Children.Add(maturityValueStack);

            TapGestureRecognizer maturityCardTap = new TapGestureRecognizer { CommandParameter = "MaturityCard" };
            maturityCardTap.SetBinding(TapGestureRecognizer.CommandProperty, "CardCommand");

            SfCardView maturityCard = new SfCardView
            {
                Padding = new Thickness(25),
                CornerRadius = new Thickness(20),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = maturityGrid
            };
            maturityCard.SetBinding(VisualElement.IsVisibleProperty, "IsMixAndPouringTimeAvailable");
            maturityCard.GestureRecognizers.Add(maturityCardTap);

            Label estimatedEndOfLifeLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            estimatedEndOfLifeLabel.SetBinding(Label.TextProperty, "EstimatedEndOfLife");

            emptyStack = new StackLayout { BackgroundColor = Color.Transparent };
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    emptyStack.HeightRequest = 50;
                }
                else if (Device.Idiom == TargetIdiom.Tablet)
                {
                    emptyStack.HeightRequest = 500;
                }
                else
                {
                    emptyStack.HeightRequest = 0;
                }
            }
            else
            {
                emptyStack.HeightRequest = 0;
            }

            StackLayout detailStack = new StackLayout
            {
                Margin = new Thickness(20),
                Spacing = 20
            };
            detailStack.Children.Add(headerStack);
            detailStack.Children.Add(temperatureCard);
            detailStack.Children.Add(strengthCard);
            detailStack.Children.Add(frame);
            detailStack.Children.Add(DP);
            detailStack.Children.Add(TP);
            detailStack.Children.Add(maturityCard);
            detailStack.Children.Add(estimatedEndOfLifeLabel);
            detailStack.Children.Add(emptyStack);

            temperatureDetailView = new ScrollView
            {
                BackgroundColor = Color.Transparent,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = detailStack
            };

            gridView = new Grid { BackgroundColor = Color.Transparent };
            gridView.Children.Add(sfParallaxView);
            gridView.Children.Add(temperatureDetailView);

            Content = gridView;
        }

        /// <summary>
        /// Returns the localized text of a resource key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private static string Translate(string key)
        {
            // Calls the markup extension directly, with a null service provider, so localized text
            // can be produced outside XAML.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Returns a converter from the application resources
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private static IValueConverter GetConverter(string key)
        {
            // Looks the converter up in the current application's resources at construction time.
            return (IValueConverter)Application.Current.Resources[key];
        }

        /// <summary>
        /// (Event) Tap Event handler item to select
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ListSettingsItems_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            ListView listView = sender as ListView;

            // Clearing the selection removes the tap highlight and, through the two-way
            // SelectedItem binding, pushes null back to the view model.
            if (listView != null && listView.SelectedItem != null)
            {
                listViewItems.SelectedItem = null;
            }
        }


        /// <summary>
        /// Segmented SensorValue Event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SfSegmentedControl_SelectionChanged(object sender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs e)
        {

            // On every selection change, resets the height and overwrites the colors the bindings
            // last set with the application resource "BackgroundColor".
            SfSegmentedControl sfSegmentedControl = sender as SfSegmentedControl;
            sfSegmentedControl.SegmentHeight = 30;
            sfSegmentedControl.SelectionTextColor = (Color)Application.Current.Resources["BackgroundColor"];
            sfSegmentedControl.Color = (Color)Application.Current.Resources["BackgroundColor"];
        }
    }
}
