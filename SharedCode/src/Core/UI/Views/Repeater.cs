/*
 * Shows one child view per item of a source list, built from a template, in a zero-spacing
 * vertical stack. Setting ItemsSource moves the collection-changed subscription from the old
 * observable collection to the new one and rebuilds the children. Setting ItemTemplate or any
 * change in the watched collection also rebuilds them. Every rebuild clears all children and
 * recreates them from scratch. It does not reuse or update existing views.
 */
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Core.UI.Views
{
    /// <summary>
    /// A vertical stack that shows one view per item of ItemsSource, made from ItemTemplate, and
    /// rebuilds them when the (observable) source changes. For short lists inside a scroll view.
    /// </summary>
    public class Repeater : StackLayout
    {
        /// <summary>
        /// Both old and new values are passed through "as IEnumerable", so a value that is not
        /// IEnumerable reaches the handler as null.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(Repeater), null,
                propertyChanged: (bindable, oldValue, newValue) => ((Repeater)bindable).OnItemsSourceChanged(oldValue as IEnumerable, newValue as IEnumerable));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(Repeater), null,
                propertyChanged: (bindable, oldValue, newValue) => ((Repeater)bindable).Populate());

        public Repeater()
        {
            Spacing = 0;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// The handler is detached from the replaced collection first, so later edits to that
        /// collection no longer rebuild this stack.
        /// </summary>
        private void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= ItemsSource_CollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += ItemsSource_CollectionChanged;
            }
            Populate();
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Populate();
        }

        /// <summary>
        /// Clearing comes before the null checks, so a missing source or template leaves the stack
        /// empty. The event arguments are ignored: any add, remove or move rebuilds every item.
        /// </summary>
        private void Populate()
        {
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }
            foreach (var item in ItemsSource)
            {
                // A DataTemplateSelector is asked for a template per item, so items in one list
                // can use different layouts.
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var content = template.CreateContent();
                // Template content may be a View or a ViewCell, whose View is unwrapped. Content
                // of any other kind skips that item without error.
                var view = content as View ?? (content as ViewCell)?.View;
                if (view == null)
                {
                    continue;
                }
                // Each view binds to its own item rather than inheriting the Repeater's binding
                // context.
                view.BindingContext = item;
                Children.Add(view);
            }
        }
    }
}
