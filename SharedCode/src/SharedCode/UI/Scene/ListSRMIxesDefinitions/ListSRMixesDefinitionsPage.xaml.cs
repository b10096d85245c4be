/*
 * Code-behind for a list page: it builds a presenter from the passed routing data, binds to it,
 * registers itself as the router's view, and passes list selection changes to the presenter's
 * interactor. When the store already holds a value for the field named by its title, that value's
 * item is preselected on open.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Core.Utility.ResourceDictionaries;
using Syncfusion.ListView.XForms;
using SmartRock.Scene.ListSRMIxesDefinitions;

namespace SharedCode.UI.Scene.ListSRMIxesDefinitions
{
    public partial class ListSRMixesDefinitionsPage : ContentPage
    {
        public ListSRMixesDefinitionsPresenter Presenter { get; set; }

        public ListSRMixesDefinitionsPage(ListSRMixesDefintionsDataPassing dataPassing)
        {
            InitializeComponent();

            // The passed object must be a ListSRMixesDefinitionsRouter, or setting SceneView on
            // the null cast throws.
            Presenter = new ListSRMixesDefinitionsPresenter(dataPassing);
            BindingContext = Presenter;
            (dataPassing as ListSRMixesDefinitionsRouter).SceneView = this;

            if (hasFilter())
            {
                this.listView.SelectedItem = Presenter.UpdatePreSelected();
            }
        }

        private void ListView_OnSelectionChanged(object sender, Syncfusion.ListView.XForms.ItemSelectionChangedEventArgs e)
        {
            Presenter.Interactor.UpdateFilterSelection(sender, e);
        }

        /// <summary>
        /// Title must match exactly, so a title of "Province" with an empty Province gives false.
        /// </summary>
        private bool hasFilter()
        {
            if (Presenter.DataStore.Title.Equals("Country"))
            {
                return !string.IsNullOrEmpty(Presenter.DataStore.Country);
            }

            if (Presenter.DataStore.Title.Equals("Province"))
            {
                return !string.IsNullOrEmpty(Presenter.DataStore.Province);
            }

            if (Presenter.DataStore.Title.Equals("City"))
            {
                return !string.IsNullOrEmpty(Presenter.DataStore.City);
            }

            return false;
        }
    }
}
