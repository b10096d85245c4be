/*
 * Builds the filter screen by creating a presenter from the passed data as the page's binding
 * source, then registering the page with the router as its scene view.
 */
using Core.UI.Scene.ListSRMixesFilter;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SharedCode.UI.Scene.ListSRMixesFilter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListSRMixesFilterPage : ContentPage
    {
        ListSRMixesFilterPresenter Presenter;
        public ListSRMixesFilterPage(ListSRMixesFilterDataPassing dataPassing)
        {
            InitializeComponent();
            Presenter = new ListSRMixesFilterPresenter(dataPassing);
            // Data bindings on this page and its child elements resolve against the presenter from
            // here on.
            BindingContext = Presenter;
            (dataPassing as ListSRMixesFilterRouter).SceneView = this;
        }
    }
}
