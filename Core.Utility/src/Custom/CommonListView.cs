using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// The list control of the app's list pages. XAML can set CachingStrategy as an attribute, as
    /// on ListView; without it, cells are kept (RetainElement), as on ListView.
    /// </summary>
    public class CommonListView : ListView
    {
        public CommonListView() : this(ListViewCachingStrategy.RetainElement)
        {
        }

        public CommonListView([Parameter("CachingStrategy")] ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
        }
    }
}
