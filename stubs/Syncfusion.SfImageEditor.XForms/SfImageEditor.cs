// Stand-in for the Syncfusion SfImageEditor control: the image with views and texts placed on it
// at their Bounds. An added item becomes the selected one; Delete removes the selected item.
// The host selects, moves and unselects items through SelectItem, MoveSelectedItem, UnselectItem.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.SfImageEditor.XForms
{
    public class SfImageEditor : ContentView
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(SfImageEditor),
            propertyChanged: (b, o, n) => ((SfImageEditor)b).OnSourceChanged());
        public static readonly BindableProperty ZoomLevelProperty = BindableProperty.Create(nameof(ZoomLevel), typeof(double), typeof(SfImageEditor), 1d,
            propertyChanged: (b, o, n) => ((SfImageEditor)b).canvas.Scale = (double)n);

        class Item
        {
            public View View;
            public object Settings;
        }

        readonly AbsoluteLayout canvas = new AbsoluteLayout();
        readonly Image image = new Image { Aspect = Aspect.AspectFit };
        readonly List<Item> items = new List<Item>();
        Item selected;

        public SfImageEditor()
        {
            image.SetBinding(Image.SourceProperty, new Binding(nameof(Source), source: this));
            AbsoluteLayout.SetLayoutFlags(image, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(image, new Rectangle(0, 0, 1, 1));
            canvas.Children.Add(image);
            Content = canvas;
        }

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public double ZoomLevel { get => (double)GetValue(ZoomLevelProperty); set => SetValue(ZoomLevelProperty, value); }
        public ToolbarSettings ToolbarSettings { get; } = new ToolbarSettings();

        public event EventHandler<ImageLoadedEventArgs> ImageLoaded;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<ItemUnselectedEventArgs> ItemUnselected;

        public void AddCustomView(View view, CustomViewSettings settings = null)
        {
            settings = settings ?? new CustomViewSettings { Bounds = new Rectangle(0, 0, view.WidthRequest, view.HeightRequest) };
            Add(view, settings, settings.Bounds);
        }

        public void AddText(string text, TextSettings settings = null)
        {
            settings = settings ?? new TextSettings { Bounds = new Rectangle(0, 0, -1, -1) };
            Add(new Label { Text = text }, settings, settings.Bounds);
        }

        /// <summary>Removes the selected item.</summary>
        public void Delete()
        {
            if (selected == null)
                return;
            canvas.Children.Remove(selected.View);
            items.Remove(selected);
            selected = null;
        }

        /// <summary>Takes every item off the image and shows it unzoomed.</summary>
        public void Reset()
        {
            foreach (var item in items)
                canvas.Children.Remove(item.View);
            items.Clear();
            selected = null;
            ZoomLevel = 1;
        }

        /// <summary>What a tap on the index-th item does.</summary>
        public void SelectItem(int index)
        {
            if (index >= 0 && index < items.Count)
                Select(items[index]);
        }

        /// <summary>What dragging the selected item does: it moves to (x, y) on the image.</summary>
        public void MoveSelectedItem(double x, double y)
        {
            if (selected == null)
                return;
            var bounds = AbsoluteLayout.GetLayoutBounds(selected.View);
            bounds = new Rectangle(x, y, bounds.Width, bounds.Height);
            AbsoluteLayout.SetLayoutBounds(selected.View, bounds);
            if (selected.Settings is CustomViewSettings custom)
                custom.Bounds = bounds;
            else if (selected.Settings is TextSettings text)
                text.Bounds = bounds;
        }

        /// <summary>What a tap beside the items does.</summary>
        public void UnselectItem() => Select(null);

        void Add(View view, object settings, Rectangle bounds)
        {
            var item = new Item { View = view, Settings = settings };
            AbsoluteLayout.SetLayoutBounds(view, bounds);
            canvas.Children.Add(view);
            items.Add(item);
            Select(item);
        }

        void Select(Item item)
        {
            if (selected == item)
                return;
            var previous = selected;
            selected = item;
            if (previous != null)
                ItemUnselected?.Invoke(this, new ItemUnselectedEventArgs { Settings = previous.Settings });
            if (item != null)
                ItemSelected?.Invoke(this, new ItemSelectedEventArgs { Settings = item.Settings });
        }

        void OnSourceChanged()
        {
            if (Source == null)
                return;
            // The image loads after the source is set, as on a device; without a started Forms
            // host it is reported at once.
            void Loaded() => ImageLoaded?.Invoke(this, new ImageLoadedEventArgs());
            try { Device.BeginInvokeOnMainThread(Loaded); }
            catch (InvalidOperationException) { Loaded(); }
        }
    }
}
