using System;
using System.Globalization;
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
        /// texts bind to the Title and Subtitle of the templated page's binding context; beside
        /// them its left image (LeftImageSource, shown when it has a SideMenuTapCommand), its
        /// right image (RightImageSource while IsRightActionImageVisible) and its text action
        /// (ActionTitle while IsRightActionMenuVisible), both running RightActionCommand.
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

            var texts = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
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
                texts.Children.Add(subTitle);
            }

            var left = Action(new Image { WidthRequest = 24 }, "SideMenuTapCommand");
            left.SetBinding(Image.SourceProperty, new TemplateBinding("BindingContext.LeftImageSource"));
            left.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BindingContext.SideMenuTapCommand", converter: HasValue.Instance) { FallbackValue = false });

            var actionTitle = Action(new Label { TextColor = ThemeManager.Current.NavToolBarTextColor, VerticalOptions = LayoutOptions.Center }, "RightActionCommand");
            actionTitle.SetBinding(Label.TextProperty, new TemplateBinding("BindingContext.ActionTitle"));
            actionTitle.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BindingContext.ActionTitle", converter: HasValue.Instance));
            var textAction = new ContentView { Content = actionTitle };
            textAction.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BindingContext.IsRightActionMenuVisible") { FallbackValue = false });

            var right = Action(new Image { WidthRequest = 24 }, "RightActionCommand");
            right.SetBinding(Image.SourceProperty, new TemplateBinding("BindingContext.RightImageSource"));
            right.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BindingContext.IsRightActionImageVisible") { FallbackValue = false });

            var bar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(15, 10),
                BackgroundColor = ThemeManager.Current.LannelorBackgroundColor,
                Children = { left, texts, textAction, right },
            };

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

        /// <summary>
        /// A tap on the view runs the binding context's command of that name.
        /// </summary>
        static T Action<T>(T view, string command) where T : View
        {
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new TemplateBinding("BindingContext." + command));
            view.GestureRecognizers.Add(tap);
            return view;
        }

        /// <summary>
        /// True for a value that is set (a text that is not empty).
        /// </summary>
        class HasValue : IValueConverter
        {
            public static readonly HasValue Instance = new HasValue();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
                => value is string text ? text.Length > 0 : value != null;

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
                => throw new NotSupportedException();
        }
    }
}
