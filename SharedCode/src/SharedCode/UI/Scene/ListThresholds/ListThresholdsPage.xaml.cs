/*
 * Shows a themed list of thresholds backed by a presenter built from the incoming data-passing
 * object, which also receives this page as its scene view. The presenter becomes the binding
 * context. Database update subscriptions follow the page's visibility: they start on appearing and
 * stop on disappearing. Text changes in the search field run the presenter's search command.
 */
using System;
using Xamarin.Forms;
using Core.Utility;
using Core.Utility.Localization;
using Core.Utility.Custom;
using Xamarin.Essentials;
using Core.Utility.Pages;

namespace SharedCode.UI.Scene.ListThresholds
{
    public partial class ListThresholdsPage : CustomNavBarPage
    {
        ListThresholdsPresenter ContextPresenter;
        ListThresholdsDataPassing _dataPassing;

        /// <summary>
        /// SetUp has to run before BindingContext is set, because SetUp creates the presenter.
        /// </summary>
        public ListThresholdsPage(ListThresholdsDataPassing nextDataPassing)
        {
            ShowSubTitle = false;
            InitializeComponent();
            _dataPassing = nextDataPassing;
            SetUp();
            BindingContext = ContextPresenter;
            NavigationPage.SetHasNavigationBar(this,false);

            if (Device.RuntimePlatform == Device.iOS)
                btnNewthreshold.Margin = new Thickness(25, 19, 25, 33);
        }

        private void SetUp()
        {
            // The data-passing object must be a ListThresholdsRouter so it can hold this page as
            // its scene view.
            ContextPresenter = new ListThresholdsPresenter(_dataPassing);
            (_dataPassing as ListThresholdsRouter).SceneView = this;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Bar colours are applied only when the direct parent is a NavigationPage.
            if (this.Parent is NavigationPage navigationPage)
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
            // Pairs with the subscription in OnAppearing, so updates arrive only while the page is
            // shown.
            ContextPresenter.Interactor.UnsubscripbDBUpdate();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ContextPresenter.Interactor.SubscriptDBUpdate();
        }

        private void SearchFor_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on every text change and passes the page as the command parameter.
            ContextPresenter.SearchCommand.Execute(this);
        }
    }
}
