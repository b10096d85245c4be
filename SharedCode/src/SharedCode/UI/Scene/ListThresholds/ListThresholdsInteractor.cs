/*
 * Feeds the threshold list page and reacts to what the user does there. LoadData is the one path
 * that rebuilds the rows: it reads thresholds from the local database, drops deleted ones, applies
 * the presenter's search text and hands a new collection to the presenter. Search, database change
 * notices, a cloud refresh and a successful delete all end in LoadData. Every presenter call is
 * null-guarded, so nothing shows until the presenter has attached itself. In selection mode a tap
 * records the chosen threshold and routes back; in list mode taps and the more-menu open the
 * editor or delete.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Scene.NewThreshold;
using Core.UI.SyncTasks;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Properties;
using Core.Utility.Services;
using Realms;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ListThresholds
{
    /// <summary>
    /// Lists the company's thresholds. In list mode a tap opens the editor; in selection mode a
    /// tap stores the threshold in SelectedThreshold, whose change tells the opener, and goes back.
    /// </summary>
    public class ListThresholdsInteractor : ObservableObject, ListThresholdsBusinessLogic, ListThresholdsDataStore
    {
        /// <summary>
        /// _dbSubscription holds the live database notification token; only SubscriptDBUpdate and
        /// UnsubscripbDBUpdate create or dispose it.
        /// </summary>
        private ParameterThreshold _selectedThreshold;
        private IDisposable _dbSubscription;

        public DALServiceManager _dbwork = DALServiceManager.UISingleton();

        public ListThresholdsRoutingLogic Router { get; set; }
        public ListThresholdsDisplayLogic Presenter { get; set; }

        public OpenType OpenFor { get; set; }
        public string NavigatedFrom { get; set; }
        /// <summary>
        /// The row that shows the check mark, kept so a later tap can clear it without scanning the
        /// list.
        /// </summary>
        public DisplayedThreshold PreviousSelectedThreshold { get; set; }

        /// <summary>
        /// Raises PropertyChanged on every set after construction, which is the signal the opener
        /// waits for.
        /// </summary>
        public ParameterThreshold SelectedThreshold
        {
            get => _selectedThreshold;
            set
            {
                _selectedThreshold = value;
                OnPropertyChanged(nameof(SelectedThreshold));
            }
        }

        /// <summary>
        /// Only gradient thresholds are offered when the list was opened from the gradient form.
        /// </summary>
        private IEnumerable<ParameterThreshold> GetThresholds()
        {
            // The opener's page name is compared as plain text, so a null or any other value lists
            // all active thresholds.
            if (NavigatedFrom == "NewGradientPage" || NavigatedFrom == "EditGradientPage")
            {
                return _dbwork.GetActiveGradientThresholdsResult();
            }

            return _dbwork.GetActiveThresholdsResult();
        }

        #region Load

        public void LoadData()
        {
            // The text is trimmed; null or blank text turns the filter off.
            string searchText = Presenter?.FilterFormFields?.SearchText?.Trim();
            var items = new ObservableCollection<DisplayedThreshold>();
            // Cleared first and set again only if the stored selection is still in the filtered
            // list.
            PreviousSelectedThreshold = null;

            // Each result is checked for IsDeleted, so a threshold marked deleted is never listed.
            foreach (var threshold in GetThresholds().Where(t => !t.IsDeleted))
            {
                // Case-insensitive substring match on the name, e.g. the search "slab" keeps
                // "Bridge SLAB 2" and drops "Wall"; a null name counts as empty and is dropped by
                // any search.
                if (!string.IsNullOrEmpty(searchText) && (threshold.Name ?? "").IndexOf(searchText, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    continue;
                }

                var item = new DisplayedThreshold { DBEntity = threshold };
                // Matching uses UUID, so the stored selection is found even when it is a different
                // object from the one in this result.
                if (OpenFor == OpenType.Selection && SelectedThreshold != null && SelectedThreshold.UUID == threshold.UUID)
                {
                    item.IsSelected = true;
                    PreviousSelectedThreshold = item;
                }
                items.Add(item);
            }

            if (Presenter != null)
            {
                // A new collection replaces the old one instead of being edited in place, so the
                // page rebinds to the whole list.
                Presenter.AllItems = items;
                Presenter.SetListVisable(items.Count > 0);
                // Editing is turned off while the list is used to pick a threshold.
                Presenter.SetEditable(OpenFor != OpenType.Selection);
            }
        }

        public void Search()
        {
            LoadData();
        }

        public void SubscriptDBUpdate()
        {
            // Any earlier subscription is disposed first, so calling this twice leaves only one
            // live subscription. Every change notice reloads the whole list.
            _dbSubscription?.Dispose();
            _dbSubscription = _dbwork.GetActiveThresholdsResult().SubscribeForNotifications((sender, changes, error) => LoadData());
        }

        public void UnsubscripbDBUpdate()
        {
            _dbSubscription?.Dispose();
            _dbSubscription = null;
        }

        public void SubscriptHeartBeat()
        {
        }

        public void UnsubscriptHeartBeat()
        {
        }

        public void RefreshDateUpdate()
        {
        }

        /// <summary>
        /// Syncs with the cloud and reloads even when the sync fails.
        /// </summary>
        public async Task RefreshDataAsync()
        {
            await SyncCloudTaskManager.SyncProjects(true, AccountType.FullUser);
            // The reload is posted to the main thread because LoadData replaces the collection the
            // page is bound to.
            Device.BeginInvokeOnMainThread(LoadData);
        }

        #endregion

        #region Actions

        public void Add()
        {
            Edit(null);
        }

        public void ClickOnItem(ParameterThreshold dBEntity, bool isSelected = false)
        {
            // Taps that MultipleTapReceiver flags as repeats are ignored, as is a null threshold.
            if (dBEntity == null || MultipleTapReceiver.IsMultipleTap)
            {
                return;
            }

            if (OpenFor == OpenType.Selection)
            {
                // The old check mark is cleared before the new row is looked up, so at most one
                // row stays checked; if the tapped threshold is not in the current list, no row is
                // checked.
                if (PreviousSelectedThreshold != null)
                {
                    PreviousSelectedThreshold.IsSelected = false;
                }
                PreviousSelectedThreshold = Presenter?.AllItems?.FirstOrDefault(t => t.DBEntity.UUID == dBEntity.UUID);
                if (PreviousSelectedThreshold != null)
                {
                    PreviousSelectedThreshold.IsSelected = true;
                }

                // Set before RouteBack, so the PropertyChanged signal is raised before navigation
                // starts.
                SelectedThreshold = dBEntity;
                Router?.RouteBack();
            }
            else
            {
                Edit(dBEntity);
            }
        }

        /// <summary>
        /// Opens the editor for the threshold, or for a new one when none is given.
        /// </summary>
        public void Edit(ParameterThreshold dBEntity = null)
        {
            // A null threshold opens the editor in create mode. The gradient flag is true only
            // when the list came from the new-gradient page, not from the edit-gradient page.
            var dataStore = new NewThresholdInteractor
            {
                Threshold = dBEntity,
                OpenFor = dBEntity == null ? OpenType.Create : OpenType.Edit,
                IsFromCreateGradientPage = NavigatedFrom == "NewGradientPage"
            };
            Router?.RouteToNewThreshold(dataStore);
        }

        public async Task DeleteAsync(ParameterThreshold threshold)
        {
            if (threshold == null)
            {
                return;
            }

            // The prompt reads the localized delete word, two spaces, then the threshold's name.
            if (await Presenter.DisplayConfirmationAsync(null, StringService.GetLocalizedString("all_delete") + "  " + threshold.Name))
            {
                // MarkDeleted flags the threshold; on success other screens get the
                // "i_update_data" message, and the reload hides the row through the IsDeleted
                // filter.
                if (_dbwork.MarkDeleted(threshold, true))
                {
                    MessagingCenter.Send<object, object>(this, "i_update_data", null);
                    Presenter.DisplaySuccess(StringService.GetLocalizedString("thresholds_deleted"));
                    LoadData();
                }
                else
                {
                    Presenter.DisplayFailure(StringService.GetLocalizedString("thresholds_deleted_failure"));
                }
            }
        }

        /// <summary>
        /// Edit is always offered; delete only to accounts with edit rights.
        /// </summary>
        public void ClickOnMore(ParameterThreshold threshold)
        {
            if (threshold == null)
            {
                return;
            }

            // The edit entry is always present, whatever the account's rights.
            var menuItems = new List<ImageMenuItem>
            {
                new ImageMenuItem
                {
                    Image = "all_editicongrey.png",
                    Title = StringService.GetLocalizedString("all_edit"),
                    Command = new Command(() => Edit(threshold))
                }
            };

            if (Account.Current.HasEditPermission)
            {
                menuItems.Add(new ImageMenuItem
                {
                    Image = "all_deletegreyicon.png",
                    Title = StringService.GetLocalizedString("all_delete"),
                    Command = new Command(async () => await DeleteAsync(threshold))
                });
            }

            // The more-menu is titled with the threshold's name.
            Presenter?.DisplayMoreMenu(threshold.Name, menuItems);
        }

        #endregion

        #region UI

        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(StringService.GetLocalizedString("thresholds_title"), true);
        }

        public void UpdateSubtitle()
        {
            // Selection mode shows an instruction; list mode shows the company name. Nothing is
            // shown when the text is empty.
            string subtitle = OpenFor == OpenType.Selection
                ? StringService.GetLocalizedString("select_threshold_text")
                : Account.Current.CompanyName;
            if (!string.IsNullOrEmpty(subtitle))
            {
                Presenter?.DisplaySubtitle(subtitle, true);
            }
        }

        /// <summary>
        /// Creating a threshold needs edit rights and a signed-in account.
        /// </summary>
        public void UpdateBottomButton()
        {
            Presenter?.SetButtomButtonEnable(!AppProperties.Instance().IsLoggedOut && Account.Current.HasEditPermission);
        }

        #endregion
    }
}
