using Xamarin.Forms;

namespace Core.Utility.ResourceDictionaries
{
    /// <summary>
    /// Page template for screens shown before login: a bar with the title of the page's binding
    /// context (its presenter or view model) above the page content.
    /// </summary>
    public class AnonymousNavBar : ControlTemplate
    {
        public AnonymousNavBar() : base(() => NavBarLayout.Create(false))
        {
        }
    }

    /// <summary>
    /// Page template for screens of a logged-in user: like AnonymousNavBar, with a subtitle row
    /// under the title bound to the binding context's Subtitle (empty when it has none).
    /// </summary>
    public class LoggedInNavBar : ControlTemplate
    {
        public LoggedInNavBar() : base(() => NavBarLayout.Create(true))
        {
        }
    }

    static class NavBarLayout
    {
        /// <summary>
        /// Title (and subtitle) bar in the theme colours, with the page content below it. The
        /// texts bind to the Title and Subtitle of the templated page's binding context.
        /// </summary>
        internal static View Create(bool showSubTitle)
        {
            var title = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                TextColor = ThemeManager.Current.NavToolBarTextColor,
            };
            title.SetBinding(Label.TextProperty, new TemplateBinding("BindingContext.Title"));

            var bar = new StackLayout
            {
                Padding = new Thickness(15, 10),
                BackgroundColor = ThemeManager.Current.LannelorBackgroundColor,
                Children = { title },
            };

            if (showSubTitle)
            {
                var subTitle = new Label
                {
                    FontSize = 13,
                    TextColor = ThemeManager.Current.NavToolBarTextColor,
                };
                subTitle.SetBinding(Label.TextProperty, new TemplateBinding("BindingContext.Subtitle"));
                bar.Children.Add(subTitle);
            }

            return new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    bar,
                    new ContentPresenter { VerticalOptions = LayoutOptions.FillAndExpand },
                },
            };
        }
    }
}
