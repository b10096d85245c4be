/*
 * Code-behind of the project picker page: it registers itself with the router, binds to a new
 * SelectProjectsPresenter, colors the navigation bar from the theme and turns each row tap into
 * the presenter's toggle command.
 */
using Core.Utility;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.SelectProjects
{
    /// <summary>
    /// Picks the projects a user may see (from inviting or editing a user).
    /// </summary>
    public partial class SelectProjectsPage : ContentPage
    {
        public SelectProjectsPresenter Presenter { get; private set; }

        public SelectProjectsPage(SelectProjectsDataPassing dataPassing)
        {
            InitializeComponent();

            // Handed over before the presenter is built, so the router already has a page when
            // anything navigates.
            if (dataPassing is SelectProjectsRouter router)
            {
                router.ScenePage = this;
            }

            Presenter = new SelectProjectsPresenter(dataPassing);
            BindingContext = Presenter;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent is NavigationPage navigationPage)
            {
                navigationPage.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                navigationPage.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
            }
        }

        void ProjectsListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            Presenter.ToggleCommand.Execute(e.Item);
            // Clearing the selection removes the highlight, so the same row can be toggled again.
            projectsListView.SelectedItem = null;
        }
    }
}
