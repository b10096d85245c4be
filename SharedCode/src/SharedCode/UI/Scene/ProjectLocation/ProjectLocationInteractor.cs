/*
 * Lets the user pick a project location by tapping a map. The tapped point's coordinates are
 * turned into an address and place id through a reverse-geocoding request, then shown through the
 * presenter as address text and a map pin. UpdateLocation copies the chosen values into a new
 * NewProjectInteractor and hands it to the router to return to the new-project page. Address,
 * Latitude, Longitude and PlaceID are shared state that GetLocation or ClearLocation must set
 * before UpdateMapPin or UpdateLocation read them. The save button starts disabled in
 * UpdateBottomButton and is enabled once a location is picked or cleared.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Services;
using Core.UI.Scene.NewProject;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms.Maps;
using Position = Xamarin.Forms.Maps.Position;
using System.Threading.Tasks;

namespace SharedCode.UI.Scene.ProjectLocation
{
    /**\ingroup SmartRock_ios
     * \class ProjectLocationInteractor
     *
     * \brief Class to process the command from presenter and provide data to the presenter.
     * \anchor ProjectInteractor_anchor
     */

    public class ProjectLocationInteractor : ProjectLocationDataStore, INotifyPropertyChanged
    {
        // Session token sent with each geocoding request
        string gmapSessionID = Guid.NewGuid().ToString();
        /// <summary>
        /// Construct a new instance of Interactor.
        /// </summary>
        public ProjectLocationInteractor()
        {

        }
		/// <summary>
		/// The PropertyChanged event.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		
		#region properties

        public ProjectLocationRouter Router { get; set; }

        public ProjectLocationPresenter Presenter { get; set; }

        public ProjectLocationDataStore DataStore { get; set; }

        public string Address { get; set; }

        public double Longitude { get; set; }

        public double Latitude { get; set; }

        private string _placeid = null;
        /// <summary>
        /// Empty after a failed lookup or a clear, and null before any lookup; UpdateLocation
        /// copies it into FormFields.PlacesID unchanged.
        /// </summary>
        public string PlaceID
        {
            get { return _placeid; }
            set
            {
                _placeid = value;
            }
        }

		/// <summary>
		/// The current project
		/// </summary>
		public Project Project { get; set; }

		/// <summary>
		/// The current project created on view controller
		/// </summary>
		public Project CreatedProject { get; set; }

		/// <summary>
		/// The form fields
		/// </summary>
		public ProjectFormFields FormFields { get; set; }
		#endregion

		/// <summary>
		/// Get the location
		/// </summary>
		/// <param name="e">Event object.</param>
		public async Task GetLocation(MapClickedEventArgs e)
        {
            Longitude = e.Position.Longitude;
            Latitude = e.Position.Latitude;
            // Coordinates must be stored before this await, because FormatAddress builds its
            // request, and any fallback text, from Latitude and Longitude.
            Address = await FormatAddress();
            Presenter.Address = Address;

            // UpdateMapPin reads Address, so it must run after the awaited lookup has set it.
            UpdateMapPin();

            this.Presenter?.SetButtomButtonEnable(true);
        }

        private async Task<string> FormatAddress()
        {
            var outputString = string.Empty;
            // Invariant culture keeps '.' as the decimal separator in the coordinates, whatever
            // the device locale.
            var response = await HttpServiceManager.GetStringAsync(requestUri: string.Format(CultureInfo.InvariantCulture, "{0}?latlng={1}, {2}&result_type=street_address&key={3}&sessiontoken={4}", "https://maps.googleapis.com/maps/api/geocode/json", Latitude, Longitude, "<GOOGLE_MAPS_API_KEY>", gmapSessionID));
            dynamic parsedResponse = JsonConvert.DeserializeObject(response);
            // Only an "OK" status takes the first result's formatted address and place id.
            if (parsedResponse.status == "OK")
            {
                var firstResult = parsedResponse.results[0];
                outputString = firstResult.formatted_address;
                string placeId = firstResult.place_id;
                PlaceID = placeId;
            }
            else
            {
                // Clearing the place id keeps an earlier lookup's id from being saved with
                // coordinates it no longer matches.
                PlaceID = string.Empty;
                outputString = this.FormatLatitudeLongitude();
            }
            return outputString;
        }

        /// <summary>
        /// Turns decimal degrees into degrees, minutes and seconds with a hemisphere letter. For
        /// example, Latitude -33.26 gives degrees -33, minutes (int)(-0.26 × 60) = -15, which
        /// truncates toward zero, and seconds about -36. Math.Abs drops the signs, and the negative
        /// value selects "S", giving 33°15'36"S.
        /// </summary>
        private string FormatLatitudeLongitude()
        {
            var locationString = string.Empty;

            // Get integer portion
            var latitudeDegrees = (int)Latitude;
            var latitudeMinutes = (int)((Latitude - latitudeDegrees) * 60);
            // The seconds are the fraction left once whole minutes are taken off, so they stay
            // below 60.
            var latitudeSeconds = ((Latitude - latitudeDegrees) - (latitudeMinutes / 60d)) * 3600;

            locationString = locationString + string.Format("{0}°{1}'{2:##.##}\"", Math.Abs(latitudeDegrees), Math.Abs(latitudeMinutes), Math.Abs(latitudeSeconds)) + ((Latitude >= 0) ? "N  " : "S  ");

            var longitudeDegrees = (int)Longitude;
            var longitudeMinutes = (int)((Longitude - longitudeDegrees) * 60);
            var longitudeSeconds = ((Longitude - longitudeDegrees) - (longitudeMinutes / 60d)) * 3600;

            locationString = locationString + string.Format("{0}°{1}'{2:##.##}\"", Math.Abs(longitudeDegrees), Math.Abs(longitudeMinutes), Math.Abs(longitudeSeconds)) + ((Longitude >= 0) ? "E  " : "W  ");

            return locationString;
        }

        /// <summary>
        /// Update location in the NewProjectViewController
        /// </summary>
        public void UpdateLocation()
        {
            this.FormFields.PlacesID = PlaceID;
            // The location values travel back to the new-project page through a fresh interactor
            // that also carries the current form, project and created project.
            var projectInteractor = new NewProjectInteractor()
            {
                form = this.FormFields,
                Project = this.Project,
                Address = Address,
                Latitude = Latitude,
                Longitude = Longitude,
                CreatedProject = CreatedProject
            };

            this.Router.RouteBackToNewProjectPage(projectInteractor);
        }

        /// <summary>
        /// Updates the Save button by description.
        /// </summary>
        public void UpdateBottomButton()
        {
            var descriptionText = "";

            descriptionText = StringService.GetLocalizedString("save_text");
            this.Presenter?.DisplayButtonText(descriptionText);
            // Disabled until GetLocation or ClearLocation enables it, so saving needs a pick or a
            // clear first.
            this.Presenter?.SetButtomButtonEnable(false);
        }

        /// <summary>
        /// Updates the toolbar Title
        /// </summary>
        public void UpdateTitle()
        {
            // With no project there is no name to show, so the title is left as it is.
            if (Project == null)
            {
                return;
            }

            string titleString = string.Empty;
            titleString = Project.Name;

            if (!string.IsNullOrEmpty(titleString))
            {
                this.Presenter?.DisplayTitle(titleString, false);
            }
        }

        /// <summary>
        /// Update pin with address
        /// </summary>
        public void UpdateMapPin()
        {
            var latitude = this.Latitude;
            var longitude = this.Longitude;

            // Each call replaces the presenter's pin, so only the latest picked point is shown.
            this.Presenter.Pin = new Pin()
            {
                Position = new Position(latitude, longitude),
                Label = this.Address,
                Address = this.Address,
                Type = PinType.Place
            };
        }

        /// <summary>
        /// Resets the location to an empty address and place id with coordinates 0, 0, yet still
        /// enables the button so the cleared state can be saved.
        /// </summary>
        public void ClearLocation()
        {
            this.Address = string.Empty;
            this.Presenter.Address = this.Address;
            this.PlaceID = string.Empty;
            // just reset GPS to 0
            this.Latitude = 0;
            this.Longitude = 0;

            this.Presenter?.SetButtomButtonEnable(true);
        }
    }
}
