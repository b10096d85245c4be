/*
 * Adds a small gray subtitle label to the FormCell row, placed under the title through AddContent.
 * The label's text and visibility are bound to this cell's own Subtitle and IsSubtitleVisible
 * properties. The cell itself is the binding source, so the label follows the cell's values rather
 * than its BindingContext.
 */
using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// Form row that opens something when tapped (Tapped): a title with the current choice as
    /// subtitle, hidden while IsSubtitleVisible is false.
    /// </summary>
    public class DisclosureCell : FormCell
    {
        public static readonly BindableProperty SubtitleProperty =
            BindableProperty.Create(nameof(Subtitle), typeof(string), typeof(DisclosureCell), default(string));

        /// <summary>
        /// Defaults to true, so the subtitle shows unless a caller turns it off.
        /// </summary>
        public static readonly BindableProperty IsSubtitleVisibleProperty =
            BindableProperty.Create(nameof(IsSubtitleVisible), typeof(bool), typeof(DisclosureCell), true);

        public string Subtitle
        {
            get => (string)GetValue(SubtitleProperty);
            set => SetValue(SubtitleProperty, value);
        }

        public bool IsSubtitleVisible
        {
            get => (bool)GetValue(IsSubtitleVisibleProperty);
            set => SetValue(IsSubtitleVisibleProperty, value);
        }

        public DisclosureCell()
        {
            var subtitle = new Label { FontSize = 13, TextColor = Color.Gray };
            subtitle.SetBinding(Label.TextProperty, new Binding(nameof(Subtitle), source: this));
            subtitle.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(IsSubtitleVisible), source: this));
            AddContent(subtitle);
        }
    }
}
