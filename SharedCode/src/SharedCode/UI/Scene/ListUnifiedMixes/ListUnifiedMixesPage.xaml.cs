/*
 * Hosts the unified mixes list screen. The constructor builds a presenter from the passed
 * data-passing object, registers the page as its router's view, and binds the presenter as the
 * page's context. Search edits and list selections are forwarded to the presenter's command and
 * interactor. The theme's bar colours are applied once a navigation page becomes the parent.
 */
using Core.UI.Scene.ListUnifiedMixes;
using Core.Utility;
using Core.Utility.Pages;
using SharedCode.UI.Scene.ListProducerMixes;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using NavigationPage = Xamarin.Forms.NavigationPage;
using static Xamarin.Forms.NavigationPage;

namespace SharedCode.UI.Scene.ListUnifiedMixes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListUnifiedMixesPage : CustomNavBarPage
    {
        private ListUnifiedMixesPresenter ContextPresenter;
        private ListUnifiedMixesDataPassing _dataPassing;

        public ListUnifiedMixesPage(ListUnifiedMixesDataPassing nextDataPassing)
        {
            ShowSubTitle = false;
            InitializeComponent();
            _dataPassing                        = nextDataPassing;
            ContextPresenter                    = new ListUnifiedMixesPresenter(_dataPassing);
            (_dataPassing as ListUnifiedMixesRouter).SceneView = this;
            BindingContext                      = ContextPresenter;
            On<iOS>().SetUseSafeArea(true);
            SetHasNavigationBar(this, false);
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

        private void SearchFor_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on every text edit, passing the page as the command parameter; the null checks
            // skip the call while the command is unset.
            ContextPresenter?.SearchCommand?.Execute(this);
        }

        private void ListProducerMixes_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Items must be UnifiedMixListHelper; a cleared selection casts to null and is still
            // forwarded.
            var dataObject = (UnifiedMixListHelper) e.SelectedItem;
            ContextPresenter?.Interactor?.OnItemSelected(dataObject);
        }
    }
}
