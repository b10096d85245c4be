using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.UI.Views
{
    /// <summary>
    /// Full-screen photo of a form (route "Image"): the form's view model gives PickedImage.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagePage : ContentPage
    {
        public ImagePage(object viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
