/*
 * Base for the form rows. It builds a two-column Grid whose first row holds an optional icon and
 * the title, and a subclass places its own control in the second row through AddContent. All
 * bindings use the cell itself as source: a page sets Title, TitleTextColor, IconSource and the
 * subclass properties on the cell, and the cell pushes them into its inner views. Row and
 * TitleLabel are exposed so subclasses can adjust layout and title styling.
 */
using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// Base of the form cells: a row with an optional icon and a title, plus the cell's own
    /// content. CellAutomationId names the row for UI tests.
    /// </summary>
    public abstract class FormCell : ViewCell
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(FormCell), default(string));

        public static readonly BindableProperty TitleTextColorProperty =
            BindableProperty.Create(nameof(TitleTextColor), typeof(Color), typeof(FormCell), Color.Black);

        public static readonly BindableProperty IconSourceProperty =
            BindableProperty.Create(nameof(IconSource), typeof(ImageSource), typeof(FormCell), default(ImageSource));

        /// <summary>
        /// The change handler copies the value onto the inner Grid only while that Grid still has
        /// no AutomationId. The first non-null value wins and later changes are ignored.
        /// </summary>
        public static readonly BindableProperty CellAutomationIdProperty =
            BindableProperty.Create(nameof(CellAutomationId), typeof(string), typeof(FormCell), default(string),
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    // Forms lets an element's AutomationId be set only once.
                    var row = ((FormCell)bindable).Row;
                    if (row.AutomationId == null)
                    {
                        row.AutomationId = (string)newValue;
                    }
                });

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public Color TitleTextColor
        {
            get => (Color)GetValue(TitleTextColorProperty);
            set => SetValue(TitleTextColorProperty, value);
        }

        public ImageSource IconSource
        {
            get => (ImageSource)GetValue(IconSourceProperty);
            set => SetValue(IconSourceProperty, value);
        }

        public string CellAutomationId
        {
            get => (string)GetValue(CellAutomationIdProperty);
            set => SetValue(CellAutomationIdProperty, value);
        }

        protected Grid Row { get; }

        protected Label TitleLabel { get; }

        protected FormCell()
        {
            var icon = new Image { WidthRequest = 24, HeightRequest = 24, VerticalOptions = LayoutOptions.Center };
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(IconSource), source: this));
            // The icon is hidden whenever IconSource is null, so rows without an icon leave the
            // auto-width first column empty.
            icon.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(IconSource), source: this, converter: new IsNotNullConverter()));

            TitleLabel = new Label { VerticalOptions = LayoutOptions.Center };
            TitleLabel.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            TitleLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(TitleTextColor), source: this));

            // Column 0 sizes to the icon and column 1 takes the remaining width. Grid rows appear
            // as children are added: row 0 for the title line, row 1 for AddContent.
            Row = new Grid
            {
                Padding = new Thickness(15, 8),
                ColumnSpacing = 10,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                },
            };
            Row.Children.Add(icon, 0, 0);
            Row.Children.Add(TitleLabel, 1, 0);
            View = Row;
        }

        /// <summary>
        /// Adds the cell's own content under the title.
        /// </summary>
        protected void AddContent(View content)
        {
            // Column 1, row 1 sits directly under the title and leaves the icon column free. Each
            // subclass shown calls this once, from its constructor.
            Row.Children.Add(content, 1, 1);
        }

        class IsNotNullConverter : IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => value != null;

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new System.NotSupportedException();
        }
    }
}
