/*
 * Xamarin.Forms page that links itself to the router it receives, builds a presenter from it as
 * its binding context, and forwards search text and list selections to the presenter's interactor.
 */
using Core.Utility;
using Core.Utility.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.PlatformConfiguration;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace SharedCode.UI.Scene.ListProducerMixes
{
    public partial class ListProducerMixesPage : CustomNavBarPage
    {
        public ListProducerMixesPresenter Presenter { get; set; }
        public ListProducerMixesDataStore DataStore { get; set; }

        public ListProducerMixesPage(ListProducerMixesDataPassing dataPassing)
        {
            ShowSubTitle = false;

            // The dataPassing argument must be a ListProducerMixesRouter; the router receives this
            // page before the presenter is built from the same object.
            InitializeComponent();
            (dataPassing as ListProducerMixesRouter).SceneView = this;
            DataStore = dataPassing.DataStore;
            Presenter = new ListProducerMixesPresenter(dataPassing);
            // XAML bindings on this page resolve against the presenter.
            BindingContext = Presenter;
            
            On<iOS>().SetUseSafeArea(true);  //dock bottom fix
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void SearchFor_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // A null NewTextValue becomes an empty string, so Search never receives null.
            string searchText = string.IsNullOrEmpty(e.NewTextValue) ? "" : e.NewTextValue;
            Presenter.Interactor.Search(searchText);
        }

        private void ListProducerMixes_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ProducerMixListHelper mixList = (ProducerMixListHelper) e.SelectedItem;
            // A cleared selection arrives as null; the cast passes it through and this return
            // skips opening the menu.
            if (mixList == null)
                return;
            Presenter.Interactor.OpenSelectionMenu(mixList.Mix);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
