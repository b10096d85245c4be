// Stand-in for the Syncfusion SfPopupLayout control: the popup itself, built from its header
// title, ContentTemplate and FooterTemplate when shown.
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    /// <summary>
    /// The header, body and footer are built as plain views each time Build runs. The close button
    /// is a plain Button with the text X wired to the owner's Dismiss, where the control draws a
    /// close icon. The body always has a white background.
    /// </summary>
    public class PopupView : ContentView
    {
        public static readonly BindableProperty HeaderTitleProperty = BindableProperty.Create(nameof(HeaderTitle), typeof(string), typeof(PopupView));
        public static readonly BindableProperty ShowHeaderProperty = BindableProperty.Create(nameof(ShowHeader), typeof(bool), typeof(PopupView), true);
        public static readonly BindableProperty ShowFooterProperty = BindableProperty.Create(nameof(ShowFooter), typeof(bool), typeof(PopupView), true);
        public static readonly BindableProperty ShowCloseButtonProperty = BindableProperty.Create(nameof(ShowCloseButton), typeof(bool), typeof(PopupView), true);
        public static readonly BindableProperty FooterHeightProperty = BindableProperty.Create(nameof(FooterHeight), typeof(double), typeof(PopupView), -1d);
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(PopupView));
        public static readonly BindableProperty FooterTemplateProperty = BindableProperty.Create(nameof(FooterTemplate), typeof(DataTemplate), typeof(PopupView));
        public static readonly BindableProperty PopupStyleProperty = BindableProperty.Create(nameof(PopupStyle), typeof(PopupStyle), typeof(PopupView),
            defaultValueCreator: b => new PopupStyle());

        public string HeaderTitle { get => (string)GetValue(HeaderTitleProperty); set => SetValue(HeaderTitleProperty, value); }
        public bool ShowHeader { get => (bool)GetValue(ShowHeaderProperty); set => SetValue(ShowHeaderProperty, value); }
        public bool ShowFooter { get => (bool)GetValue(ShowFooterProperty); set => SetValue(ShowFooterProperty, value); }
        public bool ShowCloseButton { get => (bool)GetValue(ShowCloseButtonProperty); set => SetValue(ShowCloseButtonProperty, value); }
        public double FooterHeight { get => (double)GetValue(FooterHeightProperty); set => SetValue(FooterHeightProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
        public DataTemplate FooterTemplate { get => (DataTemplate)GetValue(FooterTemplateProperty); set => SetValue(FooterTemplateProperty, value); }
        public PopupStyle PopupStyle { get => (PopupStyle)GetValue(PopupStyleProperty); set => SetValue(PopupStyleProperty, value); }

        /// <summary>Lays out header, content and footer for the layout that shows this popup.</summary>
        internal void Build(SfPopupLayout owner)
        {
            var style = PopupStyle ?? new PopupStyle();
            var stack = new StackLayout { Spacing = 0, BackgroundColor = Color.White };
            if (ShowHeader)
            {
                var header = new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = style.HeaderBackgroundColor };
                header.Children.Add(new Label
                {
                    Text = HeaderTitle,
                    FontAttributes = style.HeaderFontAttribute,
                    HorizontalTextAlignment = style.HeaderTextAlignment,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });
                if (ShowCloseButton)
                    header.Children.Add(new Button { Text = "X", Command = new Command(owner.Dismiss) });
                stack.Children.Add(header);
            }
            if (ContentTemplate?.CreateContent() is View content)
                stack.Children.Add(content);
            if (ShowFooter && FooterTemplate?.CreateContent() is View footer)
            {
                if (FooterHeight > 0)
                    footer.HeightRequest = FooterHeight;
                stack.Children.Add(footer);
            }
            Content = stack;
        }
    }

    public class PopupStyle : BindableObject
    {
        /// <summary>
        /// CornerRadius is stored, but nothing here reads it, so the corners stay square, whereas
        /// the control rounds the popup by this radius.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(PopupStyle), 0d);
        public static readonly BindableProperty HeaderBackgroundColorProperty = BindableProperty.Create(nameof(HeaderBackgroundColor), typeof(Color), typeof(PopupStyle), Color.White);
        public static readonly BindableProperty HeaderFontAttributeProperty = BindableProperty.Create(nameof(HeaderFontAttribute), typeof(FontAttributes), typeof(PopupStyle), FontAttributes.None);
        public static readonly BindableProperty HeaderTextAlignmentProperty = BindableProperty.Create(nameof(HeaderTextAlignment), typeof(TextAlignment), typeof(PopupStyle), TextAlignment.Start);

        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Color HeaderBackgroundColor { get => (Color)GetValue(HeaderBackgroundColorProperty); set => SetValue(HeaderBackgroundColorProperty, value); }
        public FontAttributes HeaderFontAttribute { get => (FontAttributes)GetValue(HeaderFontAttributeProperty); set => SetValue(HeaderFontAttributeProperty, value); }
        public TextAlignment HeaderTextAlignment { get => (TextAlignment)GetValue(HeaderTextAlignmentProperty); set => SetValue(HeaderTextAlignmentProperty, value); }
    }
}
