using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// Menu row bound to a TextMenuItem: optional image, title, value at the right and an optional
    /// line under the row. The list that shows it runs the item's Command when it is selected.
    /// </summary>
    public class TextMenuCell : ViewCell
    {
        public TextMenuCell()
        {
            var image = new Image { WidthRequest = 24, HeightRequest = 24, VerticalOptions = LayoutOptions.Center };
            image.SetBinding(Image.SourceProperty, nameof(TextMenuItem.MenuImageSource));
            image.SetBinding(VisualElement.IsVisibleProperty, nameof(TextMenuItem.IsImageVisible));

            var title = new Label { FontSize = 16, VerticalOptions = LayoutOptions.Center };
            title.SetBinding(Label.TextProperty, nameof(TextMenuItem.Title));

            var value = new Label { FontSize = 14, TextColor = Color.Gray, VerticalOptions = LayoutOptions.Center };
            value.SetBinding(Label.TextProperty, nameof(TextMenuItem.Value));

            var border = new BoxView { HeightRequest = 1, Color = Color.LightGray };
            border.SetBinding(VisualElement.IsVisibleProperty, nameof(TextMenuItem.IsBorderVisible));

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(15, 12),
                Spacing = 10,
                Children = { image, title, new ContentView { HorizontalOptions = LayoutOptions.FillAndExpand }, value },
            };

            View = new StackLayout { Spacing = 0, Children = { row, border } };
        }
    }
}
