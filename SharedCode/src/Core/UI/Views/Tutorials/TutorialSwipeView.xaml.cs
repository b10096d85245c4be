/*
 * Code-behind for a tutorial swipe page: the given tutorial-pages value and the page itself go
 * into a new TutorialSwipeViewModel, which becomes the binding context and supplies the title.
 */
using Core.Utility;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.UI.Views.Tutorials
{
    public partial class TutorialSwipeView : ContentPage
    {
        
        public ViewModels.Tutorials.TutorialSwipeViewModel ViewModel { get; set; }
        public TutorialSwipeView(ViewModels.Tutorials.TutorialSwipeViewModel.TutorialPages e)
        {
            this.InitializeComponent();
            
            this.ViewModel = new ViewModels.Tutorials.TutorialSwipeViewModel(this, e);
            this.BindingContext = ViewModel;
            this.Title = this.ViewModel.HeaderText;

            // An empty back-button title means the page pushed after this one shows no text beside
            // its back arrow.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
