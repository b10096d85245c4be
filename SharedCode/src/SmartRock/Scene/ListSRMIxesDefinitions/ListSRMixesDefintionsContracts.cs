/*
 * Declares the data store that a mix definitions list scene shares through its data-passing
 * interface: a title, a list of strings, location fields and filter fields. The store extends
 * INotifyPropertyChanged, so an implementation can raise change notifications for bound views.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Core.BLE.Models;
using Core.UI;
using Core.UI.Scene.ListSRMixes;
using Newtonsoft.Json;
using Core.DAL.DBModel;
using Core.Utility;

using SmartRock.Annotations;
using SharedCode.UI.Scene.ListProducerMixes;

namespace SmartRock.Scene.ListSRMIxesDefinitions
{
    // MARK: - Data Passing
    public interface ListSRMixesDefinitonsDataStore : INotifyPropertyChanged
    {
        string Title { get; set; }
        List<string> ListItemsSource { get; set; }
        string Province { get; set; }
        string Country { get; set; }
        string City { get; set; }
        FilterFields FilterFields { get; set; }
    }
    public interface ListSRMixesDefintionsDataPassing
    {
        ListSRMixesDefinitonsDataStore DataStore { get; set; }
    }
}
