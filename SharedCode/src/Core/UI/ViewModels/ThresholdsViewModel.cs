/*
 * Lists the non-deleted parameter thresholds and lets the user either manage them or pick one for
 * a sensor, depending on the open type given at construction. In Edit mode, tapping an item opens
 * the threshold editor modally. In Selection mode, it writes the threshold into the attached
 * NewSensorViewModel and navigates back. The list is rebuilt from DataList on construction and
 * again whenever the Realm subscription reports a change. A per-item popup shows the shared
 * MenuItems, whose Edit and Delete commands act on SelectedThresholdCell, and the AboutToLeave
 * flag keeps repeated taps from opening several pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.DAL;
using Core.DAL.DBModel;
using Core.UI.Models;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Messages;
using Core.Utility.Services;
using Realms;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    /// <summary>
    /// Edit lists thresholds for managing them; Selection lists them so one can be chosen and
    /// handed back to a sensor view model.
    /// </summary>
    public enum ThresholdsPageOpenType
    {
       Edit,
       Selection
    };    
    
    public class ThresholdsViewModel : ListViewModelBase<ParameterThreshold, ParameterThresholdCell>, IGridCellWithLeftRightImagesAndTwoTitlesItemHost
    {
        // Open for what?
        public ThresholdsPageOpenType OpenPageFor  { get; private set; }
        public ParameterThreshold SelectedThreshold { get; set; }
        /// <summary>
        /// Must be assigned before an item is tapped in Selection mode, since
        /// ApplyThresholdToSensor writes to it without a null check.
        /// </summary>
        public NewSensorViewModel SensorViewModel { get; set; }
        private ParameterThresholdCell _selectedThresholdCell;
        private bool _isVisibleBottomButton = true;
    
        public ThresholdsViewModel( ContentPage page, ThresholdsPageOpenType openPageFor = ThresholdsPageOpenType.Edit ): base(page)
        {
            InitializeToolBar(StringService.GetLocalizedString("thresholds_title"));
            
            LoadMenuItems();
            // OpenPageFor has to be set before ReloadViewData runs, because each cell's IsVisible
            // flag is taken from it.
            OpenPageFor  = openPageFor;

            if ( openPageFor == ThresholdsPageOpenType.Selection )
            {
                IsVisibleBottomButton = true;
            }
            
            DataList = DalServiceManager.GetActiveThresholdsResult();

            ReloadViewData();
        }
    
        protected override void ReloadViewData()
        {
            // Deleted entities are skipped and each remaining one is wrapped in a new cell. With
            // three thresholds of which one is deleted, two cells result; they have IsVisible true
            // in Edit mode and false in Selection mode.
            List<ParameterThresholdCell> items = DataList.Where(entity => (entity.IsDeleted == false)).Select(
                item => new ParameterThresholdCell
                {
                    DBEntity = item, IsVisible = (OpenPageFor == ThresholdsPageOpenType.Edit)
                }).ToList();
            SetItems(items);
        }

        public override void OpenSelectItemPage()
        {
            if (_selectedItem != null)
            {
                TraceEvent($"Thresholds -> Open a threshold", _selectedItem.DBEntity);
                try
                {
                    // Set before navigating so repeated taps cannot open several pages; the catch
                    // clears it so a failed attempt can be retried. An exception from
                    // ApplyThresholdToSensor, such as one from an unset SensorViewModel, also
                    // lands in that catch.
                    if (!AboutToLeave)
                    {
                        AboutToLeave = true;
                        if (OpenPageFor == ThresholdsPageOpenType.Edit)
                        {
                            ServiceLocator.GetService<INavigationService>()
                                .NavigateModalAsync("NewThreshold", _selectedItem.DBEntity);
                        }
                        else
                        {
                            ApplyThresholdToSensor(_selectedItem.DBEntity);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Message(ex.Message);
                    AboutToLeave = false;
                }
            }
        }

        public void ApplyThresholdToSensor(ParameterThreshold threshold)
        {
            // Does nothing unless the page was opened for selection, so in Edit mode neither the
            // sensor nor the navigation is touched.
            if (OpenPageFor == ThresholdsPageOpenType.Selection)
            {
                SelectedThreshold = threshold;

                SensorViewModel.SelectedThreshold = SelectedThreshold;

                ServiceLocator.GetService<INavigationService>().GoBack();
            }
        }
    
        protected override void LoadListAndSubscribeListUpdate()
        {
            // The callback ignores the change set and the error and rebuilds every cell from
            // DataList; the returned token is kept in subscriptionOnListUpdateInDB.
            subscriptionOnListUpdateInDB = (DataList as IQueryable<ParameterThreshold>).SubscribeForNotifications((dbsender, changes, error) =>
            {
                ReloadViewData();
            });
        }
    
        public override void Add()
        {
            TraceEvent("Thresholds -> Create a threshold", "");
            try
            {
                if (!AboutToLeave)
                {
                    AboutToLeave = true; // Prevent to open several times.
                    // Passes this view model and a null entity for creation, whereas Edit passes
                    // the selected entity.
                    ServiceLocator.GetService<INavigationService>().NavigateModalAsync("NewThreshold", this, null);
                }
            }
            catch (Exception ex)
            {
                Logger.Message(ex.Message);
                AboutToLeave = false;
            }
        }

        private void Edit()
        {
            // Acts on the cell stored by OnRightImageTapped; with no selection the command does
            // nothing.
            if (SelectedThresholdCell != null)
            {
                TraceEvent("Thresholds -> Edit a threshold", SelectedThresholdCell.DBEntity);
                try
                {
                    if (!AboutToLeave)
                    {
                        AboutToLeave = true;
                        ServiceLocator.GetService<INavigationService>()
                            .NavigateModalAsync("NewThreshold", this, SelectedThresholdCell.DBEntity);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Message(ex.Message);
                    AboutToLeave = false;
                }
            }
        }
    
        public ParameterThresholdCell SelectedThresholdCell
        {
            get => _selectedThresholdCell;
            set
            {
                _selectedThresholdCell = value;
                OnPropertyChanged(nameof(SelectedThresholdCell));
            }
        }

        private void LoadMenuItems()
        {
            MenuItems.Add(new ImageMenuItem()
            {
                Image = "all_editicon.png",
                Title = StringService.GetLocalizedString("all_edit"),
                Command = new Command(() => { Edit(); })
            });
            // The permission is read once while the menu is built, so the Delete entry reflects
            // the account state at construction.
            if (LoggedInAccount.EditGranted)
            {
                MenuItems.Add(new ImageMenuItem()
                {
                    Image = "all_deleteicon.png",
                    Title = StringService.GetLocalizedString("all_delete"),
                    Command = new Command(() => { Delete(); })
                });
            }
        }

        private void Delete()
        {
            if (SelectedThresholdCell != null)
            {
                // This only asks for confirmation. The message carries the uuid and name in
                // Properties, and the threshold is marked deleted inside ConfirmAction.
                MessagingCenter.Send<object, Message>(this, "message", new Message()
                {
                    Type = MessageType.Confirm,
                    Text = StringService.GetLocalizedString("all_delete") + "  " + SelectedThresholdCell.Title,
                    Properties = new Dictionary<string, string>
                    {
                        {"uuid", SelectedThresholdCell.DBEntity.UUID},
                        {"name", SelectedThresholdCell.DBEntity.Name}
                    },

                    ConfirmAction = new Action<bool>((arg) =>
                    {
                        TraceEvent("Thresholds -> Delete a threshold", SelectedThresholdCell.DBEntity);
                        // On success, other listeners are told through i_update_data and a toast
                        // is shown; on failure an error message is sent instead.
                        if (DalServiceManager.MarkDeleted(SelectedThresholdCell.DBEntity, true))
                        {
                            MessagingCenter.Send<object, object>(this, "i_update_data", null);
                            MessagingCenter.Send<object, Message>(this, "message",
                                new Message()
                                {
                                    Type = MessageType.ToastWithNoAction,
                                    Text = StringService.GetLocalizedString("thresholds_deleted")
                                });
                        }
                        else
                        {
                            MessagingCenter.Send<object, Message>(this, "message",
                                new Message()
                                {
                                    Type = MessageType.Error,
                                    Text = StringService.GetLocalizedString("thresholds_deleted_failure")
                                });
                        }
                    })
                });
            }
        }

        public void OnRightImageTapped(object tappedObject)
        {
            // A tapped object that is not a ParameterThresholdCell clears the selection and shows
            // no popup.
            SelectedThresholdCell = tappedObject as ParameterThresholdCell;
            if (SelectedThresholdCell == null)
            {
                return;
            }

            // The popup reuses the same MenuItems instance, so its Edit and Delete commands work
            // on the cell just stored above.
            MessagingCenter.Send<object, Message>(this, "message", new Message()
            {
                Type = MessageType.PopUpCustom,
                Title = SelectedThresholdCell.Title,
                MenuItems = MenuItems
            });
        }

        public bool IsVisibleBottomButton
        {
            get => _isVisibleBottomButton;
            set
            {
                _isVisibleBottomButton = value;
                OnPropertyChanged(nameof(IsVisibleBottomButton));
            }
        }
    }
    
}
