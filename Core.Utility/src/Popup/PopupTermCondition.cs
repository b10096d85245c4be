/*
 * Builds the content of a popup dialog and hands it, with the host page and the height, to
 * PopupDialog's constructor. The content is an underlined blue label above an accept button, in a
 * white, padded stack. Its binding context is the host page's binding context, so the label tap
 * and the button run the commands found by name on that object.
 */
using Xamarin.Forms;

namespace Core.Utility.Popup
{
    /// <summary>
    /// The terms and conditions popup of the welcome screen. It is bound to the page's view
    /// model: the link runs OpenTermsAndConditions and the accept button CommandAccept.
    /// </summary>
    public class PopupTermCondition : PopupDialog
    {
        public PopupTermCondition(ContentPage hostPage, int contentViewHeight)
            : base(hostPage, CreateContent(hostPage.BindingContext), contentViewHeight)
        {
        }

        /// <summary>
        /// Static because it runs inside the base constructor call, before the instance exists; the
        /// host page's BindingContext is read once at that moment, so a later change of the page's
        /// context does not reach the popup.
        /// </summary>
        static ContentView CreateContent(object viewModel)
        {
            var text = new Label
            {
                Text = StringService.GetLocalizedString("terms_and_conditions_text"),
                TextColor = Color.Blue,
                TextDecorations = TextDecorations.Underline,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            var openTerms = new TapGestureRecognizer();
            // Resolved against the binding context set on the ContentView below, which the label
            // and its recognizer inherit.
            openTerms.SetBinding(TapGestureRecognizer.CommandProperty, "OpenTermsAndConditions");
            text.GestureRecognizers.Add(openTerms);

            var accept = new Button { Text = StringService.GetLocalizedString("tnc_accept") };
            // Bound by name like the tap above; the button's enabled state follows the command's
            // CanExecute.
            accept.SetBinding(Button.CommandProperty, "CommandAccept");

            return new ContentView
            {
                BindingContext = viewModel,
                BackgroundColor = Color.White,
                Content = new StackLayout
                {
                    Padding = new Thickness(20),
                    Spacing = 20,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { text, accept },
                },
            };
        }
    }
}
