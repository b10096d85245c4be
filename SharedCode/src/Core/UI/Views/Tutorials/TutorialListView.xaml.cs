/*
 * Code-behind for a tutorial list page: it builds its view model with itself as owner, binds to
 * it, takes the title from it, and runs a tapped TextMenuItem's command.
 */
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Localization;
using Core.Utility.Pages;
using Xamarin.Forms;

namespace Core.UI.Views.Tutorials
{
    public partial class TutorialsListView : ListViewPage
    {
        public ViewModels.Tutorials.TutorialListViewModel ViewModel { get; private set; }
        public TutorialsListView()
        {
            this.InitializeComponent();
            this.ViewModel = new ViewModels.Tutorials.TutorialListViewModel(this);
            this.BindingContext = ViewModel;
            // The title is read once, right after construction, so HeaderText must already be set
            // by the view model's constructor.
            this.Title = this.ViewModel.HeaderText;

            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        private void MenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Selections of any other item type are ignored.
            if (e.SelectedItem is TextMenuItem)
            {
                (e.SelectedItem as TextMenuItem).Command.Execute(null);
                (sender as ListView).SelectedItem = false;
            }
        }
    }
}
