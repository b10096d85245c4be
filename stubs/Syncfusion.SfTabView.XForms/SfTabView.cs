// Stand-in for the Syncfusion SfTabView control: a header row with one button per tab and the
// tabs' contents below it, of which only the selected one is visible. Tapping a header button
// selects its tab and raises SelectionChanged.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    [ContentProperty(nameof(Items))]
    public class SfTabView : ContentView
    {
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(nameof(Items), typeof(TabItemCollection), typeof(SfTabView),
            defaultValueCreator: b => ((SfTabView)b).Track(null, new TabItemCollection()),
            propertyChanged: (b, o, n) => ((SfTabView)b).Track((TabItemCollection)o, (TabItemCollection)n));
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfTabView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfTabView)b).OnSelectedIndexChanged((int)n));
        public static readonly BindableProperty DisplayModeProperty = BindableProperty.Create(nameof(DisplayMode), typeof(TabDisplayMode), typeof(SfTabView), TabDisplayMode.Text,
            propertyChanged: (b, o, n) => ((SfTabView)b).Rebuild());
        public static readonly BindableProperty TabHeaderPositionProperty = BindableProperty.Create(nameof(TabHeaderPosition), typeof(TabHeaderPosition), typeof(SfTabView), TabHeaderPosition.Top,
            propertyChanged: (b, o, n) => ((SfTabView)b).Rebuild());
        public static readonly BindableProperty TabHeaderBackgroundColorProperty = BindableProperty.Create(nameof(TabHeaderBackgroundColor), typeof(Color), typeof(SfTabView), Color.Default,
            propertyChanged: (b, o, n) => ((SfTabView)b).Rebuild());
        /// <summary>
        /// Stored only: this stub lays every header out in one row whatever the value, unlike
        /// Syncfusion, where it sets how many headers fit in view at once.
        /// </summary>
        public static readonly BindableProperty VisibleHeaderCountProperty = BindableProperty.Create(nameof(VisibleHeaderCount), typeof(double), typeof(SfTabView), -1d);
        /// <summary>
        /// Stored only: this stub has no swipe gesture, while Syncfusion lets the user swipe
        /// between tabs when this is true.
        /// </summary>
        public static readonly BindableProperty EnableSwipingProperty = BindableProperty.Create(nameof(EnableSwiping), typeof(bool), typeof(SfTabView), true);
        public static readonly BindableProperty SelectionIndicatorSettingsProperty = BindableProperty.Create(nameof(SelectionIndicatorSettings), typeof(SelectionIndicatorSettings), typeof(SfTabView),
            defaultValueCreator: b => new SelectionIndicatorSettings(), propertyChanged: (b, o, n) => SetInheritedBindingContext((BindableObject)n, ((BindableObject)b).BindingContext));

        readonly List<ContentView> pages = new List<ContentView>();
        readonly List<Button> headers = new List<Button>();
        readonly List<SfTabItem> shown = new List<SfTabItem>();

        public TabItemCollection Items { get => (TabItemCollection)GetValue(ItemsProperty); set => SetValue(ItemsProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public TabDisplayMode DisplayMode { get => (TabDisplayMode)GetValue(DisplayModeProperty); set => SetValue(DisplayModeProperty, value); }
        public TabHeaderPosition TabHeaderPosition { get => (TabHeaderPosition)GetValue(TabHeaderPositionProperty); set => SetValue(TabHeaderPositionProperty, value); }
        public Color TabHeaderBackgroundColor { get => (Color)GetValue(TabHeaderBackgroundColorProperty); set => SetValue(TabHeaderBackgroundColorProperty, value); }
        public double VisibleHeaderCount { get => (double)GetValue(VisibleHeaderCountProperty); set => SetValue(VisibleHeaderCountProperty, value); }
        public bool EnableSwiping { get => (bool)GetValue(EnableSwipingProperty); set => SetValue(EnableSwipingProperty, value); }
        public SelectionIndicatorSettings SelectionIndicatorSettings { get => (SelectionIndicatorSettings)GetValue(SelectionIndicatorSettingsProperty); set => SetValue(SelectionIndicatorSettingsProperty, value); }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            SetInheritedBindingContext(SelectionIndicatorSettings, BindingContext);
            foreach (var item in Items ?? new TabItemCollection())
                SetInheritedBindingContext(item, BindingContext);
        }

        TabItemCollection Track(TabItemCollection oldItems, TabItemCollection newItems)
        {
            if (oldItems != null)
                oldItems.CollectionChanged -= OnItemsChanged;
            if (newItems != null)
                newItems.CollectionChanged += OnItemsChanged;
            Rebuild(newItems);
            return newItems;
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        void Rebuild() => Rebuild(Items);

        void Rebuild(TabItemCollection items)
        {
            foreach (var page in pages)
                page.Content = null;
            foreach (var item in shown)
                item.PropertyChanged -= OnItemPropertyChanged;
            pages.Clear();
            headers.Clear();
            shown.Clear();
            var header = new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = TabHeaderBackgroundColor, IsVisible = DisplayMode != TabDisplayMode.NoHeader };
            var body = new Grid();
            for (var i = 0; i < (items?.Count ?? 0); i++)
            {
                var item = items[i];
                SetInheritedBindingContext(item, BindingContext);
                item.PropertyChanged += OnItemPropertyChanged;
                shown.Add(item);
                var index = i;
                var button = new Button { Text = item.Title, Command = new Command(() => SelectedIndex = index), HorizontalOptions = LayoutOptions.FillAndExpand };
                button.SetBinding(Button.TextProperty, new Binding(nameof(SfTabItem.Title), source: item));
                // In Image mode the button still shows the title next to the image, unlike
                // Syncfusion, where Image mode shows the image alone.
                if (DisplayMode != TabDisplayMode.Text)
                    button.SetBinding(Button.ImageSourceProperty, new Binding(nameof(SfTabItem.ImageSource), source: item));
                headers.Add(button);
                header.Children.Add(button);
                var page = new ContentView { IsVisible = false };
                page.SetBinding(ContentProperty, new Binding(nameof(SfTabItem.Content), source: item));
                pages.Add(page);
                body.Children.Add(page);
            }
            var layout = new StackLayout { Spacing = 0 };
            if (TabHeaderPosition == TabHeaderPosition.Top)
                layout.Children.Add(header);
            body.VerticalOptions = LayoutOptions.FillAndExpand;
            layout.Children.Add(body);
            if (TabHeaderPosition == TabHeaderPosition.Bottom)
                layout.Children.Add(header);
            Content = layout;
            ShowSelected();
        }

        void OnItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => ShowSelected();

        void OnSelectedIndexChanged(int index)
        {
            ShowSelected();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { Index = index, Name = index >= 0 && index < shown.Count ? shown[index].Title : null });
        }

        void ShowSelected()
        {
            for (var i = 0; i < pages.Count; i++)
            {
                pages[i].IsVisible = i == SelectedIndex;
                var item = shown[i];
                headers[i].TextColor = i == SelectedIndex && !item.SelectionColor.IsDefault ? item.SelectionColor : item.TitleFontColor;
                headers[i].FontSize = item.TitleFontSize;
            }
        }
    }
}
