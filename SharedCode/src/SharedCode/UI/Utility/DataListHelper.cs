/*
 * Brings a bound collection of display rows in line with a fresh entity list, matching rows to
 * entities by UUID. Rows whose entity UUID is missing from the list are removed first. Then each
 * entity with no matching row gets a new row, built by assigning its DBEntity. An
 * ObservableCollectionFast receives both changes as batch calls, while other collections are
 * edited row by row, with comparable rows placed by a linear scan. Any exception is logged and
 * swallowed, which leaves whatever changes were already made in place.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Core.DAL.DBModel;
using SharedCode.UI.Models;
using Core.Utility;
using Core.Utility.Custom;
using System.Collections.Concurrent;

namespace SharedCode.UI.Utility
{
    public static class DataListHelper<T, DisplayedT>
        where T : class, IEntity
        where DisplayedT : IDisplayedListDBItem<T>, new()
    {
        public static void DisplayItems(List<T> items, ObservableCollection<DisplayedT> displayedItemsBinding)
        {
            try
            {
                if (displayedItemsBinding == null)
                {
                    return;
                }

                // A null or empty list clears the collection here, and the later steps then find
                // nothing to remove or add.
                if (items == null || !items.Any())
                {
                    // clear the collection
                    displayedItemsBinding.Clear();
                }

                // clear old items - (bindingCollection - items)
                List<DisplayedT> oldItems = new List<DisplayedT>();
                // Rows to drop are collected first and removed after the loop, because changing an
                // ObservableCollection while it is enumerated throws.
                foreach (DisplayedT item in displayedItemsBinding)
                {
                    var foundElement = items?.Find((T element) =>
                    {
                        return element.UUID == item.DBEntity.UUID;
                    });

                    if (foundElement == null)
                    {
                        // item not found in fresh data so remove it
                        oldItems.Add(item);
                    }
                }
                if (oldItems.Any())
                {
                    if (displayedItemsBinding is ObservableCollectionFast<DisplayedT> obsCollFast)
                    {
                        obsCollFast.RemoveRange(oldItems);
                    }
                    else
                    {
                        foreach (var item in oldItems)
                        {
                            displayedItemsBinding.Remove(item);
                        }
                    }
                }

                if (items != null && items.Count > 0)
                {
                    // insert new items - (items - bindingCollection)
                    var obsColFast = displayedItemsBinding as ObservableCollectionFast<DisplayedT>;
                    List<DisplayedT> tempContainer = new List<DisplayedT>();
                    foreach (var item in items)
                    {
                        // Any existing row with this UUID causes the entity to be skipped. If
                        // items holds duplicate UUIDs, the direct path adds only the first. The
                        // batch path adds both, because pending rows are not in the collection
                        // yet.
                        var count = displayedItemsBinding.Count((existing) => existing.DBEntity.UUID.Equals(item.UUID));
                        if (count <= 0)
                        {
                            var displayedItem = new DisplayedT { DBEntity = item };
                            if (obsColFast != null)
                            {
                                tempContainer.Add(displayedItem); //postpone collection change notification to victim ui thread
                                continue;
                            }
                            if (displayedItem is System.IComparable<DisplayedT>)
                            {
                                //insert into index for lists
                                var indexToInsert = 0;
                                // The scan moves past every row that compares greater than the new
                                // one, which keeps the list in descending order. For example, with
                                // rows keyed 30 and 10 and a new key of 20, the scan stops at
                                // index 1.
                                while (indexToInsert < displayedItemsBinding.Count && ((System.IComparable<DisplayedT>)displayedItemsBinding[indexToInsert]).CompareTo(displayedItem) > 0)
                                {
                                    ++indexToInsert;
                                }
                                displayedItemsBinding.Insert(indexToInsert, displayedItem);
                                continue;
                            }
                            displayedItemsBinding.Add(displayedItem);
                        }
                    }
                    obsColFast?.AddRange(tempContainer); //notify ui only once
                }
            }
            catch (System.Exception e)
            {
                // A row whose DBEntity is null makes the UUID lookups throw and ends up here,
                // after any earlier changes have already been made.
                Logger.Debug(e);
            }
        }
    }
}
