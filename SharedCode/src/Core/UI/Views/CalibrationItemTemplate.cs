using Core.UI.Models;
using Core.Utility.Custom;
using Xamarin.Forms;

namespace Core.UI.Views
{
    /// <summary>
    /// Builds the row of one calibration point on the mix page: maturity and strength entries and
    /// a delete image that hands the row to the page's view model.
    /// </summary>
    public class CalibrationItemTemplate
    {
        /// <summary>
        /// The template and the layouts above the rows, from the template to the page.
        /// </summary>
        public object[] parentValues;

        /// <summary>
        /// The page whose binding context receives the delete taps.
        /// </summary>
        public NewMixPage root;

        public object LoadDataTemplate()
        {
            var grid = new Grid
            {
                Padding = new Thickness(0, 5),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var maturity = new Entry
            {
                Keyboard = Keyboard.Numeric,
                HorizontalTextAlignment = TextAlignment.Center,
                AutomationId = "ttf_addmix_maturity"
            };
            maturity.SetBinding(Entry.TextProperty, nameof(ConcreteMixCalibrationCell.MaturityText), BindingMode.TwoWay);
            grid.Children.Add(maturity, 0, 0);

            var strength = new Entry
            {
                Keyboard = Keyboard.Numeric,
                HorizontalTextAlignment = TextAlignment.Center,
                AutomationId = "ttf_addmix_strength"
            };
            strength.SetBinding(Entry.TextProperty, nameof(ConcreteMixCalibrationCell.StrengthText), BindingMode.TwoWay);
            grid.Children.Add(strength, 1, 0);

            var delete = new ImageButton
            {
                Source = "all_deletegreyicon.png",
                BackgroundColor = Color.Transparent,
                WidthRequest = 30,
                HeightRequest = 30,
                AutomationId = "btn_addmix_deletepoint"
            };
            delete.Clicked += (sender, e) =>
            {
                if (root?.BindingContext is IGridCellWithRightImageHost host)
                {
                    host.OnRightImageTapped(delete.BindingContext);
                }
            };
            grid.Children.Add(delete, 2, 0);

            return grid;
        }
    }
}
