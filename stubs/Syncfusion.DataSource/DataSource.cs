// Stand-in for the Syncfusion DataSource / Data libraries: sorting of a collection by a property,
// the namespaces' one job the app's imports point at.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.Data
{
    public enum SortOrder { Ascending, Descending }
}

namespace Syncfusion.DataSource
{
    /// <summary>Sorts items by the value of one of their properties.</summary>
    public class SortDescriptor
    {
        public string PropertyName { get; set; }
        public Syncfusion.Data.SortOrder Direction { get; set; }

        internal object KeyOf(object item) => item?.GetType().GetProperty(PropertyName)?.GetValue(item);
    }
}

namespace Syncfusion.DataSource.Events
{
    /// <summary>Tells which items a sort or filter added to or removed from the view.</summary>
    public class ItemsChangedEventArgs : EventArgs
    {
        public IList AddedItems { get; set; }
        public IList RemovedItems { get; set; }
    }
}

namespace Syncfusion.DataSource.Extensions
{
    public static class DataSourceExtensions
    {
        /// <summary>The items in the order the descriptor gives.</summary>
        public static IList<T> SortBy<T>(this IEnumerable<T> items, Syncfusion.DataSource.SortDescriptor descriptor)
        {
            var comparer = Comparer<object>.Default;
            return descriptor.Direction == Syncfusion.Data.SortOrder.Descending
                ? items.OrderByDescending(i => descriptor.KeyOf(i), comparer).ToList()
                : items.OrderBy(i => descriptor.KeyOf(i), comparer).ToList();
        }
    }
}
