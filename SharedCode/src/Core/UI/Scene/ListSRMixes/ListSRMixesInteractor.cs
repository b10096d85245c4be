/*
 * Drives the mixes list. It keeps the active mixes from the store in memory, filters them by the
 * search text into the presenter's bound rows, and handles row taps, the row menu and the new-mix
 * button. Data arrives through LoadData, which runs when the presenter starts, on store change
 * notifications, after a pull-to-refresh sync and after a delete; Search and RefreshDateUpdate
 * then rebuild the rows. The presenter must be assigned first, because the display steps return
 * early without it. In Selection mode a tap sets SelectedConcreteMix and closes the page instead
 * of opening the mix form.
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
using Core.UI.Utility;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.DialogUtil;
using Core.Utility.Services;
using Realms;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ListProducerMixes;
using SharedCode.UI.Utility;
using Xamarin.Forms;

namespace Core.UI.Scene.ListSRMixes
{
    /// <summary>
    /// Interactor of the mixes list: search, create/edit a mix (the maturity calibration form),
    /// share and delete, the producers' approved mixes, and picking a mix for a sensor (Selection).
    /// </summary>
    public class ListSRMixesInteractor : ListSRMixesBusinessLogic, ListSRMixesDataStore
    {
        #region variables
        private readonly DALServiceManager _dbwork = DALServiceManager.UISingleton();
        private IDisposable _dbSubscription;
        /// <summary>
        /// Starts as an empty list, so a search before the first load shows no rows instead of
        /// failing. LoadData replaces it with the active mixes.
        /// </summary>
        private IEnumerable<ConcreteMix> _mixes = new List<ConcreteMix>();
        private ConcreteMix _selectedConcreteMix;
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        #region VIP
        public ListSRMixesRoutingLogic Router { get; set; }
        public ListSRMixesDisplayLogic Presenter { get; set; }
        #endregion

        #region DataStore
        public OpenType OpenFor { get; set; } = OpenType.List;

        /// <summary>
        /// The mix picked in Selection mode; the scene that opened the list listens for its change.
        /// </summary>
        public ConcreteMix SelectedConcreteMix
        {
            get { return _selectedConcreteMix; }
            set
            {
                _selectedConcreteMix = value;
                // The change is raised on every assignment, even when the same mix is set again.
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
            // A null result from the store becomes an empty list. ToList makes the later filtering
            // run over a list rather than over the store query.
            _mixes = _dbwork.GetActiveMixes()?.ToList() ?? new List<ConcreteMix>();
            Search();
        }

        public void Search()
        {
            if (Presenter == null)
            {
                return;
            }
            var searchText = Presenter.FilterFormFields?.SearchText;
            // Deleted mixes are always hidden. A null, empty or whitespace search keeps every
            // other mix; otherwise the trimmed text must appear anywhere in the name, ignoring
            // case. For example, a search of " c30 " keeps a mix named "Mix C30/37", and a mix
            // with no name matches only a blank search.
            var mixes = _mixes
                .Where(mix => !mix.IsDeleted && (string.IsNullOrWhiteSpace(searchText)
                    || (mix.Name ?? string.Empty).IndexOf(searchText.Trim(), StringComparison.OrdinalIgnoreCase) >= 0))
                .ToList();
            DataListHelper<ConcreteMix, DisplayedConcreteMix>.DisplayItems(mixes, Presenter.AllItems);
            // Runs after the rows are rebuilt, so every row, new or reused, gets its selection
            // mark and texts.
            RefreshDateUpdate();
            Presenter.SetListVisable(mixes.Any());
        }

        public void RefreshDateUpdate()
        {
            if (Presenter?.AllItems == null)
            {
                return;
            }
            foreach (var item in Presenter.AllItems)
            {
                // The check mark shows only in Selection mode, and only on the row whose entity
                // UUID equals the selected mix's. It is set before SetDisplayedValues, which reads
                // it.
                item.IsSelected = OpenFor == OpenType.Selection && SelectedConcreteMix != null && item.DBEntity?.UUID == SelectedConcreteMix.UUID;
                item.SetDisplayedValues();
            }
        }

        public async Task RefreshDataAsync()
        {
            try
            {
                await SyncCloudTaskManager.SyncProjects(true);
            }
            catch (Exception e)
            {
                // A failed sync still shows what the store holds.
                Logger.Debug(e);
            }
            // Loading is posted to the main thread because it changes the rows the page is bound
            // to, and the code after the await may not be on that thread.
            Device.BeginInvokeOnMainThread(LoadData);
        }
        #endregion

        #region Subscriptions
        public void SubscriptDBUpdate()
        {
            // Any earlier subscription is disposed first, so repeated calls keep a single
            // listener. Every store change reloads the whole list.
            UnsubscripbDBUpdate();
            _dbSubscription = _dbwork.GetActiveMixesResult()?.SubscribeForNotifications((sender, changes, error) => LoadData());
        }

        public void UnsubscripbDBUpdate()
        {
            _dbSubscription?.Dispose();
            _dbSubscription = null;
        }

        public void SubscriptHeartBeat()
        {
            // Each heartbeat re-runs the row display on the main thread, so the last-update texts
            // stay current. The subscription is keyed by this instance, and UnsubscriptHeartBeat
            // uses the same key to remove it.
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
            if (Presenter == null)
            {
                return;
            }
            // The list is editable only outside Selection mode and only when the current account
            // may manage mixes. The bottom button follows the same rule.
            Presenter.IsEditable = OpenFor != OpenType.Selection && Account.Current.MixGranted;
            Presenter.DisplayButtonText(StringService.GetLocalizedString("mixes_new"));
            Presenter.SetButtomButtonEnable(OpenFor != OpenType.Selection && Account.Current.MixGranted);
        }
        #endregion

        #region Actions
        /// <summary>
        /// A new mix is either made here (maturity calibration) or taken from the mixes that
        /// producers approved for the company.
        /// </summary>
        public void Add()
        {
            // Code 0 opens the empty calibration form through Edit. Code 1 routes to the
            // producers' mixes page with a fresh interactor.
            var menus = new List<ImageMenuItem>
            {
                new ImageMenuItem
                {
                    Image = "all_editicongrey.png",
                    Title = StringService.GetLocalizedString("mixes_create_own"),
                    Command = new Command(() => Edit()),
                    Code = 0
                },
                new ImageMenuItem
                {
                    Image = "assign_mix.png",
                    Title = StringService.GetLocalizedString("mixes_producer_mixes"),
                    Command = new Command(() => Router?.RouteToProducerMixesPage(new ListProducerMixesRouter
                    {
                        DataStore = new ListProducerMixesInteractor()
                    })),
                    Code = 1
                }
            };
            Presenter?.DisplayMoreMenu(StringService.GetLocalizedString("mixes_new"), menus);
        }

        /// <summary>
        /// In Selection mode the tapped mix is handed back and the list closes; otherwise the mix
        /// opens in its form.
        /// </summary>
        public void ClickOnItem(ConcreteMix dBEntity, bool isSelected = false)
        {
            if (dBEntity == null)
            {
                return;
            }
            if (OpenFor == OpenType.Selection)
            {
                // The mix is stored before going back, so the listening scene already has it when
                // this page closes.
                SelectedConcreteMix = dBEntity;
                Router?.RouteBack();
                return;
            }
            Edit(dBEntity);
        }

        /// <summary>
        /// Without an entity the calibration form opens empty to create a mix. With one, it opens
        /// with that mix passed as the navigation argument. Each path logs its own diagnostic event
        /// first.
        /// </summary>
        public async void Edit(ConcreteMix dBEntity = null)
        {
            var navigation = ServiceLocator.GetService<INavigationService>();
            if (dBEntity == null)
            {
                DiagnosticTool.LogEvent(nameof(ListSRMixesInteractor), "Mixes -> Create a mix");
                await navigation.NavigateModalAsync("NewMaturityCalibration");
            }
            else
            {
                DiagnosticTool.LogEvent(nameof(ListSRMixesInteractor), "Mixes -> Edit a mix");
                await navigation.NavigateModalAsync("NewMaturityCalibration", dBEntity);
            }
        }

        public void ClickOnMore(ConcreteMix ConcreteMix)
        {
            if (ConcreteMix == null)
            {
                return;
            }
            var account = Account.Current;
            var menus = new List<ImageMenuItem>
            {
                new ImageMenuItem
                {
                    Image = "all_editicongrey.png",
                    Title = StringService.GetLocalizedString("all_edit"),
                    Command = new Command(() => Edit(ConcreteMix)),
                    Code = 0
                }
            };
            // Edit is always offered. Share appears only with share rights and never for demo
            // mixes; delete appears only with edit rights. The codes are 0 for edit, 2 for share
            // and 1 for delete, independent of the menu order.
            if (account.ShareGranted && !ConcreteMix.IsDemo)
            {
                menus.Add(new ImageMenuItem
                {
                    Image = "all_shareicon.png",
                    Title = StringService.GetLocalizedString("mixes_share"),
                    Command = new Command(async () => await ShareHelper.Export(ConcreteMix)),
                    Code = 2
                });
            }
            if (account.EditGranted)
            {
                menus.Add(new ImageMenuItem
                {
                    Image = "all_deletegreyicon.png",
                    Title = StringService.GetLocalizedString("all_delete"),
                    Command = new Command(async () => await DeleteAsync(ConcreteMix)),
                    Code = 1
                });
            }
            Presenter?.DisplayMoreMenu(ConcreteMix.Name, menus);
        }

        /// <summary>
        /// Asks first; the question warns when sensors use the mix.
        /// </summary>
        public async Task DeleteAsync(ConcreteMix ConcreteMixAllItems)
        {
            // Only when active sensors use the mix does the warning text appear, with the mix name
            // filled in through string.Format. Otherwise the plain delete label and the name are
            // joined by two spaces.
            var sensors = _dbwork.GetAllActiveSensorsUsingMix(ConcreteMixAllItems)?.ToList();
            var message = sensors != null && sensors.Count > 0
                ? string.Format(StringService.GetLocalizedString("mixes_msg_delete"), ConcreteMixAllItems.Name)
                : StringService.GetLocalizedString("all_delete") + "  " + ConcreteMixAllItems.Name;
            // Nothing changes unless the user confirms.
            if (!await Dialog.ConfirmAsync(null, message,
                StringService.GetLocalizedString("all_ok_uppercase"),
                StringService.GetLocalizedString("all_cancel_uppercase")))
            {
                return;
            }
            DiagnosticTool.LogEvent(nameof(ListSRMixesInteractor), "Mixes -> Delete a mix");
            // On success, other screens are told through the "i_update_data" message, a success
            // note is shown and the list reloads from the store. On failure, only a failure note
            // appears.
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
