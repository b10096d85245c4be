/*
 * Same pattern as the two-image row, minus the left image. Title and formatted Subtitle stack in
 * the wide column and RightImage sits in an auto-width column, all bound by path to the row item.
 * A tap on the right image finds the nearest ancestor whose binding context is an
 * IGridCellWithRightImageHost and hands it this row's item.
 */
using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// List row bound to a cell model: Title, Subtitle and RightImage (e.g. a check mark). Tapping
    /// the right image tells the list's binding context (an IGridCellWithRightImageHost) which row
    /// it was.
    /// </summary>
    public class GridCellWithRightImageAndTwoTitles : ViewCell
    {
        public GridCellWithRightImageAndTwoTitles()
        {
            var title = new Label { FontAttributes = FontAttributes.Bold, FontSize = 16 };
            title.SetBinding(Label.TextProperty, "Title");

            var subtitle = new Label { FontSize = 14, TextColor = Color.Gray };
            subtitle.SetBinding(Label.FormattedTextProperty, "Subtitle");

            var rightImage = new Image { WidthRequest = 30, HeightRequest = 30, VerticalOptions = LayoutOptions.Center };
            rightImage.SetBinding(Image.SourceProperty, "RightImage");
            var rightTap = new TapGestureRecognizer();
            // Sends the row item; if no ancestor host exists, the null-conditional call does
            // nothing.
            rightTap.Tapped += (sender, e) => GetHost()?.OnRightImageTapped(BindingContext);
            rightImage.GestureRecognizers.Add(rightTap);

            var grid = new Grid
            {
                Padding = new Thickness(15, 10),
                ColumnSpacing = 10,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
            };
            grid.Children.Add(new StackLayout { Spacing = 2, VerticalOptions = LayoutOptions.Center, Children = { title, subtitle } }, 0, 0);
            grid.Children.Add(rightImage, 1, 0);
            View = grid;
        }

        /// <summary>
        /// The walk begins at Parent because the cell's own context is the row item. It returns the
        /// nearest matching ancestor context, or null.
        /// </summary>
        IGridCellWithRightImageHost GetHost()
        {
            Element element = Parent;
            while (element != null)
            {
                if (element.BindingContext is IGridCellWithRightImageHost host)
                {
                    return host;
                }
                element = element.Parent;
            }
            return null;
        }
    }
}
