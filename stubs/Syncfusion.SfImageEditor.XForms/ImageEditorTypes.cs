// Stand-in for the Syncfusion SfImageEditor control: item settings, toolbar settings and event
// arguments.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfImageEditor.XForms
{
    /// <summary>Where a custom view sits on the image and whether it may be resized.</summary>
    public class CustomViewSettings
    {
        public Rectangle Bounds { get; set; }
        public bool IsResizable { get; set; } = true;
    }

    public class TextSettings
    {
        public Rectangle Bounds { get; set; }
    }

    public class ToolbarSettings : BindableObject
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(ToolbarSettings), true);

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
    }

    public class ImageLoadedEventArgs : EventArgs
    {
    }

    public class ItemSelectedEventArgs : EventArgs
    {
        /// <summary>The settings the selected item was added with.</summary>
        public object Settings { get; internal set; }
    }

    public class ItemUnselectedEventArgs : EventArgs
    {
        public object Settings { get; internal set; }
    }
}
