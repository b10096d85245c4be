// Stand-in for the Xamarin.Forms.Maps package: a map that keeps its pins (its own and those made
// from ItemsSource with ItemTemplate) and the visible region, and lists the pins as text. A tap
// on the map comes from the host through Click.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms.Maps
{
    public class Map : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(Map),
            propertyChanged: (b, o, n) => ((Map)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(Map),
            propertyChanged: (b, o, n) => ((Map)b).MakeItemPins());

        readonly StackLayout pinList = new StackLayout();
        readonly ObservableCollection<Pin> itemPins = new ObservableCollection<Pin>();

        public Map()
        {
            Pins.CollectionChanged += (s, e) => ShowPins();
            Content = pinList;
        }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public MapSpan VisibleRegion { get; private set; }

        public event EventHandler<MapClickedEventArgs> MapClicked;

        public void MoveToRegion(MapSpan region)
        {
            // VisibleRegion changes at once here; in Xamarin.Forms.Maps it is updated only after
            // the native map reports that it has moved.
            VisibleRegion = region ?? throw new ArgumentNullException(nameof(region));
        }

        /// <summary>What a tap on the map at a position does.</summary>
        public void Click(Position position) => MapClicked?.Invoke(this, new MapClickedEventArgs(position));

        void OnItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= OnSourceCollectionChanged;
            if (newSource is INotifyCollectionChanged newObservable)
                newObservable.CollectionChanged += OnSourceCollectionChanged;
            MakeItemPins();
        }

        void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => MakeItemPins();

        void MakeItemPins()
        {
            foreach (var pin in itemPins)
                Pins.Remove(pin);
            itemPins.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;
            foreach (var item in ItemsSource)
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                if (template.CreateContent() is Pin pin)
                {
                    pin.BindingContext = item;
                    itemPins.Add(pin);
                    Pins.Add(pin);
                }
            }
        }

        void ShowPins()
        {
            pinList.Children.Clear();
            foreach (var pin in Pins.ToList())
            {
                var label = new Label();
                label.SetBinding(Label.TextProperty, new MultiBinding
                {
                    Bindings = { new Binding(nameof(Pin.Label), source: pin), new Binding(nameof(Pin.Address), source: pin), new Binding(nameof(Pin.Position), source: pin) },
                    StringFormat = "Pin: {0} {1} ({2})"
                });
                pinList.Children.Add(label);
            }
        }
    }
}
