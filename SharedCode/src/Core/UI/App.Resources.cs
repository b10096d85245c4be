using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.UI
{
    /// <summary>
    /// The app-wide resources (colours, sizes, converters, styles) of App.xaml are compiled.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
    }
}
