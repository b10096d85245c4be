using Core.DAL.DBModel;
using Core.UI.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.UI.Views
{
    /// <summary>
    /// The sections list of one project in the older pages (route "OldSections").
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectionsPage : ContentPage
    {
        public SectionsViewModel ViewModel { get; private set; }

        public SectionsPage(Project project)
        {
            InitializeComponent();
            ViewModel = new SectionsViewModel(project, this);
            BindingContext = ViewModel;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
