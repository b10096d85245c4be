// Stand-in for the Syncfusion Core controls: content hosts (SfBorder, SfEffectsView), their base,
// and the ToObservableCollection extension the app calls with "using Syncfusion.XForms".
using Xamarin.Forms;

namespace Syncfusion.XForms
{
    /// <summary>Base of the Core content hosts: a view showing one content view.</summary>
    public class SfContentView : ContentView
    {
    }
}

namespace Syncfusion.XForms.Border
{
    /// <summary>A frame around its content.</summary>
    public class SfBorder : Syncfusion.XForms.SfContentView
    {
    }
}

namespace Syncfusion.XForms.EffectsView
{
    /// <summary>Shows touch effects over its content.</summary>
    public class SfEffectsView : Syncfusion.XForms.SfContentView
    {
    }
}

namespace Syncfusion.XForms
{
    public static class SfEnumerableExtensions
    {
        /// <summary>The items in a new ObservableCollection.</summary>
        public static System.Collections.ObjectModel.ObservableCollection<T> ToObservableCollection<T>(this System.Collections.Generic.IEnumerable<T> items) =>
            new System.Collections.ObjectModel.ObservableCollection<T>(items);
    }
}
