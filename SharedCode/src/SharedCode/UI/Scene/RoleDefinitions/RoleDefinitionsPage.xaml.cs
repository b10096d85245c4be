/*
 * Code-behind of the role picker page: it registers itself with the router, makes a new
 * RoleDefinitionsPresenter its binding context, reloads the roles each time it appears, colors the
 * surrounding navigation bar from the theme, and forwards row taps and the hardware back button to
 * the presenter's commands.
 */
using Core.Utility;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.RoleDefinitions
{
    /// <summary>
    /// Lists the roles with what each may do; tapping one picks it and goes back.
    /// </summary>
    public partial class RoleDefinitionsPage : ContentPage
    {
        public RoleDefinitionsPresenter Presenter { get; private set; }

        public RoleDefinitionsPage(RoleDefinitionsDataPassing dataPassing)
        {
            InitializeComponent();

            // The router needs the page to navigate from, so the page is handed over before the
            // presenter is built.
            if (dataPassing is RoleDefinitionsRouter router)
            {
                router.ScenePage = this;
            }

            Presenter = new RoleDefinitionsPresenter(dataPassing);
            BindingContext = Presenter;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (Presenter != null)
            {
                // Runs on every appearance, so returning to the page fetches the roles again.
                await Presenter.LoadRoles();
            }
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

        protected override bool OnBackButtonPressed()
        {
            Presenter.CancelCommand.Execute(this);
            // Returning true stops the default back navigation; the cancel command routes back
            // instead.
            return true;
        }

        void RolesListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is RoleDefinitionsFields role)
            {
                Presenter.RoleSelectedCommand.Execute(role);
            }
            // Clearing the selection removes the highlight and lets the same row fire again on the
            // next tap.
            rolesListView.SelectedItem = null;
        }
    }
}
