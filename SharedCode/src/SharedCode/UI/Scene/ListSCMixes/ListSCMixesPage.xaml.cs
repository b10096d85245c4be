/*
 * Builds a page that creates its presenter from the passed routing object, registers itself with
 * that object as its scene view, and binds to the presenter. The presenter's interactor is
 * subscribed to database updates only while the page is visible. When hosted in a navigation page,
 * it colors that bar from the current theme, though it hides the bar for itself.
 */
using System;
using Core.Utility;
using Core.Utility.Pages;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace SharedCode.UI.Scene.ListSCMixes
{
    public partial class ListSCMixesPage : CustomNavBarPage
    {
        private ListSCMixesPresenter ContextPresenter;
        private ListSCMixesDataPassing _dataPassing;

        public ListSCMixesPage(ListSCMixesDataPassing nextDataPassing)
        {
            ShowSubTitle = false;
            InitializeComponent();
            _dataPassing = nextDataPassing;
            // Must follow the assignment above, because SetUp builds the presenter from
            // _dataPassing; binding below needs ContextPresenter already set.
            SetUp();
            //Padding for ios notch
            On<iOS>().SetUseSafeArea(true);
            BindingContext = ContextPresenter;
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Requires the passed object to be a ListSCMixesRouter; otherwise the cast yields null and
        /// setting SceneView throws.
        /// </summary>
        private void SetUp()
        {
            ContextPresenter = new ListSCMixesPresenter(_dataPassing);
            (_dataPassing as ListSCMixesRouter).SceneView = this;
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

        private void HideKeyboard(object sender, EventArgs args)
        {
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Undoes the subscription made in OnAppearing.
            ContextPresenter.Interactor.UnsubscripbDBUpdate();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ContextPresenter.Interactor.SubscriptDBUpdate();
        }
    }
}
