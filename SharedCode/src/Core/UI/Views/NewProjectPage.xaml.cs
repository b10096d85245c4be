/*
 * Builds a NewProjectViewModel from an optional project and this page, binds the page to it, and
 * passes the hardware back button to that view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Core.UI.ViewModels;
using Core.Utility.Pages;

namespace Core.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewProjectPage : ModalContentPage
    {
        public NewProjectViewModel ViewModel { get; private set; }
        /// <summary>
        /// A call with no arguments resolves to this overload rather than the optional-parameter
        /// one, and both leave the page in the same state.
        /// </summary>
        public NewProjectPage()
        {
            InitializeComponent();
            ViewModel = new NewProjectViewModel(null, this);
            BindingContext = ViewModel;
        }

        public NewProjectPage(DAL.DBModel.Project project = null)
        {
            InitializeComponent();
            ViewModel = new NewProjectViewModel(project, this);
            BindingContext = ViewModel;
        }

        protected override bool OnBackButtonPressed()
        {
            ViewModel.BackButtonPressed(this);
            // Returning true stops the default back navigation, so whether the page closes is left
            // to the view model.
            return true;
        }
    }
}
