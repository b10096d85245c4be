using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace Core.Utility.ResourceDictionaries
{
    /// <summary>
    /// A list of choices (filter values), each shown as its text; the list keeps the selection.
    /// </summary>
    public class SelectionListView : SfListView
    {
        public SelectionListView()
        {
            ItemTemplate = new DataTemplate(() =>
            {
                var text = new Label { VerticalOptions = LayoutOptions.Center, Margin = new Thickness(15, 0) };
                text.SetBinding(Label.TextProperty, ".");
                return text;
            });
        }
    }
}
