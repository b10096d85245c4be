using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SharedCode.UI.Scene.ListGradients
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListGradientsPage
    {

    }

}
