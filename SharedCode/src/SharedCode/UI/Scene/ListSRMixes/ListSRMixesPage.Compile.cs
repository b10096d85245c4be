using Xamarin.Forms.Xaml;

namespace SharedCode.UI.Scene.ListSRMixes
{
    // Compiled at build time like the other list pages: its CommonListView takes CachingStrategy
    // as a constructor parameter, which only the XAML compiler fills.
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListSRMixesPage
    {
    }
}
