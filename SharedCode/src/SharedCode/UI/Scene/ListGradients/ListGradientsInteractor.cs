/*
 * Builds the gradient list from the active gradients in the local database and hands it to the
 * presenter, together with whether the list shows and whether editing is allowed. A tap routes to
 * the graph page, and the more menu routes to the gradient form or deletes. Four things call
 * LoadData again: a database change notification, a manual cloud sync, a successful delete and the
 * presenter's constructor. The heartbeat message only recomputes the texts of the items already
 * shown. Router and Presenter are set from outside after construction, and each Subscript call
 * should be matched by its Unsubscrip counterpart.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.SyncTasks;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Properties;
using Core.Utility.Services;
using Realms;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.DisplayGradientGraph;
using SharedCode.UI.Scene.NewGradient;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ListGradients
{
    /// <summary>
    /// Lists the saved gradient analyses. A tap opens the gradient graph; the more menu edits or
    /// deletes.
    /// </summary>
    public class ListGradientsInteractor : ObservableObject, ListGradientsBusinessLogic, ListGradientsDataStore
    {
        /// <summary>
        /// Token of the database change subscription; it is null while no subscription is active.
        /// </summary>
        private IDisposable _dbSubscription;

        public DALServiceManager _dbwork = DALServiceManager.UISingleton();

        public ListGradientsRoutingLogic Router { get; set; }
        public ListGradientsDisplayLogic Presenter { get; set; }
        public OpenType OpenFor { get; set; } = OpenType.List;

        #region Load

        public void LoadData()
        {
            // A new collection is built on every load rather than edited in place, so the
            // presenter's AllItems setter announces the whole list as changed.
            var items = new ObservableCollection<DisplayedGradient>();
            // ToList takes a snapshot of the live result, and any gradient flagged IsDeleted that
            // the result still yields is dropped here.
            foreach (var gradient in _dbwork.GetActiveGradientsResult().ToList().Where(g => !g.IsDeleted))
            {
                var item = new DisplayedGradient { DBEntity = gradient };
                items.Add(item);
            }

            // LoadData can run before a presenter is attached, for example from a change
            // notification; the items are then built and thrown away.
            if (Presenter != null)
            {
                Presenter.AllItems = items;
                Presenter.SetListVisible(items.Count > 0);
                // The edit permission is read again on every load, so a change in the account's
                // rights shows after the next reload.
                Presenter.SetEditable(Account.Current.HasEditPermission);
            }
        }

        public void SubscriptDBUpdate()
        {
            // The old subscription is disposed first, so a second call replaces it instead of
            // stacking two, which would reload twice per change.
            _dbSubscription?.Dispose();
            // Any notification, including one that carries an error, reloads the whole list; the
            // change set is not used to patch single rows.
            _dbSubscription = _dbwork.GetActiveGradientsResult().SubscribeForNotifications((sender, changes, error) => LoadData());
        }

        public void UnsubscripbDBUpdate()
        {
            _dbSubscription?.Dispose();
            _dbSubscription = null;
        }

        /// <summary>
        /// The heartbeat refreshes the "last updated" texts.
        /// </summary>
        public void SubscriptHeartBeat()
        {
            // The subscription is keyed on this instance, so UnsubscriptHeartBeat removes exactly
            // this one.
            MessagingCenter.Subscribe<HeartBeat>(this, "application_heartbeated", (args) => RefreshDateUpdate());
        }

        public void UnsubscriptHeartBeat()
        {
            MessagingCenter.Unsubscribe<HeartBeat>(this, "application_heartbeated");
        }

        public void RefreshDateUpdate()
        {
            // Until the presenter holds items there is nothing to refresh.
            if (Presenter?.AllItems == null)
            {
                return;
            }

            foreach (var item in Presenter.AllItems)
            {
                // This works on the items already shown; nothing is read from the database.
                item.SetDisplayedValues();
            }
        }

        public async Task RefreshDataAsync()
        {
            // The await may resume off the main thread, so the reload is posted to the main
            // thread, where the presenter's bound properties are set.
            await SyncCloudTaskManager.SyncProjects(true, AccountType.FullUser);
            Device.BeginInvokeOnMainThread(LoadData);
        }

        #endregion

        #region Actions

        public void Add()
        {
            // A null gradient makes Edit open the form in create mode.
            Edit(null);
        }

        /// <summary>
        /// Opens the graph of the gradient's sensors, with its threshold.
        /// </summary>
        public void ClickOnItem(DisplayedGradient gradient, bool isSelected = false)
        {
            // Nothing happens for a row without an entity, or when IsMultipleTap reports a
            // repeated tap.
            if (gradient?.DBEntity == null || MultipleTapReceiver.IsMultipleTap)
            {
                return;
            }

            // Sensors flagged IsDeleted are left out of the graph, and the graph's save button is
            // hidden.
            var dataStore = new DisplayGradientGraphInteractor
            {
                Gradient = gradient.DBEntity,
                SensorList = gradient.DBEntity.GradientSensors.Where(s => !s.IsDeleted).ToList(),
                Threshold = gradient.DBEntity.GradientThreshold,
                DisplaySaveButton = false
            };
            Router?.RouteToGradientGraphPage(dataStore);
        }

        /// <summary>
        /// Opens the gradient form: a new gradient when none is given.
        /// </summary>
        public void Edit(DisplayedGradient gradient = null)
        {
            // Gradient is the same database entity that the row shows; it is null in create mode.
            var dataStore = new NewGradientInteractor
            {
                OpenFor = gradient == null ? OpenType.Create : OpenType.Edit,
                NavigatedFrom = "Master",
                Gradient = gradient?.DBEntity
            };
            Router?.RouteToGradient(dataStore);
        }

        public async Task DeleteAsync(DisplayedGradient gradient)
        {
            if (gradient?.DBEntity == null)
            {
                return;
            }

            // The confirmation has a null title and a text made of the localized delete label, two
            // spaces and the gradient name; declining does nothing.
            if (await Presenter.DisplayConfirmationAsync(null, StringService.GetLocalizedString("all_delete") + "  " + gradient.DBEntity.Name))
            {
                // The reload is called directly after a successful mark, so the row disappears
                // even when no change subscription is active.
                if (_dbwork.MarkDeleted(gradient.DBEntity))
                {
                    Presenter.DisplaySuccess(StringService.GetLocalizedString("gradient_deleted"));
                    LoadData();
                }
                else
                {
                    Presenter.DisplayFailure(StringService.GetLocalizedString("gradient_deleted_failure"));
                }
            }
        }

        /// <summary>
        /// Edit and delete need edit rights; without them the menu is not shown.
        /// </summary>
        public void ClickOnMore(DisplayedGradient gradient)
        {
            if (gradient?.DBEntity == null || !Account.Current.HasEditPermission)
            {
                return;
            }

            // Both commands capture this gradient, so the menu acts on the row it was opened for
            // even if the list reloads meanwhile.
            var menuItems = new List<ImageMenuItem>
            {
                new ImageMenuItem
                {
                    Image = "all_editicongrey.png",
                    Title = StringService.GetLocalizedString("all_edit"),
                    Command = new Command(() => Edit(gradient))
                },
                new ImageMenuItem
                {
                    Image = "all_deletegreyicon.png",
                    Title = StringService.GetLocalizedString("all_delete"),
                    Command = new Command(async () => await DeleteAsync(gradient))
                }
            };
            Presenter?.DisplayMoreMenu(gradient.DBEntity.Name, menuItems);
        }

        #endregion

        #region UI

        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(StringService.GetLocalizedString("gradient_analysis_text"), true);
        }

        public void UpdateSubtitle()
        {
            // With an empty company name no subtitle call is made.
            string companyName = Account.Current.CompanyName;
            if (!string.IsNullOrEmpty(companyName))
            {
                Presenter?.DisplaySubtitle(companyName, true);
            }
        }

        public void UpdateBottomButton()
        {
            // The add button is enabled only when the user is not logged out and has edit
            // permission.
            Presenter?.SetButtomButtonEnable(!AppProperties.Instance().IsLoggedOut && Account.Current.HasEditPermission);
        }

        #endregion
    }
}
