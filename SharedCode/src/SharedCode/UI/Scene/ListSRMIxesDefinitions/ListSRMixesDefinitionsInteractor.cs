using System.Collections.Generic;
using System.Linq;
using Core.Utility.Custom;
using SharedCode.UI.Scene.ListProducerMixes;
using SmartRock.Scene.ListSRMIxesDefinitions;
using Syncfusion.ListView.XForms;

namespace SharedCode.UI.Scene.ListSRMIxesDefinitions
{
    /// <summary>
    /// Picks one value of the mix filter: a country, a province or a city, as Title says. The
    /// pick is written to the matching property and to the shared filter fields, and the page
    /// closes.
    /// </summary>
    public class ListSRMixesDefinitionsInteractor : ObservableObject, ListSRMixesDefinitonsDataStore
    {
        private string _title;
        private List<string> _listItemsSource = new List<string>();
        private string _province;
        private string _country;
        private string _city;
        private FilterFields _filterFields = new FilterFields();

        public ListSRMixesDefinitionsRouter Router { get; set; }
        public ListSRMixesDefinitionsPresenter Presenter { get; set; }

        /// <summary>
        /// "Country", "Province" or "City".
        /// </summary>
        public string Title { get => _title; set => SetProperty(ref _title, value); }

        public List<string> ListItemsSource { get => _listItemsSource; set => SetProperty(ref _listItemsSource, value); }

        public string Province { get => _province; set => SetProperty(ref _province, value); }

        public string Country { get => _country; set => SetProperty(ref _country, value); }

        public string City { get => _city; set => SetProperty(ref _city, value); }

        public FilterFields FilterFields { get => _filterFields; set => SetProperty(ref _filterFields, value); }

        /// <summary>
        /// The value currently chosen for this page's Title.
        /// </summary>
        public string CurrentValue()
        {
            switch (Title)
            {
                case "Country":
                    return Country;
                case "Province":
                    return Province;
                case "City":
                    return City;
                default:
                    return null;
            }
        }

        /// <summary>
        /// A new country clears province and city, and a new province clears the city, since
        /// they may not lie inside the new choice.
        /// </summary>
        public void UpdateFilterSelection(object sender, ItemSelectionChangedEventArgs e)
        {
            var selected = e?.AddedItems?.FirstOrDefault() as string;
            // Showing the value already chosen as selected is not a new pick.
            if (selected == null || selected == CurrentValue())
            {
                return;
            }

            switch (Title)
            {
                case "Country":
                    Country = selected;
                    Province = null;
                    City = null;
                    FilterFields.Province = null;
                    FilterFields.City = null;
                    FilterFields.Country = selected;
                    break;
                case "Province":
                    Province = selected;
                    City = null;
                    FilterFields.City = null;
                    FilterFields.Province = selected;
                    break;
                case "City":
                    City = selected;
                    FilterFields.City = selected;
                    break;
            }

            Router?.RouteBack();
        }
    }
}
