/*
 * Shows a map that starts centred on the stored latitude and longitude with a pin there, and keeps
 * at most one pin on it. The constructor builds the presenter from the data-passing object and
 * binds the page to it. A map tap moves the pin and passes the tap event to the presenter. The
 * menu item removes the pin and clears the presenter's location.
 */
using System;
using Core.Authentication;
using Core.Utility;
using Realms;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Position = Xamarin.Forms.Maps.Position;

using SharedCode.UI.Scene.ProjectLocation;
using Core.Utility.Custom;

namespace SharedCode.UI.Scene.ProjectLocation
{
    public partial class ProjectLocationPage : ContentPage
    {
        #region Variable

        private ProjectLocationDataPassing _projectLocationDataPassing;

        #endregion

        #region Controls

        ProjectLocationPresenter Presenter;

        #endregion

        #region Init

        public ProjectLocationPage(ProjectLocationDataPassing projectLocationDataPassing)
        {
            InitializeComponent();
            _projectLocationDataPassing = projectLocationDataPassing;

            Presenter = new ProjectLocationPresenter(_projectLocationDataPassing);

            BindingContext = Presenter;

            // Only a ProjectLocationRouter is given a reference back to this page.
            if (projectLocationDataPassing is ProjectLocationRouter router)
            {
                router.ScenePage = this;
            }

            double latitude = _projectLocationDataPassing.DataStore.Latitude;
            double longitude = _projectLocationDataPassing.DataStore.Longitude;

            Position position = new Position(latitude, longitude);

            // Distance takes metres, so the first view spans about 1 km around the stored point.
            projectLocationMap.MoveToRegion(MapSpan.FromCenterAndRadius(position, new Distance(1000)));

            PlacePin(position);
        }

        #endregion

        #region Event

        private void MapProjectLocation_OnMapClicked(object sender, MapClickedEventArgs e)
        {
            // The pin moves on the map first, then the presenter gets the tapped position.
            PlacePin(e.Position);

            Presenter.GetLocation(e);
        }

        #endregion

        #region MainMenuBar

        private void MenuItem_OnClicked(object sender, System.EventArgs e)
        {
            projectLocationMap.Pins.Clear();

            Presenter.ClearLocation();
        }

        #endregion

        #region Supporting

        private void PlacePin(Position pos)
        {
            Pin pin = new Pin()
            {
                Position = pos,
                Label = "",
                Address = "",
                Type = PinType.Place,
            };

            // Clearing first means each new pin replaces the previous one.
            projectLocationMap.Pins.Clear();
            projectLocationMap.Pins.Add(pin);
        }

        #endregion
    }
}
