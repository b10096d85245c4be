// Stand-in for the Syncfusion SfListView control: the helper namespaces the app imports.
using System.Collections.Generic;
using System.Linq;
using Syncfusion.ListView.XForms;

namespace Syncfusion.ListView.XForms.Control.Helpers
{
    public static class ListViewHelperExtensions
    {
        /// <summary>The views the list built for its items.</summary>
        public static IList<ListViewItem> GetItemViews(this Syncfusion.ListView.XForms.SfListView listView) => listView.ItemViews.ToList();
    }
}

namespace Syncfusion.SfListView.XForms
{
    /// <summary>How the list places its items: one per row, or in a grid.</summary>
    public enum LayoutType { Linear, Grid }
}

namespace Syncfusion.XForms.ListView
{
    /// <summary>Which way the list lays out its items.</summary>
    public enum ListOrientation { Vertical, Horizontal }
}
