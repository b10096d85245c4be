/*
 * Builds a chart page that hands its XAML-created chart, threshold strip line and Y axis to the
 * presenter's shared graph model, and supplies a factory for chart tooltip templates. The
 * constructor stores the presenter and copies those controls into `GraphItems`, so any code
 * holding that model can reach the live chart controls.
 */
using Core.Utility;
using Core.Utility.Chart;
using System.Collections.Generic;
using Syncfusion.SfChart.XForms;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.SfAutoComplete.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Core.Utility.Services;

namespace SharedCode.UI.Scene.DisplayGradientGraph.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DifferentialPage : ContentPage
    {
        DisplayGradientGraphPresenter Presenter { get; set; }
        public DisplayGradientGraphModel GraphItems { get; set; }

        public DifferentialPage(DisplayGradientGraphPresenter bindingContext)
        {
            // Must run first: `Chart`, `ThresholdStripLine` and `yAxis` are created by loading the
            // XAML, so reading them earlier would store nulls in the model.
            InitializeComponent();
            Presenter = bindingContext;

            // The page's `GraphItems` and the presenter's point to the same model object.
            GraphItems = Presenter.GraphItems;
            Presenter.GraphItems.DifferentialSfChart = Chart;
            Presenter.GraphItems.ThresholdStripLine = ThresholdStripLine;
            Presenter.GraphItems.DifferentialYAxis = yAxis;
        }

        public static DataTemplate GenerateToolTipTemplate(Color? tootlTipLabelColor, List<ChartDataModel> dataModelList)
        {
            // The factory runs each time a tooltip view is needed, so every tooltip gets fresh
            // controls; a null colour falls back to `default(Color)`.
            var template = new DataTemplate(() =>
            {
                StackLayout mainStack = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                Label dateLabel = new Label()
                {
                    FontSize = 12,
                    TextColor = tootlTipLabelColor ?? default
                };

                // Shows the point's X value as month abbreviation, day and 12-hour time with
                // AM/PM.
                dateLabel.SetBinding(Label.TextProperty, new Binding("XValue", stringFormat: "{0:MMM dd hh:mm tt}"));
                mainStack.Children.Add(dateLabel);

                StackLayout contentStack = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Localized title plus a colon, with 10 units of right padding separating it from
                // the value.
                Label customerTitle = new Label()
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    Text = StringService.GetLocalizedString("all_temperature_capital") + ":",
                    TextColor = tootlTipLabelColor ?? default,
                    Padding = new Thickness(0, 0, 10, 0)
                };

                Label revenueLabel = new Label()
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12
                };

                Label unitLabel = new Label()
                {
                    FontSize = 12,
                    TextColor = tootlTipLabelColor ?? default
                };

                unitLabel.SetBinding(Label.TextProperty, new Binding("Unit"));
                revenueLabel.TextColor = tootlTipLabelColor ?? default;
                // `F1` keeps one decimal, so a Y value of 21.456 shows as "21.5".
                revenueLabel.SetBinding(Label.TextProperty, new Binding("YValue", stringFormat: "{0:F1}"));

                contentStack.Children.Add(customerTitle);
                contentStack.Children.Add(revenueLabel);

                contentStack.Children.Add(unitLabel);
                // The final layout is the date line above a single row of title, value and unit.
                mainStack.Children.Add(contentStack);

                return mainStack;
            });

            return template;
        }
    }
}
