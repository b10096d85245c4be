using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// The app's list: a ListView that clears its selection after each tap, so tapping the same
    /// row again is reported again.
    /// </summary>
    public class CommonListView : ListView
    {
        public CommonListView() : this(ListViewCachingStrategy.RecycleElement)
        {
        }

        public CommonListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
            ItemTapped += (sender, e) => SelectedItem = null;
        }
    }
}
