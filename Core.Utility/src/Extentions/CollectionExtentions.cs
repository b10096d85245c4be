using System;
using System.Collections.Generic;

namespace Core.Utility.Extentions
{
    public static class CollectionExtentions
    {
        /// <summary>
        /// Runs action on every item, in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        /// <summary>
        /// Appends count copies of value, e.g. Fill(0f, 3) on an empty list gives { 0, 0, 0 }.
        /// </summary>
        public static void Fill<T>(this IList<T> items, T value, int count)
        {
            for (int i = 0; i < count; i++)
            {
                items.Add(value);
            }
        }
    }
}
