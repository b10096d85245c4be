/*
 * A list row template that takes its whole look from the row item through path bindings: left
 * image and its aspect, bold title, gray formatted subtitle, right image and visibility. A tap on
 * the right image walks up the parent chain. It finds the first element whose binding context
 * implements IGridCellWithLeftRightImagesAndTwoTitlesItemHost and passes it the tapped row's item.
 */
using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// List row bound to a cell model: LeftImage (shown with AspectRatio), Title, Subtitle (a
    /// FormattedString) and RightImage. Tapping the right image tells the list's binding context
    /// (an IGridCellWithLeftRightImagesAndTwoTitlesItemHost) which row it was. IsVisible hides the
    /// row's content.
    /// </summary>
    public class GridCellWithLeftRightImagesAndTwoTitles : ViewCell
    {
        public GridCellWithLeftRightImagesAndTwoTitles()
        {
            var leftImage = new Image { WidthRequest = 40, HeightRequest = 40, VerticalOptions = LayoutOptions.Center };
            leftImage.SetBinding(Image.SourceProperty, "LeftImage");
            leftImage.SetBinding(Image.AspectProperty, "AspectRatio");

            var title = new Label { FontAttributes = FontAttributes.Bold, FontSize = 16 };
            title.SetBinding(Label.TextProperty, "Title");

            var subtitle = new Label { FontSize = 14, TextColor = Color.Gray };
            subtitle.SetBinding(Label.FormattedTextProperty, "Subtitle");

            var rightImage = new Image { WidthRequest = 30, HeightRequest = 30, VerticalOptions = LayoutOptions.Center };
            rightImage.SetBinding(Image.SourceProperty, "RightImage");
            var rightTap = new TapGestureRecognizer();
            // Passes the cell's BindingContext, which is the row item, so the host learns which
            // row was tapped. When no host is found, the null-conditional call does nothing.
            rightTap.Tapped += (sender, e) => GetHost()?.OnRightImageTapped(BindingContext);
            rightImage.GestureRecognizers.Add(rightTap);

            var grid = new Grid
            {
                Padding = new Thickness(15, 10),
                ColumnSpacing = 10,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
            };
            // Binds the Grid's visibility, not the cell's, so the cell stays in the list while
            // only its content is hidden.
            grid.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
            grid.Children.Add(leftImage, 0, 0);
            grid.Children.Add(new StackLayout { Spacing = 2, VerticalOptions = LayoutOptions.Center, Children = { title, subtitle } }, 1, 0);
            grid.Children.Add(rightImage, 2, 0);
            View = grid;
        }

        /// <summary>
        /// Starts at Parent rather than the cell, because the cell's own BindingContext is the row
        /// item. The first ancestor with a matching context wins, and null comes back when the
        /// chain ends without one.
        /// </summary>
        IGridCellWithLeftRightImagesAndTwoTitlesItemHost GetHost()
        {
            Element element = Parent;
            while (element != null)
            {
                if (element.BindingContext is IGridCellWithLeftRightImagesAndTwoTitlesItemHost host)
                {
                    return host;
                }
                element = element.Parent;
            }
            return null;
        }
    }
}
