// Stand-in for the CarouselView.FormsPlugin package: one page per ItemsSource entry (the entry
// itself when it is a View and there is no ItemTemplate, else a view made from ItemTemplate),
// with only the page at Position visible. Previous/next buttons do what a swipe does.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum IndicatorsShape { Circle, Square }

    public enum CarouselViewOrientation { Horizontal, Vertical }

    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl),
            propertyChanged: (b, o, n) => ((CarouselViewControl)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselViewControl),
            propertyChanged: (b, o, n) => ((CarouselViewControl)b).Rebuild());
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowPosition());
        public static readonly BindableProperty ShowIndicatorsProperty = BindableProperty.Create(nameof(ShowIndicators), typeof(bool), typeof(CarouselViewControl), false,
            propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowPosition());
        /// <summary>
        /// This property and the four after it are only stored: in this stub they change neither
        /// the layout nor the indicator, while the plugin uses them for its indicator dots, page
        /// spacing, swipe direction and transition animation.
        /// </summary>
        public static readonly BindableProperty IndicatorsShapeProperty = BindableProperty.Create(nameof(IndicatorsShape), typeof(IndicatorsShape), typeof(CarouselViewControl), IndicatorsShape.Circle);
        public static readonly BindableProperty CurrentPageIndicatorTintColorProperty = BindableProperty.Create(nameof(CurrentPageIndicatorTintColor), typeof(Color), typeof(CarouselViewControl), Color.Default);
        public static readonly BindableProperty InterPageSpacingProperty = BindableProperty.Create(nameof(InterPageSpacing), typeof(int), typeof(CarouselViewControl), 0);
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(CarouselViewOrientation), typeof(CarouselViewControl), CarouselViewOrientation.Horizontal);
        public static readonly BindableProperty AnimateTransitionProperty = BindableProperty.Create(nameof(AnimateTransition), typeof(bool), typeof(CarouselViewControl), true);

        readonly Grid pages = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
        readonly Label indicator = new Label { HorizontalTextAlignment = TextAlignment.Center };

        public CarouselViewControl()
        {
            var previous = new Button { Text = "<", Command = new Command(() => MoveBy(-1)) };
            var next = new Button { Text = ">", Command = new Command(() => MoveBy(1)) };
            var bar = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Children = { previous, indicator, next } };
            Content = new StackLayout { Spacing = 0, Children = { pages, bar } };
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public bool ShowIndicators { get => (bool)GetValue(ShowIndicatorsProperty); set => SetValue(ShowIndicatorsProperty, value); }
        public IndicatorsShape IndicatorsShape { get => (IndicatorsShape)GetValue(IndicatorsShapeProperty); set => SetValue(IndicatorsShapeProperty, value); }
        public Color CurrentPageIndicatorTintColor { get => (Color)GetValue(CurrentPageIndicatorTintColorProperty); set => SetValue(CurrentPageIndicatorTintColorProperty, value); }
        public int InterPageSpacing { get => (int)GetValue(InterPageSpacingProperty); set => SetValue(InterPageSpacingProperty, value); }
        public CarouselViewOrientation Orientation { get => (CarouselViewOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public bool AnimateTransition { get => (bool)GetValue(AnimateTransitionProperty); set => SetValue(AnimateTransitionProperty, value); }

        /// <summary>What a swipe does: moves to the previous (-1) or next (+1) page.</summary>
        public void MoveBy(int step)
        {
            var target = Position + step;
            if (target >= 0 && target < pages.Children.Count)
                Position = target;
        }

        void OnItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= OnSourceCollectionChanged;
            if (newSource is INotifyCollectionChanged newObservable)
                newObservable.CollectionChanged += OnSourceCollectionChanged;
            Rebuild();
        }

        void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        void Rebuild()
        {
            foreach (var page in pages.Children)
                ((ContentView)page).Content = null;
            pages.Children.Clear();
            foreach (var item in ItemsSource ?? new object[0])
            {
                View view;
                if (ItemTemplate == null)
                {
                    view = item as View ?? new Label { Text = item?.ToString() };
                }
                else
                {
                    var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                    var content = template.CreateContent();
                    view = content is ViewCell cell ? cell.View : (View)content;
                    if (view != item)
                        view.BindingContext = item;
                }
                pages.Children.Add(new ContentView { Content = view });
            }
            ShowPosition();
        }

        void ShowPosition()
        {
            var count = pages.Children.Count;
            for (var i = 0; i < count; i++)
                pages.Children[i].IsVisible = i == Position;
            // The indicator is text, so Position 1 of five pages shows "2/5", where the plugin
            // draws one dot per page.
            indicator.Text = count > 0 ? $"{Position + 1}/{count}" : "";
            indicator.IsVisible = ShowIndicators;
        }
    }
}
