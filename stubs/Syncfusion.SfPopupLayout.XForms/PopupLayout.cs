// Stand-in for the Syncfusion popup layout (older API, namespace Syncfusion.SfPopupLayout.XForms):
// a layout that shows its Content and, while a popup is open, the popup view over it.
using Xamarin.Forms;

namespace Syncfusion.SfPopupLayout.XForms
{
    [ContentProperty(nameof(Content))]
    public class PopupLayout : Grid
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(PopupLayout),
            propertyChanged: (b, o, n) => ((PopupLayout)b).ReplaceContent((View)o, (View)n));

        View popup;

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        /// <summary>True while a popup is shown.</summary>
        public bool IsPopupActive => popup != null;

        /// <summary>Shows the view over the content, replacing any popup already shown.</summary>
        public void ShowPopup(View popupView)
        {
            DismissPopup();
            popup = popupView;
            Children.Add(popup);
        }

        public void DismissPopup()
        {
            if (popup == null)
                return;
            Children.Remove(popup);
            popup = null;
        }

        void ReplaceContent(View oldContent, View newContent)
        {
            if (oldContent != null)
                Children.Remove(oldContent);
            if (newContent != null)
                Children.Insert(0, newContent);
        }
    }
}
