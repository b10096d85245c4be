/*
 * Builds the page that lists SR mixes. It creates a presenter from the incoming data-passing
 * object, binds the page to it, and registers the page as that object's scene view through its
 * router type. Search text changes go to the presenter's search command. The page hides its
 * navigation bar and uses iOS safe-area insets.
 */
using Core.UI.Scene.ListSRMixes;
using Core.Utility;
using Core.Utility.Pages;
using System;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ListSRMixes
{
    public partial class ListSRMixesPage : CustomNavBarPage
    {

        #region Variables
        private ListSRMixesPresenter ContextPresenter = null;


        ListSRMixesDataPassing _dataPassing = null;
        #endregion

        #region Constructor
        public ListSRMixesPage(ListSRMixesDataPassing nextDataPassing)
        {
            ShowSubTitle = false;
            InitializeComponent();
            _dataPassing = nextDataPassing;
            SetUp();
            // This must come after SetUp, because ContextPresenter stays null until SetUp creates
            // it.
            BindingContext = ContextPresenter;
            global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<global::Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            NavigationPage.SetHasNavigationBar(this, false);
        }
        #endregion

        #region Set Up method
        private void SetUp()
        {
            ContextPresenter = new ListSRMixesPresenter(_dataPassing);

            (_dataPassing as ListSRMixesRouter).SceneView = this;
        }
        #endregion

        #region Navigation Bar Setup
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Theme colours are applied only when the page's direct parent is a NavigationPage;
            // any other parent leaves the bar untouched.
            if (Parent is NavigationPage parentPage)
            {
                parentPage.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                parentPage.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
            }
        }
        #endregion

        private void HideKeyboard(object sender, EventArgs args)
        {

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

        }

        private void SearchFor_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // This runs on every text change and passes the page itself as the command parameter.
            ContextPresenter.SearchCommand.Execute(this);
        }


    }
}
