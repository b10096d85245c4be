using Xamarin.Forms;

namespace SharedCode.UI.Custom
{
    /// <summary>
    /// A list shown inside a card that is sized by its rows (the owner sets HeightRequest from
    /// RowHeight), so it keeps its cells (RetainElement) and is not scrolled on its own.
    /// </summary>
    public class CustomListView : ListView
    {
        public CustomListView() : base(ListViewCachingStrategy.RetainElement)
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Never;
        }
    }
}
