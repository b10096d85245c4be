// Stand-in for the Sharpnado.Shades package: a content view with shadows (Shades) around its
// content, the shade description, the {SingleShade} markup extension and the initializer.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.Shades")]

namespace Sharpnado.Shades
{
    public static class Initializer
    {
        public static bool IsLoggerEnabled { get; private set; }
        public static bool IsDebugLogEnabled { get; private set; }
        public static IReadOnlyList<string> LogTags { get; private set; } = new string[0];

        /// <summary>Sets the library's logging: on or off, debug lines or not, and which tags to show.</summary>
        public static void Initialize(bool loggerEnable, bool debugLogEnable, string logFilter = null, params string[] tagsToDisplay)
        {
            IsLoggerEnabled = loggerEnable;
            IsDebugLogEnabled = debugLogEnable;
            LogTags = (tagsToDisplay ?? new string[0]).Concat(logFilter == null ? new string[0] : new[] { logFilter }).ToArray();
        }
    }

    public class Shade : BindableObject
    {
        public static readonly BindableProperty OffsetProperty = BindableProperty.Create(nameof(Offset), typeof(Point), typeof(Shade), default(Point));
        public static readonly BindableProperty BlurRadiusProperty = BindableProperty.Create(nameof(BlurRadius), typeof(double), typeof(Shade), 0d);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(Shade), 1d);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(Shade), Color.Black);

        public Point Offset { get => (Point)GetValue(OffsetProperty); set => SetValue(OffsetProperty, value); }
        public double BlurRadius { get => (double)GetValue(BlurRadiusProperty); set => SetValue(BlurRadiusProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    /// <summary>{SingleShade ...}: a list of one shade.</summary>
    [ContentProperty(nameof(Color))]
    public class SingleShadeExtension : IMarkupExtension<ReadOnlyCollection<Shade>>
    {
        public Point Offset { get; set; }
        public double BlurRadius { get; set; }
        public double Opacity { get; set; } = 1;
        public Color Color { get; set; } = Color.Black;

        public ReadOnlyCollection<Shade> ProvideValue(IServiceProvider serviceProvider) =>
            new ReadOnlyCollection<Shade>(new[] { new Shade { Offset = Offset, BlurRadius = BlurRadius, Opacity = Opacity, Color = Color } });

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    /// <summary>
    /// This stub shows its content with no shadow at all, because Shades and CornerRadius are only
    /// stored and nothing reads them. The Sharpnado Shadows view, by contrast, draws each shade
    /// behind its content.
    /// </summary>
    public class Shadows : ContentView
    {
        public static readonly BindableProperty ShadesProperty = BindableProperty.Create(nameof(Shades), typeof(IEnumerable<Shade>), typeof(Shadows), new Shade[0]);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(Shadows), 0);

        public IEnumerable<Shade> Shades { get => (IEnumerable<Shade>)GetValue(ShadesProperty); set => SetValue(ShadesProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }
}
