// Stand-in for the Syncfusion SfListView control: a layout that builds one ListViewItem per
// ItemsSource entry from ItemTemplate (again when the source changes) and keeps the selection.
// Taps and long presses come from the host through TapItem and HoldItem.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    /// <summary>
    /// Unlike the control, which makes item views only for the rows in view and scrolls them, this
    /// stub is a plain StackLayout that builds a view for every ItemsSource entry and rebuilds all
    /// of them on any change of template, spacing or source. Selection is kept in three places that
    /// are synced: the private list, SelectedItems and SelectedItem. The syncing flag stops each
    /// update from feeding back into the others.
    /// </summary>
    public class SfListView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView),
            propertyChanged: (b, o, n) => ((SfListView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView),
            propertyChanged: (b, o, n) => ((SfListView)b).Rebuild());
        public static readonly BindableProperty StickyHeaderTemplateProperty = BindableProperty.Create(nameof(StickyHeaderTemplate), typeof(DataTemplate), typeof(SfListView),
            propertyChanged: (b, o, n) => ((SfListView)b).Rebuild());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfListView)b).OnSelectedItemChanged(n));
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single);
        public static readonly BindableProperty SelectionBackgroundColorProperty = BindableProperty.Create(nameof(SelectionBackgroundColor), typeof(Color), typeof(SfListView), Color.Default);
        public static readonly BindableProperty FocusBorderColorProperty = BindableProperty.Create(nameof(FocusBorderColor), typeof(Color), typeof(SfListView), Color.Default);
        public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(nameof(ItemSpacing), typeof(Thickness), typeof(SfListView), default(Thickness),
            propertyChanged: (b, o, n) => ((SfListView)b).Rebuild());
        public static readonly BindableProperty ItemSizeProperty = BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfListView), -1d);
        public static readonly BindableProperty AutoFitModeProperty = BindableProperty.Create(nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.None);
        public static readonly BindableProperty IsStickyHeaderProperty = BindableProperty.Create(nameof(IsStickyHeader), typeof(bool), typeof(SfListView), false);
        /// <summary>
        /// AllowGroupExpandCollapse, IsScrollBarVisible and FocusBorderColor are only stored, and
        /// nothing here reads them. This stub has no grouping or scrolling at all, whereas the
        /// control applies these properties.
        /// </summary>
        public static readonly BindableProperty AllowGroupExpandCollapseProperty = BindableProperty.Create(nameof(AllowGroupExpandCollapse), typeof(bool), typeof(SfListView), false);
        public static readonly BindableProperty IsScrollBarVisibleProperty = BindableProperty.Create(nameof(IsScrollBarVisible), typeof(bool), typeof(SfListView), true);

        readonly List<object> selected = new List<object>();
        bool syncing;

        public SfListView()
        {
            Spacing = 0;
            SelectedItems = new ObservableCollection<object>();
            SelectedItems.CollectionChanged += OnSelectedItemsChanged;
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate StickyHeaderTemplate { get => (DataTemplate)GetValue(StickyHeaderTemplateProperty); set => SetValue(StickyHeaderTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ObservableCollection<object> SelectedItems { get; }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public Color SelectionBackgroundColor { get => (Color)GetValue(SelectionBackgroundColorProperty); set => SetValue(SelectionBackgroundColorProperty, value); }
        public Color FocusBorderColor { get => (Color)GetValue(FocusBorderColorProperty); set => SetValue(FocusBorderColorProperty, value); }
        /// <summary>Space around each item.</summary>
        public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public bool IsStickyHeader { get => (bool)GetValue(IsStickyHeaderProperty); set => SetValue(IsStickyHeaderProperty, value); }
        public bool AllowGroupExpandCollapse { get => (bool)GetValue(AllowGroupExpandCollapseProperty); set => SetValue(AllowGroupExpandCollapseProperty, value); }
        public bool IsScrollBarVisible { get => (bool)GetValue(IsScrollBarVisibleProperty); set => SetValue(IsScrollBarVisibleProperty, value); }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemHoldingEventArgs> ItemHolding;
        public event EventHandler<ItemSelectionChangingEventArgs> SelectionChanging;
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

        /// <summary>The item views, in ItemsSource order.</summary>
        public IEnumerable<ListViewItem> ItemViews => Children.OfType<ListViewItem>();

        /// <summary>What a tap on an item does: ItemTapped, then selection by SelectionMode.</summary>
        public void TapItem(object item)
        {
            ItemTapped?.Invoke(this, new ItemTappedEventArgs { ItemData = item });
            switch (SelectionMode)
            {
                case SelectionMode.None:
                    return;
                case SelectionMode.Multiple:
                    if (selected.Contains(item))
                        ChangeSelection(new object[0], new[] { item });
                    else
                        ChangeSelection(new[] { item }, new object[0]);
                    return;
                case SelectionMode.SingleDeselect:
                    if (selected.Contains(item))
                    {
                        ChangeSelection(new object[0], new[] { item });
                        return;
                    }
                    break;
                default:
                    if (selected.Count == 1 && Equals(selected[0], item))
                        return;
                    break;
            }
            ChangeSelection(new[] { item }, selected.ToArray());
        }

        /// <summary>What a long press on an item does.</summary>
        public void HoldItem(object item)
        {
            ItemHolding?.Invoke(this, new ItemHoldingEventArgs { ItemData = item });
        }

        /// <summary>Selects every item.</summary>
        public void SelectAll()
        {
            if (ItemsSource == null)
                return;
            var added = ItemsSource.Cast<object>().Where(i => !selected.Contains(i)).ToArray();
            if (added.Length > 0)
                Apply(added, new object[0]);
        }

        /// <summary>A user's change: SelectionChanging may cancel it.</summary>
        void ChangeSelection(IList<object> added, IList<object> removed)
        {
            var changing = new ItemSelectionChangingEventArgs { AddedItems = added, RemovedItems = removed };
            SelectionChanging?.Invoke(this, changing);
            if (!changing.Cancel)
                Apply(added, removed);
        }

        /// <summary>Updates SelectedItems, SelectedItem and the item views, then raises SelectionChanged.</summary>
        void Apply(IList<object> added, IList<object> removed)
        {
            syncing = true;
            foreach (var item in removed)
                SelectedItems.Remove(item);
            foreach (var item in added)
                SelectedItems.Add(item);
            syncing = false;
            AfterSelectionChanged(added, removed);
        }

        void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (syncing)
                return;
            // Changes made by the page's code directly on SelectedItems.
            var removed = e.Action == NotifyCollectionChangedAction.Reset ? selected.ToList() : e.OldItems?.Cast<object>().ToList() ?? new List<object>();
            var added = e.NewItems?.Cast<object>().ToList() ?? new List<object>();
            AfterSelectionChanged(added, removed);
        }

        void AfterSelectionChanged(IList<object> added, IList<object> removed)
        {
            selected.Clear();
            selected.AddRange(SelectedItems);
            syncing = true;
            SelectedItem = selected.LastOrDefault();
            syncing = false;
            foreach (var view in ItemViews)
            {
                view.IsSelected = selected.Contains(view.ItemData);
                view.BackgroundColor = view.IsSelected ? SelectionBackgroundColor : Color.Default;
            }
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs { AddedItems = added, RemovedItems = removed });
        }

        void OnSelectedItemChanged(object item)
        {
            if (syncing)
                return;
            var removed = selected.Where(i => !Equals(i, item)).ToList();
            var added = item != null && !selected.Contains(item) ? new List<object> { item } : new List<object>();
            if (added.Count > 0 || removed.Count > 0)
                Apply(added, removed);
        }

        void OnItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= OnSourceCollectionChanged;
            if (newSource is INotifyCollectionChanged newObservable)
                newObservable.CollectionChanged += OnSourceCollectionChanged;
            Rebuild();
        }

        void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (OffMainThread())
                Device.BeginInvokeOnMainThread(Rebuild);
            else
                Rebuild();
        }

        /// <summary>True on a worker thread; without a started Forms host there is only one thread.</summary>
        static bool OffMainThread()
        {
            try { return Device.IsInvokeRequired; }
            catch (InvalidOperationException) { return false; }
        }

        void Rebuild()
        {
            Children.Clear();
            // The sticky header is only the first child of the stack and never scrolls, whereas
            // the control pins it at the top while the items scroll beneath it.
            if (IsStickyHeader && StickyHeaderTemplate?.CreateContent() is View header)
                Children.Add(header);
            if (ItemsSource == null || ItemTemplate == null)
                return;
            foreach (var item in ItemsSource.Cast<object>().ToList())
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var content = template.CreateContent();
                var view = content is ViewCell cell ? cell.View : content as View;
                var itemView = new ListViewItem { Content = view, Margin = ItemSpacing, BindingContext = item };
                if (ItemSize > 0 && AutoFitMode == AutoFitMode.None)
                    itemView.HeightRequest = ItemSize;
                itemView.IsSelected = selected.Contains(item);
                Children.Add(itemView);
            }
        }
    }
}
