/*
 * Interactor contract for the project form. It covers loading and saving, an awaitable demo and
 * read-only check, asynchronous cancel, and routing to the location page. Address lookup returns a
 * list of AddressHelper entries or a lat/long string. It also refreshes the address from the data
 * store and sets a places ID or coordinates.
 */
using System.Collections.Generic;
using SharedCode.UI.Models;
using System.Threading.Tasks;

namespace Core.UI.Scene.NewProject
{
    public interface NewProjectBusinessLogic : IDetailInteractor
	{
        NewProjectDisplayLogic Presenter { get; set; }
		NewProjectRoutingLogic Router { get; set; }
		void LoadProject();
		void Save();
        Task CheckDemoAndReadyOnly();

        Task CancelAsync();

        void RouteToProjectLocationPage();

        Task<List<AddressHelper>> GetAddresses(string address);

        Task<string> GetLatLong(string address);

        void UpdateAddressFromDataStore();

        void SetPlacesID(string places_id);

        void SetLatLong(double lat, double lon);
    }
}
