// Stand-in for the Syncfusion SfParallaxView control: shows its Content behind the scrolling
// Source view, both laid in one grid cell.
using Xamarin.Forms;

namespace Syncfusion.XForms.ParallaxView
{
    public class SfParallaxView : ContentView
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(object), typeof(SfParallaxView),
            propertyChanged: (b, o, n) => ((SfParallaxView)b).Arrange());

        readonly Grid layers = new Grid();
        View background;

        public SfParallaxView()
        {
            base.Content = layers;
        }

        /// <summary>The view scrolled in front of the background (a ScrollView or a list).</summary>
        public object Source { get => GetValue(SourceProperty); set => SetValue(SourceProperty, value); }

        /// <summary>The background that moves more slowly than Source.</summary>
        public new View Content
        {
            get => background;
            set
            {
                background = value;
                Arrange();
            }
        }

        void Arrange()
        {
            layers.Children.Clear();
            if (background != null)
                layers.Children.Add(background);
            if (Source is View front)
                layers.Children.Add(front);
        }
    }
}
