/*
 * Builds a grouped, searchable list of concrete mixes for the current company and, in Selection
 * mode, hands back the mix the user picks. LoadData merges the active mixes from the local store
 * with the approved producer mixes into a cache. Search filters and groups that cache into the
 * presenter's ProducerMixes. Refresh, store notifications and the heartbeat all end in one of
 * these two. Search shows nothing until Presenter is assigned, and the store subscription is
 * replaced on each SubscriptDBUpdate and released by UnsubscripbDBUpdate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.SyncTasks;
using Core.Utility;
using Core.Utility.DialogUtil;
using Core.Utility.Services;
using Realms;
using SharedCode.UI.Models;
using SmartRock.SyncTasks;
using Xamarin.Forms;

namespace Core.UI.Scene.ListUnifiedMixes
{
    /// <summary>
    /// Interactor of the unified mixes list of SmartConcrete companies: the company's own mixes
    /// and the mixes producers approved for it, grouped by producer; picks a mix for a sensor in
    /// Selection mode.
    /// </summary>
    public class ListUnifiedMixesInteractor : ListUnifiedMixesBusinessLogic, ListUnifiedMixesDataStore
    {
        #region variables
        private readonly DALServiceManager _dbwork = DALServiceManager.UISingleton();
        private IDisposable _dbSubscription;
        /// <summary>
        /// Cache that Search filters; LoadData replaces it on every call and it is never null.
        /// </summary>
        private List<ConcreteMix> _mixes = new List<ConcreteMix>();
        private ConcreteMix _selectedConcreteMix;
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        #region VIP
        public ListUnifiedMixesRouter Router { get; set; }
        public ListUnifiedMixesPresenter Presenter { get; set; }
        #endregion

        #region DataStore
        /// <summary>
        /// Selection changes the subtitle, disables the add button, marks the chosen row and makes
        /// a tap return the mix instead of opening it.
        /// </summary>
        public OpenType OpenFor { get; set; } = OpenType.List;

        public ConcreteMix SelectedConcreteMix
        {
            get { return _selectedConcreteMix; }
            set
            {
                _selectedConcreteMix = value;
                // CallerMemberName supplies "SelectedConcreteMix", so a listener on this store
                // learns when a mix was picked.
                OnPropertyChanged();
            }
        }
        #endregion

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Load and display
        public void LoadData()
        {
            // A null result from the store becomes an empty list, so AddRange and Search never see
            // null.
            _mixes = _dbwork.GetActiveMixes()?.ToList() ?? new List<ConcreteMix>();
            // The producers' mixes approved for the company, as SyncApprovedProducerMix stored them.
            var approved = _dbwork.GetApprovedProducerMix(Account.Current.CompanyUUID)?.MixUUIDS ?? Enumerable.Empty<string>();
            // Approved UUIDs already in the active list are skipped, and UUIDs the store cannot
            // resolve are dropped. For example, active [A, B] with approved [B, C, X], where X is
            // missing, gives [A, B, C].
            _mixes.AddRange(approved.Where(uuid => _mixes.All(mix => mix.UUID != uuid)).Select(_dbwork.GetMixByUUID).Where(mix => mix != null));
            Search();
        }

        /// <summary>
        /// Mixes whose name, plant or producer holds the search text; mixes without a producer are
        /// the company's own and are grouped under its name.
        /// </summary>
        public void Search()
        {
            // Without a presenter there is no search text and no target, so the cache stays filled
            // but nothing is shown.
            if (Presenter == null)
            {
                return;
            }
            // The text is trimmed, so a search of only spaces counts as empty and matches every
            // mix.
            var searchText = Presenter.FilterFormFields?.SearchText?.Trim();
            bool isSelection = OpenFor == OpenType.Selection;
            var ownGroupName = Account.Current.CompanyName ?? StringService.GetLocalizedString("mixes_title");
            // Deleted mixes are always left out, and the search is a case-insensitive substring
            // test on name, plant or producer. Mixes without a producer are grouped under the
            // company name, or the localized title when the account has none. Groups are ordered
            // by key and mixes by name, and a row is marked only in Selection mode when its UUID
            // equals SelectedConcreteMix's. E.g. "north" keeps a mix whose plant is "North Yard".
            var groups = _mixes
                .Where(mix => !mix.IsDeleted && (string.IsNullOrEmpty(searchText)
                    || Contains(mix.Name, searchText) || Contains(mix.Plant, searchText) || Contains(mix.Producer, searchText)))
                .GroupBy(mix => string.IsNullOrEmpty(mix.Producer) ? ownGroupName : mix.Producer)
                .OrderBy(group => group.Key)
                .Select(group => new UnifiedMixGroup(group.Key, group
                    .OrderBy(mix => mix.Name)
                    .Select(mix => new UnifiedMixListHelper(mix, isSelection && SelectedConcreteMix?.UUID == mix.UUID, true))))
                .ToList();
            Presenter.ProducerMixes = groups;
            // An empty result hides the list instead of showing empty groups.
            Presenter.IsListVisible = groups.Any();
        }

        private static bool Contains(string text, string part)
        {
            // A null field counts as empty text, so it never matches the non-empty search text
            // this is called with.
            return (text ?? string.Empty).IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public void RefreshDateUpdate()
        {
            // The heartbeat only reruns the filter over the cached mixes; it does not reload from
            // the store.
            Search();
        }

        /// <summary>
        /// Syncs the company's data and the mixes approved for it, then shows the stored mixes.
        /// </summary>
        public async Task RefreshDataAsync()
        {
            try
            {
                // Each sync sits in its own try, so a failed project sync does not stop the
                // approved-mix sync.
                await SyncCloudTaskManager.SyncProjects(true);
            }
            catch (Exception e)
            {
                // A failed sync still shows what the store holds.
                Logger.Debug(e);
            }
            try
            {
                // Without a company UUID the approved-mix sync is skipped.
                if (!string.IsNullOrEmpty(Account.Current.CompanyUUID))
                {
                    await SyncApprovedProducerMixTaskManager.SyncApprovedProducerMix(Account.Current.CompanyUUID);
                }
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }
            // LoadData updates the presenter's bound properties, so after the awaits it is posted
            // to the main thread.
            Device.BeginInvokeOnMainThread(LoadData);
        }
        #endregion

        #region Subscriptions
        public void SubscriptDBUpdate()
        {
            // Disposing the previous subscription first keeps a repeated call from leaving two
            // live handlers.
            UnsubscripbDBUpdate();
            // Every change notification reruns the whole LoadData, including the approved-mix
            // lookups, not just the filter.
            _dbSubscription = _dbwork.GetActiveMixesResult()?.SubscribeForNotifications((sender, changes, error) => LoadData());
        }

        public void UnsubscripbDBUpdate()
        {
            _dbSubscription?.Dispose();
            _dbSubscription = null;
        }

        public void SubscriptHeartBeat()
        {
            // This interactor is the subscriber, so UnsubscriptHeartBeat removes exactly this
            // registration.
            MessagingCenter.Subscribe<HeartBeat>(this, "application_heartbeated", args => Device.BeginInvokeOnMainThread(RefreshDateUpdate));
        }

        public void UnsubscriptHeartBeat()
        {
            MessagingCenter.Unsubscribe<HeartBeat>(this, "application_heartbeated");
        }
        #endregion

        #region IInteractor
        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(StringService.GetLocalizedString("mixes_title"), true);
        }

        public void UpdateSubtitle()
        {
            Presenter?.DisplaySubtitle(OpenFor == OpenType.Selection ? StringService.GetLocalizedString("assign_mix_text") : string.Empty);
        }

        public void UpdateBottomButton()
        {
            // Adding is possible only outside Selection mode and only when the account has the mix
            // grant.
            Presenter?.SetButtomButtonEnable(OpenFor != OpenType.Selection && Account.Current.MixGranted);
        }
        #endregion

        #region Actions
        public async void Add()
        {
            await ServiceLocator.GetService<INavigationService>().NavigateModalAsync("NewMaturityCalibration");
        }

        /// <summary>
        /// In Selection mode the picked mix is handed back and the list closes; otherwise the mix
        /// opens in its form.
        /// </summary>
        public async void OnItemSelected(UnifiedMixListHelper selectedHelper)
        {
            if (selectedHelper?.Mix == null)
            {
                return;
            }
            if (OpenFor == OpenType.Selection)
            {
                // Assigning the store's selected mix raises PropertyChanged before the page
                // closes.
                SelectedConcreteMix = selectedHelper.Mix;
                Router?.RouteBack();
                return;
            }
            // Outside Selection mode the mix opens in the same modal form Add uses, with the mix
            // as its parameter.
            await ServiceLocator.GetService<INavigationService>().NavigateModalAsync("NewMaturityCalibration", selectedHelper.Mix);
        }

        public async Task DeleteAsync(ConcreteMix ConcreteMixAllItems)
        {
            // Without the edit grant nothing happens; otherwise the user confirms in a prompt that
            // names the mix.
            if (ConcreteMixAllItems == null || !Account.Current.EditGranted)
            {
                return;
            }
            if (!await Dialog.ConfirmAsync(null,
                StringService.GetLocalizedString("all_delete") + "  " + ConcreteMixAllItems.Name,
                StringService.GetLocalizedString("all_ok_uppercase"),
                StringService.GetLocalizedString("all_cancel_uppercase")))
            {
                return;
            }
            // On success, other pages are told through "i_update_data", a success message shows
            // and the list is reloaded from the store. On failure only the failure message shows.
            if (_dbwork.MarkDeleted(ConcreteMixAllItems, true))
            {
                MessagingCenter.Send<object, object>(this, "i_update_data", null);
                Presenter?.DisplaySuccess(StringService.GetLocalizedString("mixes_deleted"));
                LoadData();
            }
            else
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("mixes_deleted_failure"));
            }
        }
        #endregion
    }
}
