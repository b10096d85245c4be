/*
 * Backs the location filter page. It shows the chosen country, province and city from the shared
 * filter fields, and opens a definitions page listing the values that fit the choices made so far.
 * The constructor makes sure the fields exist and listens to their changes to refresh all three
 * labels. Done removes that listener and goes back.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Core.Utility;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ListProducerMixes;
using SharedCode.UI.Scene.ListSRMIxesDefinitions;
using SmartRock.Scene.ListSRMixesFilter;
using Xamarin.Forms;

namespace Core.UI.Scene.ListSRMixesFilter
{
    /// <summary>
    /// Presenter of the location filter of the producers' mixes: country, province and city, each
    /// picked from the places where the producers have plants.
    /// </summary>
    public class ListSRMixesFilterPresenter : PresenterBase
    {
        private readonly ListSRMixesFilterRoutingLogic _router;

        public ListSRMixesFilterDataStore DataStore { get; private set; }

        public ListSRMixesFilterPresenter(ListSRMixesFilterDataPassing dataPassing)
        {
            _router = dataPassing as ListSRMixesFilterRoutingLogic;
            DataStore = dataPassing?.DataStore;
            // Creating the fields here means the labels, the option narrowing and the definitions
            // page all work on one instance.
            if (DataStore != null && DataStore.FilterFields == null)
            {
                DataStore.FilterFields = new FilterFields();
            }
            if (DataStore?.FilterFields != null)
            {
                DataStore.FilterFields.PropertyChanged += FilterFields_PropertyChanged;
            }
            DisplayTitle(StringService.GetLocalizedString("list_srmixes_filter"));
            DisplayButtonText(StringService.GetLocalizedString("all_done"));
            SetButtomButtonEnable(true);
        }

        private void FilterFields_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change of the filter fields refreshes all three bound labels, whichever property
            // changed.
            OnPropertyChanged(nameof(Country));
            OnPropertyChanged(nameof(Province));
            OnPropertyChanged(nameof(City));
        }

        /// <summary>
        /// With no data store or no options, the pickers open with an empty list.
        /// </summary>
        private List<FilterOptionsHelper> Options => DataStore?.FilterOptions ?? new List<FilterOptionsHelper>();

        public string Country => DataStore?.FilterFields?.Country;
        public string Province => DataStore?.FilterFields?.Province;
        public string City => DataStore?.FilterFields?.City;

        public bool IsSaveButtonEnabled => true;

        public Command GoToCountryDefinitions => new Command(() => OpenDefinitions("Country",
            Options.Select(option => option.Country)));

        /// <summary>
        /// Provinces of the chosen country, or of all countries when none is chosen.
        /// </summary>
        public Command GoToProvinceDefinitions => new Command(() => OpenDefinitions("Province",
            Options.Where(option => Same(Country, option.Country)).Select(option => option.Region)));

        /// <summary>
        /// Cities are narrowed by both the chosen country and the chosen province, and each empty
        /// choice widens the list. For example, with only a country chosen, every city of that
        /// country is offered.
        /// </summary>
        public Command GoToCityDefinitions => new Command(() => OpenDefinitions("City",
            Options.Where(option => Same(Country, option.Country) && Same(Province, option.Region)).Select(option => option.City)));

        private static bool Same(string filter, string value)
        {
            // A null or empty filter matches any value. Otherwise the match ignores case, so
            // "canada" matches "Canada".
            return string.IsNullOrEmpty(filter) || string.Equals(filter, value, System.StringComparison.OrdinalIgnoreCase);
        }

        private void OpenDefinitions(string title, IEnumerable<string> values)
        {
            // Empty values are dropped, duplicates removed and the rest sorted. The same filter
            // fields instance is passed on, so a choice saved on it raises the handler that
            // refreshes this page.
            _router?.RouteToDefinitionsPage(new ListSRMixesDefinitionsInteractor
            {
                Title = title,
                ListItemsSource = values.Where(value => !string.IsNullOrEmpty(value)).Distinct().OrderBy(value => value).ToList(),
                Country = Country,
                Province = Province,
                City = City,
                FilterFields = DataStore?.FilterFields
            });
        }

        /// <summary>
        /// Done: the mixes list follows the filter fields, so the page only closes.
        /// </summary>
        protected override void ExecuteBottomButtonCommand()
        {
            if (DataStore?.FilterFields != null)
            {
                DataStore.FilterFields.PropertyChanged -= FilterFields_PropertyChanged;
            }
            _router?.RouteBack();
        }
    }
}
