// Stand-in for the Syncfusion SfListView control: its enums, event arguments and item container.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode { None, Single, SingleDeselect, Multiple }

    public enum AutoFitMode { None, Height, DynamicHeight }

    public class ItemTappedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
    }

    public class ItemHoldingEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
    }

    public class ItemSelectionChangingEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; internal set; }
        public IList<object> RemovedItems { get; internal set; }
        /// <summary>Set true to keep the selection as it is.</summary>
        public bool Cancel { get; set; }
    }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; internal set; }
        public IList<object> RemovedItems { get; internal set; }
    }

    /// <summary>The view that shows one item of the list; its BindingContext is the item.</summary>
    public class ListViewItem : ContentView
    {
        public object ItemData => BindingContext;

        public bool IsSelected { get; internal set; }
    }
}
