/*
 * Builds the row template for a sensor detail list and picks which view shows each sensor data
 * presenter. CreateDetailItemTemplate returns a factory that, for each cell, lays out a two-column
 * grid: title and value on the left, a localized select prompt with a chevron on the right.
 * Bindings resolve against each item's TitleText, TitleRowSpan and ValueText. Converters come from
 * FindResource, which checks this view's resources before the application's.
 * ViewSensorDataViewTemplateSelector maps the detail, graph and photo presenter types to their
 * views and treats anything else as a graph.
 */
using Core.DAL.SmartRock;
using Core.Utility.Custom;
using Core.Utility.Localization;
using SharedCode.UI.Scene.ViewSensorData.ViewModels;
using Syncfusion.Data;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ListView;
using Syncfusion.XForms.PopupLayout;

using Syncfusion.XForms.ParallaxView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using Syncfusion.SfGauge.XForms;

namespace SharedCode.UI.Scene.ViewSensorData.Templates
{
    public partial class SensorDataDetailViewv2 : ContentView
    {
        private DataTemplate CreateDetailItemTemplate()
        {
            // The lambda runs once for each cell the list creates, so every item gets its own grid
            // and labels rather than shared instances.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(5, 0, 5, 0),
                    RowSpacing = 5,
                    VerticalOptions = LayoutOptions.Center
                };
                // Column 0 sizes to the title or value text; column 1 is the only star column, so
                // its weight of 4 just makes it take all remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var titleLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // No row is set, so the title sits in row 0; a bound TitleRowSpan of 2 lets it
                // fill both rows.
                titleLabel.SetBinding(Grid.RowSpanProperty, "TitleRowSpan");
                Grid.SetColumn(titleLabel, 0);
                titleLabel.SetBinding(Label.TextProperty, "TitleText");
                grid.Children.Add(titleLabel);

                var selectStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };
                // The selector spans both rows so it stays vertically centred whether or not the
                // value line is shown.
                Grid.SetRowSpan(selectStack, 2);
                Grid.SetColumn(selectStack, 1);

                var selectLabel = new Label();
                // This label and valueLabel bind visibility to the same ValueText through two
                // different converters, so what each one shows depends on those converters'
                // results.
                selectLabel.SetBinding(VisualElement.IsVisibleProperty, "ValueText",
                    converter: (IValueConverter)FindResource("stringvaluetoboolConvert"));
                // The extension is called directly with no service provider, so the text is fixed
                // when the cell is built.
                selectLabel.Text = (string)new TranslateExtension { Text = "sensor_details_select" }.ProvideValue(null);
                selectLabel.TextColor = Color.Gray;
                selectLabel.VerticalOptions = LayoutOptions.Center;
                selectLabel.VerticalTextAlignment = TextAlignment.Center;
                selectStack.Children.Add(selectLabel);

                selectStack.Children.Add(new Image
                {
                    Source = "chevron",
                    VerticalOptions = LayoutOptions.Center
                });
                grid.Children.Add(selectStack);

                var valueLabel = new Label();
                Grid.SetRow(valueLabel, 1);
                Grid.SetColumn(valueLabel, 0);
                valueLabel.SetBinding(VisualElement.IsVisibleProperty, "ValueText",
                    converter: (IValueConverter)FindResource("stringvalueinversetoboolConvert"));
                valueLabel.SetBinding(Label.TextProperty, "ValueText");
                valueLabel.TextColor = Color.Green;
                grid.Children.Add(valueLabel);

                return new ViewCellTransparent { View = grid };
            });
        }

        /// <summary>
        /// Looks up this view's own Resources first and, on a miss, uses the application's
        /// dictionary with no further fallback.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }

    public class ViewSensorDataViewTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate SensorDetailViewTemplate;
        private readonly DataTemplate SensorGraphViewTemplate;
        private readonly DataTemplate SensorPhotoViewTemplate;

        /// <summary>
        /// Each view template is built once here and the same instance is returned for every
        /// matching item.
        /// </summary>
        public ViewSensorDataViewTemplateSelector()
        {
            SensorDetailViewTemplate = new DataTemplate(typeof(SensorDataDetailViewv2));
            SensorGraphViewTemplate = new DataTemplate(typeof(SensorDataGraphView));
            SensorPhotoViewTemplate = new DataTemplate(typeof(SensorDataPhotoView));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is SensorDataDetailPresenter)
            {
                return SensorDetailViewTemplate;
            }
            else if(item is SensorDataGraphPresenter)
            {
                return SensorGraphViewTemplate;
            }
            else if (item is SensorDataPhotoPresenter)
            {
                return SensorPhotoViewTemplate;
            }
            else
            {
                // Any other type, including a null item, falls through to the graph view.
                return SensorGraphViewTemplate;
            }
        }
    }
}
