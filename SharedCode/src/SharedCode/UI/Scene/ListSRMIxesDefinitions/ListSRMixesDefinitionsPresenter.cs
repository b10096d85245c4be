/*
 * Links the filter-value picker's pieces and fills its view. The constructor takes the router as
 * data passing, reads the data store the router carries and uses it as the interactor. It then
 * points the interactor back at the router and this presenter, loads the values and shows a
 * localized title. The router's DataStore must already be set to a
 * ListSRMixesDefinitionsInteractor; any other store leaves Interactor null and the constructor
 * throws.
 */
using System.Collections.Generic;
using Core.Utility.Services;
using SharedCode.UI.Models;
using SmartRock.Scene.ListSRMIxesDefinitions;
using Core.Utility;

namespace SharedCode.UI.Scene.ListSRMIxesDefinitions
{
    /// <summary>
    /// Presenter for the list of filter values; the router is the data passing, and its data
    /// store must be the interactor.
    /// </summary>
    public class ListSRMixesDefinitionsPresenter : PresenterBase
    {
        private List<string> _filterItems = new List<string>();

        public ListSRMixesDefintionsDataPassing DataPassing { get; set; }
        public ListSRMixesDefinitionsRouter Router { get; set; }
        public ListSRMixesDefinitionsInteractor Interactor { get; set; }
        public ListSRMixesDefinitonsDataStore DataStore { get; set; }

        public ListSRMixesDefinitionsPresenter(ListSRMixesDefintionsDataPassing dataPassing)
        {
            DataPassing = dataPassing;
            Router = DataPassing as ListSRMixesDefinitionsRouter;
            DataStore = DataPassing.DataStore;
            Interactor = DataStore as ListSRMixesDefinitionsInteractor;
            // The interactor calls Router.RouteBack after a pick, so without this link the page
            // would not close.
            Interactor.Router = Router;
            Interactor.Presenter = this;

            // A null source becomes an empty list, so the view always gets a list.
            FilterItems = DataStore.ListItemsSource ?? new List<string>();
            DisplayTitle(TitleText(DataStore.Title));
        }

        /// <summary>
        /// The page title for the kind of value picked.
        /// </summary>
        private static string TitleText(string kind)
        {
            switch (kind)
            {
                case "Country":
                    return StringService.GetLocalizedString("new_mix_country_title");
                case "Province":
                    return StringService.GetLocalizedString("new_mix_state_province_title");
                case "City":
                    return StringService.GetLocalizedString("new_mix_city_title");
                default:
                    // Any other kind is shown as it is, without localization.
                    return kind;
            }
        }

        public List<string> FilterItems
        {
            get => _filterItems;
            set
            {
                _filterItems = value;
                // The change event fires only when the whole list is replaced, not when items are
                // added to it.
                OnPropertyChanged(nameof(FilterItems));
            }
        }

        /// <summary>
        /// The value already chosen, to show it selected.
        /// </summary>
        public object UpdatePreSelected()
        {
            return Interactor.CurrentValue();
        }
    }
}
