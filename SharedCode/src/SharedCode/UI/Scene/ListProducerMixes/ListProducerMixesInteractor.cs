/*
 * Builds producer groups from the producers in the local store. It takes producers in name order
 * and walks their non-deleted plants, recording each plant's place as a filter option. Plants the
 * filter rejects are skipped, and from the rest it keeps the non-deleted mixes that match the
 * search. Each kept mix is tagged with whether the company's approved set holds its UUID, and
 * producers left with no mix are dropped. A filter change, a search or a refresh reruns LoadData;
 * the refresh syncs producers twice and then the approved mixes, logging failures instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.DAL.APICloudServices;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Scene.ListSRMixesFilter;
using Core.UI.SyncTasks;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Services;
using SmartRock.Scene.ListSRMixesFilter;
using SmartRock.SyncTasks;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ListProducerMixes
{
    /// <summary>
    /// Lists the producers' mixes stored on the device, grouped by producer and narrowed by the
    /// location filter and the search text; a mix the company may not use yet can be requested.
    /// It also serves the filter page as its data store, so the filter it sets is the one used
    /// here.
    /// </summary>
    public class ListProducerMixesInteractor : ListProducerMixesDataStore, ListSRMixesFilterDataStore
    {
        private readonly DALServiceManager _dbwork = DALServiceManager.UISingleton();
        private FilterFields _filterFields;
        /// <summary>
        /// An empty string means no search; Search stores the text trimmed.
        /// </summary>
        private string _searchText = "";

        public ListProducerMixesInteractor()
        {
            // The property setter is used so the change handler is attached from the start.
            FilterFields = new FilterFields();
        }

        public ListProducerMixesRouter Router { get; set; }
        public ListProducerMixesPresenter Presenter { get; set; }

        public List<FilterOptionsHelper> FilterOptions { get; set; } = new List<FilterOptionsHelper>();

        /// <summary>
        /// A change of any filter value reloads the list.
        /// </summary>
        public FilterFields FilterFields
        {
            get => _filterFields;
            set
            {
                // The handler is detached from the old object, so a replaced FilterFields no
                // longer triggers reloads.
                if (_filterFields != null)
                {
                    _filterFields.PropertyChanged -= FilterFields_PropertyChanged;
                }
                // Assigning null gives a fresh FilterFields, so the property is never null.
                _filterFields = value ?? new FilterFields();
                _filterFields.PropertyChanged += FilterFields_PropertyChanged;
            }
        }

        private void FilterFields_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            LoadData();
        }

        /// <summary>
        /// A HashSet makes each mix's lookup in LoadData constant time; without an approved record
        /// the set is empty, and every mix shows as not approved.
        /// </summary>
        private HashSet<string> ApprovedMixUUIDs()
        {
            var approved = _dbwork.GetApprovedProducerMix(Account.Current.CompanyUUID);
            return approved == null ? new HashSet<string>() : new HashSet<string>(approved.MixUUIDS);
        }

        public void LoadData()
        {
            var approved = ApprovedMixUUIDs();
            var groups = new List<ProducerMixGroup>();
            var options = new List<FilterOptionsHelper>();

            // The store answers null, not an empty list, when it holds no producer.
            foreach (var producer in (_dbwork.GetActiveProducers() ?? Enumerable.Empty<Producer>()).OrderBy(p => p.Name))
            {
                // A producer with a null name gets an empty header.
                var group = new ProducerMixGroup(producer.Name ?? "");
                foreach (var plant in producer.Plants.Where(p => !p.IsDeleted))
                {
                    // Options are collected before the filter test, one per non-deleted plant with
                    // duplicates kept, so the filter page still offers places the current filter
                    // hides.
                    options.Add(new FilterOptionsHelper { Country = plant.Country, Region = plant.State, City = plant.City });
                    if (!FilterFields.Matches(plant.Country, plant.State, plant.City))
                    {
                        continue;
                    }

                    foreach (var mix in plant.Mixes.Where(m => !m.IsDeleted))
                    {
                        // Empty search text matches every mix; otherwise the match is a
                        // case-insensitive substring of the mix name or the plant name, so "north"
                        // matches every mix of a plant named "North Yard".
                        bool found = string.IsNullOrEmpty(_searchText)
                            || (mix.Name ?? "").IndexOf(_searchText, StringComparison.OrdinalIgnoreCase) >= 0
                            || (plant.Name ?? "").IndexOf(_searchText, StringComparison.OrdinalIgnoreCase) >= 0;
                        if (found)
                        {
                            group.Add(new ProducerMixListHelper(mix, plant, approved.Contains(mix.UUID)));
                        }
                    }
                }

                if (group.Count > 0)
                {
                    groups.Add(group);
                }
            }

            // FilterOptions is replaced on every load, even when no presenter is attached.
            FilterOptions = options;
            if (Presenter != null)
            {
                Presenter.ProducerMixes = groups;
                Presenter.IsListVisible = groups.Count > 0;
                // The button follows the options from all plants, so it stays enabled when the
                // filter hides every group.
                Presenter.FilterButtonEnabled = options.Count > 0;
            }
        }

        public void Search(string searchText)
        {
            // Null or whitespace-only text becomes empty and shows every mix.
            _searchText = searchText?.Trim() ?? "";
            LoadData();
        }

        /// <summary>
        /// Fetches the producers with their plants and mixes and the mixes the company may use,
        /// then reloads.
        /// </summary>
        public async Task RefreshDataAsync()
        {
            try
            {
                // The producers' sync skips mixes; a second pass brings the plants' mixes.
                await SyncCloudTaskManager.SyncProducers(true);
                await SyncCloudTaskManager.SyncProducers(true, null, CloudServiceManager.SyncProducerScope.MixesOnly);
                // Fetches the approved mixes for the current account's company.
                await SyncApprovedProducerMixTaskManager.SyncApprovedProducerMix(Account.Current.CompanyUUID);
            }
            catch (Exception ex)
            {
                // A failure in any sync is only logged, and it skips the syncs after it; the list
                // still reloads from whatever is stored.
                Logger.Debug(ex);
            }
            // The reload is posted to the main thread, where the presenter's bound properties
            // change.
            Device.BeginInvokeOnMainThread(LoadData);
        }

        /// <summary>
        /// The menu of a mix: request access, unless the company may already use it.
        /// </summary>
        public void OpenSelectionMenu(ConcreteMix mix)
        {
            if (mix == null)
            {
                return;
            }

            // Approval is read again from the store when the menu opens, not taken from the row,
            // so a mix approved by a later sync gets the alert.
            if (ApprovedMixUUIDs().Contains(mix.UUID))
            {
                Presenter?.DisplayAlert(mix.Name, StringService.GetLocalizedString("producer_mix_already_approved"));
                return;
            }

            var menuItems = new List<ImageMenuItem>
            {
                new ImageMenuItem
                {
                    Image = "all_sendicon.png",
                    Title = StringService.GetLocalizedString("producer_mix_request_access"),
                    Command = new Command(async () => await RequestMixAccess(mix))
                }
            };
            Presenter?.DisplayMoreMenu(mix.Name, menuItems);
        }

        public async Task RequestMixAccess(ConcreteMix mix)
        {
            // sent stays false when the request throws, so a thrown error and a false answer both
            // show the generic failure.
            bool sent = false;
            try
            {
                sent = await RequestMixAccessTaskManager.RequestMixAccess(mix.UUID);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }

            if (sent)
            {
                Presenter?.DisplaySuccess(StringService.GetLocalizedString("producer_mix_request_sent"));
            }
            else
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("all_generic_errormsg"));
            }
        }

        public void NavigateToFilterPage()
        {
            // The filter page receives this interactor itself, so it edits this FilterFields and
            // its changes reload this list.
            Router?.RouteToFilterPage(this);
        }

        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(StringService.GetLocalizedString("producer_mixes_title"), true);
        }
    }
}
