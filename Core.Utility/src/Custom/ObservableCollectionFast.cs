/*
 * Adds items to, or removes them from, the inner Items list directly, which raises no per-item
 * events. It then sends one Count change, one indexer change and one Reset, so bound views reload
 * once.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Core.Utility.Custom
{
    /// <summary>
    /// An ObservableCollection that adds or removes many items with a single Reset notification,
    /// so a bound list redraws once instead of once per item.
    /// </summary>
    public class ObservableCollectionFast<T> : ObservableCollection<T>
    {
        public ObservableCollectionFast()
        {
        }

        public ObservableCollectionFast(IEnumerable<T> items) : base(items)
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            // A null sequence is a no-op with no notification; an empty one still raises Reset.
            if (items == null)
            {
                return;
            }

            // Throws if a CollectionChanged notification with more than one handler is still in
            // progress, the same guard the base class applies to single-item changes.
            CheckReentrancy();
            foreach (var item in items)
            {
                Items.Add(item);
            }
            RaiseReset();
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }

            CheckReentrancy();
            foreach (var item in items)
            {
                // Remove drops the first equal item and skips absent ones, so each duplicate in
                // the argument removes one copy.
                Items.Remove(item);
            }
            RaiseReset();
        }

        void RaiseReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
