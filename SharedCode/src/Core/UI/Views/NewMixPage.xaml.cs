using Core.UI.ViewModels;
using Core.Utility.Pages;
using CoreUtility = Core.Utility;
#if __IOS__
using System.Drawing;
#elif __ANDROID__
using View = Xamarin.Forms.View;
#endif
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Core.Utility.Custom;
using Core.Utility.Localization;
using Core.Utility.Popup;

namespace Core.UI.Views
{
    public partial class NewMixPage : ModalContentPage
    {
        View entrySelected;

        #region Constructors
        public NewMixPage()
        {
            InitializeComponent();
        }
        #endregion

        private void InitializeComponent()
        {
            lblmixIdTitle = new Label();
            entrymixName = new Entry();
            MaturityMethodSelectionTitle = new Label();
            maturitymethodpicker = new Picker();
            layoutTTF = new StackLayout();
            lblDatumTempTitle = new Label();
            entryDatumTemperature = new ExtendedEntry();
            layoutEA = new Grid();
            lblTTitle = new Label();
            lblSubScriptTitle = new Label();
            lblTUnits = new Label();
            lblQTitle = new Label();
            entryT = new ExtendedEntry();
            entryQ = new ExtendedEntry();
            maturitycalculationmethodpicker = new Picker();
            Option2Layout = new Grid();
            option1equationS = new Label();
            lblSubScriptEquationTitle = new Label();
            entryA = new ExtendedEntry();
            entryB = new ExtendedEntry();
            newmixoptionalsettingstitle = new Label();
            OptionalSettingsBorder = new BoxView();
            lblProducerTitle = new Label();
            entryProducerName = new Entry();
            lblPlantTitle = new Label();
            entryPlantName = new Entry();
            lblCountryTitle = new Label();
            entryCountryName = new Entry();
            lblStateTitle = new Label();
            entryStateName = new Entry();
            lblCityTitle = new Label();
            entryCityName = new Entry();
            lblCommentsTitle = new Label();
            entryCommentsName = new Entry();
            btnDone = new ExtendedButton();

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            RegisterName(nameScope, "lblmixIdTitle", lblmixIdTitle);
            RegisterName(nameScope, "entrymixName", entrymixName);
            RegisterName(nameScope, "MaturityMethodSelectionTitle", MaturityMethodSelectionTitle);
            RegisterName(nameScope, "maturitymethodpicker", maturitymethodpicker);
            RegisterName(nameScope, "layoutTTF", layoutTTF);
            RegisterName(nameScope, "lblDatumTempTitle", lblDatumTempTitle);
            RegisterName(nameScope, "entryDatumTemperature", entryDatumTemperature);
            RegisterName(nameScope, "layoutEA", layoutEA);
            RegisterName(nameScope, "lblTTitle", lblTTitle);
            RegisterName(nameScope, "lblSubScriptTitle", lblSubScriptTitle);
            RegisterName(nameScope, "lblTUnits", lblTUnits);
            RegisterName(nameScope, "lblQTitle", lblQTitle);
            RegisterName(nameScope, "entryT", entryT);
            RegisterName(nameScope, "entryQ", entryQ);
            RegisterName(nameScope, "maturitycalculationmethodpicker", maturitycalculationmethodpicker);
            RegisterName(nameScope, "Option2Layout", Option2Layout);
            RegisterName(nameScope, "option1equationS", option1equationS);
            RegisterName(nameScope, "lblSubScriptEquationTitle", lblSubScriptEquationTitle);
            RegisterName(nameScope, "entryA", entryA);
            RegisterName(nameScope, "entryB", entryB);
            RegisterName(nameScope, "newmixoptionalsettingstitle", newmixoptionalsettingstitle);
            RegisterName(nameScope, "OptionalSettingsBorder", OptionalSettingsBorder);
            RegisterName(nameScope, "lblProducerTitle", lblProducerTitle);
            RegisterName(nameScope, "entryProducerName", entryProducerName);
            RegisterName(nameScope, "lblPlantTitle", lblPlantTitle);
            RegisterName(nameScope, "entryPlantName", entryPlantName);
            RegisterName(nameScope, "lblCountryTitle", lblCountryTitle);
            RegisterName(nameScope, "entryCountryName", entryCountryName);
            RegisterName(nameScope, "lblStateTitle", lblStateTitle);
            RegisterName(nameScope, "entryStateName", entryStateName);
            RegisterName(nameScope, "lblCityTitle", lblCityTitle);
            RegisterName(nameScope, "entryCityName", entryCityName);
            RegisterName(nameScope, "lblCommentsTitle", lblCommentsTitle);
            RegisterName(nameScope, "entryCommentsName", entryCommentsName);
            RegisterName(nameScope, "btnDone", btnDone);

            this.SetBinding(Page.TitleProperty, "HeaderText");
            AutomationId = "view_addmix_page";

            var popupLayout = new PopupLayout();
            var pageLayout = new StackLayout();
            pageLayout.SetBinding(VisualElement.BackgroundColorProperty, "PageBackgroundColor");
            var scrollView = new ScrollView();
            var mainLayout = new StackLayout
            {
                Margin = new Thickness(10, 10, 10, 0),
                Spacing = 10,
                VerticalOptions = LayoutOptions.Start
            };

            // Mix name
            SetupTitleLabel(lblmixIdTitle);
            lblmixIdTitle.Text = Translate("new_mix_name");
            mainLayout.Children.Add(lblmixIdTitle);

            entrymixName.Margin = new Thickness(10, 3, 10, 0);
            entrymixName.AutomationId = "ttf_addmix_mixid";
            entrymixName.SetBinding(VisualElement.IsEnabledProperty, "IsEditable");
            entrymixName.Placeholder = Translate("new_mix_nameplaceholder");
            entrymixName.SetBinding(Entry.TextProperty, "Name", BindingMode.TwoWay);
            entrymixName.HeightRequest = PlatformValue(35d, 45d);
            mainLayout.Children.Add(entrymixName);

            // Maturity method
            SetupTitleLabel(MaturityMethodSelectionTitle);
            MaturityMethodSelectionTitle.Text = Translate("new_mix_select_mix");
            mainLayout.Children.Add(MaturityMethodSelectionTitle);

            var methodLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            var methodTap = new TapGestureRecognizer { CommandParameter = maturitymethodpicker };
            methodTap.SetBinding(TapGestureRecognizer.CommandProperty, "MaturityMethodChanged");
            methodLayout.GestureRecognizers.Add(methodTap);

            maturitymethodpicker.Margin = new Thickness(10, 0, 0, 0);
            maturitymethodpicker.AutomationId = "pck_maturitymethod";
            maturitymethodpicker.HorizontalOptions = LayoutOptions.FillAndExpand;
            maturitymethodpicker.SetBinding(VisualElement.IsEnabledProperty, "PickerEnabled");
            maturitymethodpicker.SetBinding(Picker.ItemsSourceProperty, "MaturityMethods");
            maturitymethodpicker.SetBinding(Picker.SelectedItemProperty, "SelectedMethodString");
            maturitymethodpicker.SetBinding(Picker.TextColorProperty, "TitleColor");
            methodLayout.Children.Add(maturitymethodpicker);
            methodLayout.Children.Add(CreateDropDownIcon());
            mainLayout.Children.Add(methodLayout);

            // Datum temperature
            layoutTTF.SetBinding(VisualElement.IsVisibleProperty, "IsDatumVisible");
            SetupTitleLabel(lblDatumTempTitle);
            lblDatumTempTitle.SetBinding(Label.TextProperty, "DatumTemperatureTitle");
            layoutTTF.Children.Add(lblDatumTempTitle);

            entryDatumTemperature.Margin = new Thickness(10, 0, 10, 0);
            entryDatumTemperature.AutomationId = "ttf_addmix_datum";
            entryDatumTemperature.SetBinding(VisualElement.IsEnabledProperty, "IsEditable");
            entryDatumTemperature.Keyboard = Keyboard.Numeric;
            entryDatumTemperature.Placeholder = Translate("new_mix_numeric_placeholder");
            entryDatumTemperature.SetBinding(Entry.TextProperty, "Datum", BindingMode.TwoWay);
            entryDatumTemperature.HeightRequest = PlatformValue(35d, 45d);
            layoutTTF.Children.Add(entryDatumTemperature);
            mainLayout.Children.Add(layoutTTF);

            // Reference temperature and activation energy
            layoutEA.SetBinding(VisualElement.IsVisibleProperty, "IsTQVisible");
            layoutEA.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) });
            layoutEA.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) });
            layoutEA.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            layoutEA.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });

            var tTitleLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            SetupTitleLabel(lblTTitle);
            lblTTitle.SetBinding(Label.TextProperty, "TTitle");
            tTitleLayout.Children.Add(lblTTitle);

            lblSubScriptTitle.Margin = new Thickness(-5, 15, 0, 0);
            lblSubScriptTitle.Text = "s";
            lblSubScriptTitle.SetBinding(Label.TextColorProperty, "TitleColor");
            tTitleLayout.Children.Add(lblSubScriptTitle);

            lblTUnits.Margin = new Thickness(-5, 10, 0, 0);
            lblTUnits.FontAttributes = FontAttributes.Bold;
            lblTUnits.SetBinding(Label.TextProperty, "TUnit");
            lblTUnits.SetBinding(Label.TextColorProperty, "TitleColor");
            tTitleLayout.Children.Add(lblTUnits);
            layoutEA.Children.Add(tTitleLayout, 0, 0);

            lblQTitle.Margin = new Thickness(0, 10, 0, 0);
            lblQTitle.FontAttributes = FontAttributes.Bold;
            lblQTitle.Text = Translate("new_mix_ttf_q_title");
            lblQTitle.SetBinding(Label.TextColorProperty, "TitleColor");
            layoutEA.Children.Add(lblQTitle, 1, 0);

            entryT.AutomationId = "ttf_addmix_ts";
            entryT.SetBinding(VisualElement.IsEnabledProperty, "IsEditable");
            entryT.SetValue(ExtendedEntry.IsNegativeSignVisibleProperty, false);
            entryT.Keyboard = Keyboard.Numeric;
            entryT.Placeholder = Translate("new_mix_numeric_placeholder");
            entryT.SetBinding(Entry.TextProperty, "T", BindingMode.TwoWay);
            entryT.Margin = PlatformValue(new Thickness(10, -5, 10, 0), new Thickness(10, -2, 10, 0));
            entryT.HeightRequest = PlatformValue(35d, 45d);
            layoutEA.Children.Add(entryT, 0, 1);

            entryQ.Margin = new Thickness(0, 0, 10, 0);
            entryQ.AutomationId = "ttf_addmix_q";
            entryQ.SetBinding(VisualElement.IsEnabledProperty, "IsEditable");
            entryQ.SetValue(ExtendedEntry.IsNegativeSignVisibleProperty, false);
            entryQ.Keyboard = Keyboard.Numeric;
            entryQ.Placeholder = Translate("new_mix_numeric_placeholder");
            entryQ.SetBinding(Entry.TextProperty, "Q", BindingMode.TwoWay);
            entryQ.HeightRequest = PlatformValue(35d, 45d);
            layoutEA.Children.Add(entryQ, 1, 1);
            mainLayout.Children.Add(layoutEA);

            // Maturity calculation
            var calculationLayout = new StackLayout();
            calculationLayout.SetBinding(VisualElement.IsVisibleProperty, "IsMaturityCalculationVisible");

            var optionsLabel = new Label
            {
                Margin = new Thickness(10, 10, 0, 0),
                Text = Translate("new_mix_options_text")
            };
            optionsLabel.SetBinding(Label.TextColorProperty, "TitleColor");
            calculationLayout.Children.Add(optionsLabel);

            var calculationMethodLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            var calculationMethodTap = new TapGestureRecognizer { CommandParameter = maturitycalculationmethodpicker };
            calculationMethodTap.SetBinding(TapGestureRecognizer.CommandProperty, "MaturityCalculationMethodChanged");
            calculationMethodLayout.GestureRecognizers.Add(calculationMethodTap);

            maturitycalculationmethodpicker.Margin = new Thickness(10, 0, 0, 0);
            maturitycalculationmethodpicker.AutomationId = "pck_maturitycalculationmethod";
            maturitycalculationmethodpicker.HorizontalOptions = LayoutOptions.FillAndExpand;
            maturitycalculationmethodpicker.SetBinding(VisualElement.IsEnabledProperty, "IsEditable");
            maturitycalculationmethodpicker.SetBinding(Picker.ItemsSourceProperty, "MaturityCalculationMethods");
            maturitycalculationmethodpicker.SetBinding(Picker.SelectedItemProperty, "SelectedCalculationMethodString");
            maturitycalculationmethodpicker.SetBinding(Picker.TextColorProperty, "TitleColor");
            calculationMethodLayout.Children.Add(maturitycalculationmethodpicker);
            calculationMethodLayout.Children.Add(CreateDropDownIcon());
            calculationLayout.Children.Add(calculationMethodLayout);

            // Calibration data points
            var option1Layout = new StackLayout { Margin = new Thickness(10, 0) };
            option1Layout.SetBinding(VisualElement.IsVisibleProperty, "IsOption1Active");

            var columnTitlesLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            columnTitlesLayout.Children.Add(CreateColumnTitle("Title1"));
            columnTitlesLayout.Children.Add(CreateColumnTitle("Title2"));
            option1Layout.Children.Add(columnTitlesLayout);

            var separator = new BoxView { HeightRequest = 1 };
            separator.SetBinding(VisualElement.BackgroundColorProperty, "TitleColor");
            option1Layout.Children.Add(separator);

            var calibrationRepeater = new Repeater { Margin = new Thickness(0, 0, 0, 10) };
            calibrationRepeater.SetBinding(VisualElement.IsEnabledProperty, "IsEditable");
            calibrationRepeater.SetBinding(Repeater.ItemsSourceProperty, "AllItems");
            var itemTemplate = new DataTemplate();
            var itemTemplateLoader = new CalibrationItemTemplate
            {
                parentValues = new object[] { itemTemplate, calibrationRepeater, option1Layout, calculationLayout, mainLayout, scrollView, pageLayout, popupLayout, this },
                root = this
            };
            ((IDataTemplate)itemTemplate).LoadTemplate = itemTemplateLoader.LoadDataTemplate;
            calibrationRepeater.SetValue(Repeater.ItemTemplateProperty, itemTemplate);
            option1Layout.Children.Add(calibrationRepeater);

            var addDataPointButton = new Button { AutomationId = "btn_addmix_adddatapoint" };
            addDataPointButton.SetBinding(VisualElement.BackgroundColorProperty, "AddButtonBackgroundColor");
            addDataPointButton.SetBinding(Button.CommandProperty, "AddMixCalibration");
            addDataPointButton.SetBinding(VisualElement.IsEnabledProperty, "IsEditable");
            addDataPointButton.Text = Translate("new_mix_add");
            addDataPointButton.TextColor = Xamarin.Forms.Color.White;
            option1Layout.Children.Add(addDataPointButton);
            calculationLayout.Children.Add(option1Layout);

            // Equation constants
            Option2Layout.Padding = new Thickness(10, 0, 10, 0);
            Option2Layout.HorizontalOptions = LayoutOptions.FillAndExpand;
            Option2Layout.SetBinding(VisualElement.OpacityProperty, "Option2Opacity");
            Option2Layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Option2Layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            Option2Layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Option2Layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Option2Layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            Option2Layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Option2Layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            Option2Layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var aTitle = new Label { HorizontalOptions = LayoutOptions.Center, Text = "a" };
            aTitle.SetBinding(Label.TextColorProperty, "TitleColor");
            Option2Layout.Children.Add(aTitle, 2, 0);

            var bTitle = new Label { HorizontalOptions = LayoutOptions.Center, Text = "b" };
            bTitle.SetBinding(Label.TextColorProperty, "TitleColor");
            Option2Layout.Children.Add(bTitle, 4, 0);

            var equationLeftLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };
            option1equationS.FontAttributes = FontAttributes.Bold;
            option1equationS.Text = "S";
            option1equationS.SetBinding(Label.TextColorProperty, "TitleColor");
            equationLeftLayout.Children.Add(option1equationS);

            lblSubScriptEquationTitle.Margin = new Thickness(-5, 8, 0, 0);
            lblSubScriptEquationTitle.FontAttributes = FontAttributes.Bold;
            lblSubScriptEquationTitle.Text = "m";
            lblSubScriptEquationTitle.SetBinding(Label.TextColorProperty, "TitleColor");
            equationLeftLayout.Children.Add(lblSubScriptEquationTitle);
            Option2Layout.Children.Add(equationLeftLayout, 0, 1);

            var equalsLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                Text = " = ",
                VerticalOptions = LayoutOptions.Center
            };
            equalsLabel.SetBinding(Label.TextColorProperty, "TitleColor");
            Option2Layout.Children.Add(equalsLabel, 1, 1);

            SetupConstantEntry(entryA, "ttf_addmix_a", "IsAEnabled", "a", "A");
            Option2Layout.Children.Add(entryA, 2, 1);

            Option2Layout.Children.Add(CreateEquationLabel("+"), 3, 1);

            SetupConstantEntry(entryB, "ttf_addmix_b", "IsBEnabled", "b", "B");
            Option2Layout.Children.Add(entryB, 4, 1);

            Option2Layout.Children.Add(CreateEquationLabel("log(m)"), 5, 1);
            calculationLayout.Children.Add(Option2Layout);
            mainLayout.Children.Add(calculationLayout);

            // Optional settings header
            var optionalHeader = new Grid { Margin = new Thickness(0, 15, 0, 0) };
            optionalHeader.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            optionalHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });
            optionalHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            var optionalTap = new TapGestureRecognizer();
            optionalTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenOptionalSettings");
            optionalHeader.GestureRecognizers.Add(optionalTap);

            newmixoptionalsettingstitle.Margin = new Thickness(15, 0, 0, 0);
            newmixoptionalsettingstitle.FontAttributes = FontAttributes.Bold;
            newmixoptionalsettingstitle.Text = Translate("all_optional_setting");
            newmixoptionalsettingstitle.SetBinding(Label.TextColorProperty, "TitleColor");
            optionalHeader.Children.Add(newmixoptionalsettingstitle, 0, 0);

            var optionalIcon = new Image
            {
                Margin = new Thickness(0, 0, 10, 0),
                AutomationId = "btn_addmix_optionalSettings",
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 20
            };
            optionalIcon.SetBinding(Image.SourceProperty, "OptionalSettingsIcon");
            optionalHeader.Children.Add(optionalIcon, 1, 0);
            mainLayout.Children.Add(optionalHeader);

            OptionalSettingsBorder.Margin = new Thickness(5, -2, 5, 0);
            OptionalSettingsBorder.SetBinding(VisualElement.BackgroundColorProperty, "TitleColor");
            OptionalSettingsBorder.HeightRequest = 2;
            OptionalSettingsBorder.VerticalOptions = LayoutOptions.Center;
            OptionalSettingsBorder.WidthRequest = 500;
            mainLayout.Children.Add(OptionalSettingsBorder);

            // Optional settings
            var optionalLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            optionalLayout.SetBinding(VisualElement.IsVisibleProperty, "IsOptionalSettingsVisible");

            AddOptionalField(optionalLayout, lblProducerTitle, entryProducerName, "new_mix_producer_title", "ttf_addmix_producer", "Producer");
            AddOptionalField(optionalLayout, lblPlantTitle, entryPlantName, "new_mix_plant_title", "ttf_addmix_plant", "Plant");
            AddOptionalField(optionalLayout, lblCountryTitle, entryCountryName, "new_mix_country_title", "ttf_addmix_country", "Country");
            AddOptionalField(optionalLayout, lblStateTitle, entryStateName, "new_mix_state_province_title", "ttf_addmix_state", "State");
            AddOptionalField(optionalLayout, lblCityTitle, entryCityName, "new_mix_city_title", "ttf_addmix_city", "City");
            AddOptionalField(optionalLayout, lblCommentsTitle, entryCommentsName, "all_comments", "ttf_addmix_comment", "Comments");
            mainLayout.Children.Add(optionalLayout);

            scrollView.Content = mainLayout;
            pageLayout.Children.Add(scrollView);

            // Bottom button
            var bottomLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            btnDone.AutomationId = "btn_addmix_done";
            btnDone.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");
            btnDone.SetBinding(Button.CommandProperty, "BottomButtonCommand");
            btnDone.HorizontalOptions = LayoutOptions.FillAndExpand;
            btnDone.SetBinding(VisualElement.IsEnabledProperty, "IsSaveButtonEnabled");
            btnDone.Style = (Style)Application.Current.Resources["buttonStyle"];
            btnDone.SetBinding(Button.TextProperty, "ButtonText");
            btnDone.SetBinding(Button.TextColorProperty, "TextColor");
            bottomLayout.Children.Add(btnDone);
            pageLayout.Children.Add(bottomLayout);

            popupLayout.SetValue(PopupLayout.ContentProperty, pageLayout);
            Content = popupLayout;
        }

        static void RegisterName(INameScope nameScope, string name, Element element)
        {
            nameScope.RegisterName(name, element);
            if (element.StyleId == null)
            {
                element.StyleId = name;
            }
        }

        static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        static T PlatformValue<T>(T iOSValue, T androidValue)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                return iOSValue;
            }
            if (Device.RuntimePlatform == Device.Android)
            {
                return androidValue;
            }
            return default(T);
        }

        static void SetupTitleLabel(Label label)
        {
            label.Margin = new Thickness(15, 10, 0, 0);
            label.FontAttributes = FontAttributes.Bold;
            label.SetBinding(Label.TextColorProperty, "TitleColor");
        }

        static Image CreateDropDownIcon()
        {
            return new Image
            {
                Margin = new Thickness(0, 0, 10, 0),
                Source = ImageSource.FromFile("all_arrowdropdownblackicon")
            };
        }

        static Label CreateColumnTitle(string textPath)
        {
            var label = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            label.SetBinding(Label.TextProperty, textPath);
            label.SetBinding(Label.TextColorProperty, "TitleColor");
            return label;
        }

        static Label CreateEquationLabel(string text)
        {
            var label = new Label
            {
                FontAttributes = FontAttributes.Bold,
                Text = text,
                VerticalOptions = LayoutOptions.Center
            };
            label.SetBinding(VisualElement.OpacityProperty, "Option2Opacity");
            label.SetBinding(Label.TextColorProperty, "TitleColor");
            return label;
        }

        static void SetupConstantEntry(Entry entry, string automationId, string enabledPath, string placeholder, string textPath)
        {
            entry.AutomationId = automationId;
            entry.FontAttributes = FontAttributes.Bold;
            entry.HorizontalOptions = LayoutOptions.FillAndExpand;
            entry.HorizontalTextAlignment = TextAlignment.Center;
            entry.SetBinding(VisualElement.IsEnabledProperty, enabledPath);
            entry.Keyboard = Keyboard.Numeric;
            entry.Placeholder = placeholder;
            entry.SetBinding(Entry.TextProperty, textPath, BindingMode.TwoWay);
            entry.HeightRequest = PlatformValue(35d, 45d);
        }

        static void AddOptionalField(StackLayout layout, Label title, Entry entry, string titleKey, string automationId, string textPath)
        {
            SetupTitleLabel(title);
            title.Text = Translate(titleKey);
            layout.Children.Add(title);

            entry.Margin = new Thickness(10, 5, 10, 0);
            entry.AutomationId = automationId;
            entry.SetBinding(VisualElement.IsEnabledProperty, "IsEditable");
            entry.Placeholder = Translate(titleKey);
            entry.SetBinding(Entry.TextProperty, textPath, BindingMode.TwoWay);
            entry.HeightRequest = PlatformValue(35d, 45d);
            layout.Children.Add(entry);
        }
    }
}
