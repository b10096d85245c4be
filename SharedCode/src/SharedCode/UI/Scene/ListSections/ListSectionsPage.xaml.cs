/*
 * Hosts a Xamarin.Forms page that shows a list of sections and binds it to a
 * ListSectionsPresenter. Each constructor follows the same order: PreSetUp loads the XAML, then a
 * presenter is built around a ListSectionsRouter, the router's SceneView is pointed back at this
 * page, and PostSetUp binds the presenter. The router comes either from the caller or from a new
 * ListSectionsInteractor for a uuid. While the page is visible, its interactor is subscribed to
 * database updates and heartbeats. Taps and pull-to-refresh are passed on to the presenter.
 */
using System;
using Core.Authentication.Model;
using Core.UI.Scene.ListSections;
using Core.Utility;
using Core.Utility.Pages;
using Core.Utility.Properties;
using SharedCode.UI.Models;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SharedCode.UI.Scene.ListSections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class ListSectionsPage : CustomNavBarPage
    {
        /// <summary>
        /// Binding context for the page; its Interactor receives the subscribe and unsubscribe
        /// calls on appear and disappear.
        /// </summary>
        private ListSectionsPresenter ContextPresenter;
        private ListSectionsDataPassing _dataPassing;

        public ListSectionsPage(ListSectionsDataPassing nextDataPassing)
        {
            PreSetUp();

            _dataPassing = nextDataPassing;
            // The passed object must be a ListSectionsRouter, because the next line casts it to
            // set SceneView.
            ContextPresenter = new ListSectionsPresenter(_dataPassing);
            (_dataPassing as ListSectionsRouter).SceneView = this;

            PostSetUp();
        }

        public ListSectionsPage(string uuid)
        {
            PreSetUp();

            // The interactor becomes the router's DataStore, which PostSetUp reads through the
            // presenter.
            var interactor = new ListSectionsInteractor(uuid);
            var viewModel = new ListSectionsRouter()
            {
                DataStore = interactor
            };

            ContextPresenter = new ListSectionsPresenter(viewModel);
            viewModel.SceneView = this;

            PostSetUp();
        }

        private void PreSetUp()
        {
            // XAML or styling failures are logged at debug level and swallowed, so construction
            // continues.
            try
            {
                InitializeComponent();
                SetControlTemplate();

                if (Device.RuntimePlatform == Device.iOS)
                {
                    btnNewSection.Margin = new Thickness(25, 19, 25, 33);
                }

                if (AppProperties.Instance().IsLoggedOut)
                {
                    // When logged out, the new-section button starts in its "Disabled" visual
                    // state.
                    VisualStateManager.GoToState(btnNewSection, "Disabled");
                }
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }
        }

        private void PostSetUp()
        {
            BindingContext = ContextPresenter;
            // The subtitle is hidden only for OpenType.Selection; every other open type shows it.
            if (ContextPresenter.DataStore.OpenFor == OpenType.Selection)
            {
                ShowSubTitle = false;
            }
            else
            {
                ShowSubTitle = true;
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            var nav = Parent as NavigationPage;
            // The page's own bar is hidden whatever the parent; colours are set only when the
            // parent is a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
            if (nav != null)
            {
                nav.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                nav.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
                if (Account.Current.IsAnonymous)
                {
                    btnNewSection.TextColor = ThemeManager.Current.BackgroundColorDisabled;
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the subscriptions in OnAppearing, so repeated visits don't stack
            // subscriptions.
            ContextPresenter.Interactor.UnsubscripbDBUpdate();
            ContextPresenter.Interactor?.UnsubscriptHeartBeat();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ContextPresenter.Interactor.SubscriptDBUpdate();
            ContextPresenter.Interactor?.SubscriptHeartBeat();
            // Marks items as read on every appearance.
            ContextPresenter.Interactor?.MarkRead();
        }
        void SectionListDisplay_OnItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Taps with no item data are ignored; otherwise the item is cast to DisplayedSection
            // for the presenter.
            if (e.ItemData != null)
            {
                var selectedItem = (DisplayedSection)e.ItemData;
                ContextPresenter.SelectedItem = selectedItem;
            }
        }

        void PullToRefresh_OnRefreshing(object sender, EventArgs e)
        {
            ContextPresenter.RefreshCommand.Execute(null);
        }
    }
}
