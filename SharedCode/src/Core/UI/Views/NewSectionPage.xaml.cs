/*
 * Modal page built from either a Project or an existing Section, each passed with the page and its
 * image picker to a view model that becomes the binding context.
 */
using Core.UI.ViewModels;
using Core.DAL.DBModel;
using Core.Utility.Pages;
using Core.Utility.Custom.ImagePicker;
using Xamarin.Forms;
using Core.Utility.Custom;

namespace Core.UI.Views
{
    public partial class NewSectionPage : ModalContentPage
    {
        public NewSectionViewModel ViewModel { get; private set; }

        public NewSectionPage(Project project)
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates ImagePickerView.
            ViewModel = new NewSectionViewModel(this, ImagePickerView, project);
            BindingContext = ViewModel;
        }

        public NewSectionPage(Section section)
        {
            InitializeComponent();
            ViewModel = new NewSectionViewModel(this, ImagePickerView, section);
            BindingContext = ViewModel;
        }

        protected override bool OnBackButtonPressed()
        {
            ViewModel.BackButtonPressed(this);
            // True cancels the default back navigation; the view model's handler decides.
            return true;
        }
    }
}
