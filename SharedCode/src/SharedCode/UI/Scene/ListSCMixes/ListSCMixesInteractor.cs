/*
 * Groups the active mixes under plant names, sorted by plant and then by mix name, marks the mix
 * that is currently selected and hands the groups to the presenter. In Selection mode a tap sets
 * SelectedConcreteMix and routes back; in every other mode taps do nothing. Database changes
 * reload the list through a change subscription. The heartbeat, add and bottom button members do
 * nothing in this scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.DAL;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.SyncTasks;
using Core.Utility.Custom;
using Core.Utility.Services;
using Realms;
using SharedCode.UI.Models;
using Xamarin.Forms;
using Core.Utility;

namespace SharedCode.UI.Scene.ListSCMixes
{
    /// <summary>
    /// Lists the active mixes grouped by plant. In selection mode a tap stores the mix in
    /// SelectedConcreteMix, whose change tells the opener, and goes back.
    /// </summary>
    public class ListSCMixesInteractor : ObservableObject, ListSCMixesBusinessLogic, ListSCMixesDataStore
    {
        private ConcreteMix _selectedConcreteMix;
        /// <summary>
        /// Token of the database change subscription; it is null while no subscription is active.
        /// </summary>
        private IDisposable _dbSubscription;

        public DALServiceManager _dbwork = DALServiceManager.UISingleton();

        public ListSCMixesRoutingLogic Router { get; set; }
        public ListSCMixesDisplayLogic Presenter { get; set; }
        public OpenType OpenFor { get; set; }

        /// <summary>
        /// Raises PropertyChanged on every set after construction, which is the signal the opener
        /// waits for.
        /// </summary>
        public ConcreteMix SelectedConcreteMix
        {
            get => _selectedConcreteMix;
            set
            {
                _selectedConcreteMix = value;
                OnPropertyChanged(nameof(SelectedConcreteMix));
            }
        }

        public void LoadData()
        {
            var groups = new List<ConcreteMixList>();
            // Mixes with a null or empty plant go under the localized "other" header. The header
            // sorts by its own text among the plant names, so it is not always last.
            string otherHeader = StringService.GetLocalizedString("all_other");

            foreach (var plantGroup in _dbwork.GetActiveMixes()
                .GroupBy(mix => string.IsNullOrEmpty(mix.Plant) ? otherHeader : mix.Plant)
                .OrderBy(group => group.Key))
            {
                var group = new ConcreteMixList { Header = plantGroup.Key };
                foreach (var mix in plantGroup.OrderBy(m => m.Name))
                {
                    // Rows can be picked only in Selection mode.
                    var item = new DisplayedSCMix { DBEntity = mix, IsSelectable = OpenFor == OpenType.Selection };
                    // The selected mix is matched by UUID rather than by reference, so the same
                    // mix read by a new query still shows as selected.
                    item.IsSelected = SelectedConcreteMix != null && SelectedConcreteMix.UUID == mix.UUID;
                    group.Add(item);
                }
                groups.Add(group);
            }

            if (Presenter != null)
            {
                Presenter.PlantAndMixList = groups;
                // An empty result hides the list.
                Presenter.SetListVisable(groups.Count > 0);
            }
        }

        /// <summary>
        /// Only a pick in selection mode does anything; the plain list has no detail page.
        /// </summary>
        public void ClickOnItem(ConcreteMix dBEntity, bool isSelected = false)
        {
            if (dBEntity == null || OpenFor != OpenType.Selection || MultipleTapReceiver.IsMultipleTap)
            {
                return;
            }

            // The mix is set before RouteBack, so the opener is told of it before the page goes
            // back.
            SelectedConcreteMix = dBEntity;
            Router?.RouteBack();
        }

        public void SubscriptDBUpdate()
        {
            _dbSubscription?.Dispose();
            // Disposing first stops subscriptions from stacking; each notification rebuilds every
            // group.
            _dbSubscription = _dbwork.GetActiveMixesResult().SubscribeForNotifications((sender, changes, error) => LoadData());
        }

        public void UnsubscripbDBUpdate()
        {
            _dbSubscription?.Dispose();
            _dbSubscription = null;
        }

        /// <summary>
        /// This and the other empty members below do nothing in this scene.
        /// </summary>
        public void SubscriptHeartBeat()
        {
        }

        public void UnsubscriptHeartBeat()
        {
        }

        public void RefreshDateUpdate()
        {
        }

        public async Task RefreshDataAsync()
        {
            await SyncCloudTaskManager.SyncProjects(true, AccountType.FullUser);
            // The reload is posted to the main thread, where the presenter's bound properties
            // change.
            Device.BeginInvokeOnMainThread(LoadData);
        }

        public void Add()
        {
        }

        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(StringService.GetLocalizedString("sc_mixes_title"), true);
        }

        public void UpdateSubtitle()
        {
            string companyName = Account.Current.CompanyName;
            if (!string.IsNullOrEmpty(companyName))
            {
                Presenter?.DisplaySubtitle(companyName, true);
            }
        }

        public void UpdateBottomButton()
        {
        }
    }
}
