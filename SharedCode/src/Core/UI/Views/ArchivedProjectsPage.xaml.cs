/*
 * Builds a page that binds a view model created with the page itself and takes its title from that
 * view model.
 */
using Xamarin.Forms;
using Core.UI.ViewModels;

namespace Core.UI.Views
{
    public partial class ArchivedProjectsPage : ContentPage
    {
        public ArchivedProjectsPage()
        {
            InitializeComponent();
            ArchivedProjectsViewModel viewModel = new ArchivedProjectsViewModel(this);
            BindingContext = viewModel;
            // Assigned once rather than bound, so later changes to HeaderText do not update the
            // title.
            Title = viewModel.HeaderText;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            if (Device.RuntimePlatform == Device.Android)
            {
                SearchFor.HeightRequest = 45;
            }
        }
    }
}
