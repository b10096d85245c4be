using Core.Utility.Custom;

namespace SharedCode.UI.Scene.ListProducerMixes
{
    /// <summary>
    /// Location filter of the producers' mixes. Empty values do not filter. Each change is
    /// raised, so the mix list can reload when the filter pages set a value.
    /// </summary>
    public class FilterFields : ObservableObject
    {
        private string _country;
        private string _province;
        private string _city;

        public string Country { get => _country; set => SetProperty(ref _country, value); }

        public string Province { get => _province; set => SetProperty(ref _province, value); }

        public string City { get => _city; set => SetProperty(ref _city, value); }

        /// <summary>
        /// True when a plant at these places passes the filter (case-insensitive).
        /// </summary>
        public bool Matches(string country, string province, string city)
        {
            return Same(Country, country) && Same(Province, province) && Same(City, city);
        }

        private static bool Same(string filter, string value)
        {
            return string.IsNullOrEmpty(filter) || string.Equals(filter, value, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
