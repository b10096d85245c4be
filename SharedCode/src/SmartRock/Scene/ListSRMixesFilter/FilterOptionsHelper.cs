/*
 * Holds the city, region and country values for a mix-list filter as bindable properties. Each
 * setter stores the value and then raises PropertyChanged with the public property's name, so
 * bound views refresh on every assignment, even when the value has not changed.
 */
using Core.Utility.Custom;

namespace SmartRock.Scene.ListSRMixesFilter
{
    public class FilterOptionsHelper : ObservableObject
    {
        private string _city { get; set; }
        /**
         * City Name autofills
         */
        public string City { get => _city; set
            {
                _city = value;
                OnPropertyChanged(nameof(City));
            }
        }

        private string _region { get; set; }

        /**
         * Region or State Name autofills
         */
        public string Region { get => _region; set
            {
                _region = value;
                OnPropertyChanged(nameof(Region));
            }
        }

        private string _country { get; set; }
        /**
         * Country autofills
         */
        public string Country { get => _country; set
            {
                _country = value;
                OnPropertyChanged(nameof(Country));
            }
        }

    
    }
}
