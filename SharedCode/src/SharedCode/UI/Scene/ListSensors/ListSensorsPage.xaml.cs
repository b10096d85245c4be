/*
 * Shows a sensor list that can be sorted, multi-selected by long press and opened in a selection
 * mode, next to a floor-plan tab where sensors appear as pins on a Syncfusion image editor. The
 * constructor makes the presenter the binding context and gives the router a back-reference to the
 * page. OnAppearing and OnDisappearing pair up the interactor subscriptions and the presenter
 * property handler, which lets presenter flags (IsSelectAll, DeSelectAll) drive list selection.
 * List selections are copied to the interactor after every change. Floor-plan pins are read from
 * and written back to the shared ListSectionsInteractor.FloorPlanSensorsPinned list, and editor
 * events are ignored until the image has loaded and the pins are drawn.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Syncfusion.XForms;
using System.ComponentModel;
using System.Linq;
using Core.Utility;
using Core.Utility.Pages;
using Core.Utility.Properties;
using System.Globalization;
using Core.UI.Scene.ListSections;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.DisplayBoosterPopup;
using Syncfusion.XForms.Buttons;
using Syncfusion.SfImageEditor.XForms;
using Syncfusion.XForms.TabView;

namespace SharedCode.UI.Scene.ListSensors
{
    public partial class ListSensorsPage : CustomNavBarPage
    {
        /// <summary>
        /// Starts as an empty pin rather than null; Editor_ItemSelected replaces it with the tapped
        /// pin, and DeleteSensor sends it to UpdateSensorLocation.
        /// </summary>
        private FloorPlanPin LastSelectedPin = new FloorPlanPin();
        private ListSensorsPresenter ContextPresenter;
        private ListSensorsDataPassing _dataPassing;
        /// <summary>
        /// Kept in a field so OnDisappearing can remove the same delegate instance that OnAppearing
        /// added; a fresh lambda would not unsubscribe.
        /// </summary>
        private PropertyChangedEventHandler PropertyChangedHandler;
        /// <summary>
        /// Set true in Editor_ImageLoaded; until then, pin select and unselect events are not
        /// handled.
        /// </summary>
        bool isTooltipShow = false;
        /// <summary>
        /// Becomes true only after the stored pins are re-added and the zoom restored, so events
        /// raised while the editor is being populated are ignored.
        /// </summary>
        bool isEditorReady = false;

        public ListSensorsPage(ListSensorsDataPassing nextDataPassing)
        {
            InitializeComponent();
            ShowSubTitle = true;

            _dataPassing = nextDataPassing;
            ContextPresenter = new ListSensorsPresenter(_dataPassing);
            // Only a ListSensorsRouter gets the page reference; OnBackButtonPressed also assumes
            // this type.
            if (_dataPassing is ListSensorsRouter router)
                router.SceneView = this;

            BindingContext = ContextPresenter;

            BoosterDisplay.BindingContext = ContextPresenter;

            NavigationPage.SetHasNavigationBar(this, false);
            // In selection mode the subtitle is hidden, which overrides the value set right after
            // InitializeComponent.
            if (ContextPresenter.DataStore.OpenFor == SharedCode.UI.Models.OpenType.Selection)
            {
                ShowSubTitle = false;
            }
            else
            {
                ShowSubTitle = true;
            }
            if (Device.RuntimePlatform == Device.iOS)
                (btnNewSensor.Parent as StackLayout).Margin = new Thickness(0, 0, 0, 15);

            // When logged out, the new-sensor button is put into its "Disabled" visual state.
            if (AppProperties.Instance().IsLoggedOut)
            {
                VisualStateManager.GoToState(btnNewSensor, "Disabled");
            }

            // The handler ignores the new value and reacts only to the property name;
            // SelectAllSensors and DeselectAllSensors set the flags back to false afterwards.
            PropertyChangedHandler = (sender, e) =>
            {
                if (e.PropertyName.Equals("IsSelectAll"))
                    SelectAllSensors();

                else if (e.PropertyName.Equals("DeSelectAll"))
                    DeselectAllSensors();
            };

            // The selection action stays disabled until SensorListLongPressed_OnSelectionChanged
            // counts the selections. The floor plan below is wired only when the page is not
            // opened for selection, or the project is demo, read-only or archived, or the account
            // lacks AppConnectGranted; otherwise editor events are never attached and pins never
            // load.
            ContextPresenter.IsSelectionModeEnabled = false;

            //Setting Tab Items
            if (ContextPresenter.DataStore.OpenFor != OpenType.Selection || (ContextPresenter.DataStore.Section.Project?.IsDemo ?? false) ||
                ContextPresenter.DataStore.Section.Project?.IsReadOnly == true || ContextPresenter.DataStore.Section.Project?.IsArchived == true ||
                !Core.Authentication.Model.Account.Current.AppConnectGranted)
                SetupFloorPlan();

        }

        /// <summary>
        /// Checks the radio button that matches the saved integer sort preference, so the list
        /// shows the last choice; any unknown value falls back to sorting by name.
        /// </summary>
        void SetUpSorting()
        {
            switch (AppProperties.Instance().SortPreferences)
            {
                case (int)SortSensor.NAME:
                    SensorName.IsChecked = true;
                    break;
                case (int)SortSensor.TEMPERATURE:
                    Temperature.IsChecked = true;
                    break;
                case (int)SortSensor.STRENGTH_ACHIEVED:
                    StrengthPercentageAchieved.IsChecked = true;
                    break;
                case (int)SortSensor.SIGNAL_STRENGTH:
                    SignalStrength.IsChecked = true;
                    break;
                case (int)SortSensor.LAST_UPDATED:
                    LastUpdated.IsChecked = true;
                    break;
                case (int)SortSensor.LAST_TAGGED:
                    LastTagged.IsChecked = true;
                    break;
                default:
                    SensorName.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Undoes what OnAppearing set up (BLE and device-state subscriptions, property handler,
        /// download handler) and restores the default status bar colour.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ContextPresenter.Interactor.IsStartedScanning = false;
            ContextPresenter.Interactor.UnsubscribeBleEvents();
            ContextPresenter.Interactor.UnsubscribeDeviceStateUpdate();
            ContextPresenter.PropertyChanged -= PropertyChangedHandler;
            ContextPresenter.Interactor.UpdateStatusBar(ThemeManager.Current.LannelorBackgroundColor.ToHex());

            // The zoom is saved only when an image is loaded, as an invariant-culture string, so
            // Editor_ImageLoaded parses it the same way in every locale (1.5 is stored as "1.5",
            // never "1,5").
            if (editor?.Source != null)
            {
                AppProperties.Instance().FloorPlanZoomLevel = editor.ZoomLevel.ToString(CultureInfo.InvariantCulture);
            }

            ContextPresenter.Interactor?.DetachSensorDownloadCompleteHandler();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscriptions are re-attached on each appearance because OnDisappearing removes
            // them.
            ContextPresenter.Interactor?.SubscribeBleEvents();
            ContextPresenter.Interactor.StartedScanning = false;
            ContextPresenter.Interactor?.MarkRead();
            ContextPresenter.Interactor?.ResetConnectDisplay();
            ContextPresenter.PropertyChanged += PropertyChangedHandler;
            ContextPresenter.Interactor.UpdateStatusBar(ThemeManager.Current.LannelorBackgroundColor.ToHex());

            // If selection mode was still active, the selection colour replaces the default status
            // bar colour set just above.
            if (ContextPresenter.IsSelectionBar)
            {
                ContextPresenter.Interactor.UpdateStatusBar(ThemeManager.Current.SelectionModeColor.ToHex());
            }

            // The sort panel starts closed on each appearance, and the radio button is re-synced
            // with the stored preference.
            ContextPresenter.IsSortOptionsVisible = false;
            SetUpSorting();

            // When the user returns with a sensor picked for the floor plan, it is pinned. When
            // the page is open for selection from the floor plan, the sensors that are already
            // chosen are pre-selected in the list instead.
            if (ContextPresenter.FloorPlanHasSensor && ContextPresenter.SensorForFloorPlan != null)
            {
                AddSensorPin(ContextPresenter.SensorForFloorPlan);
            }
            else if (ContextPresenter.DataStore.OpenFor == SharedCode.UI.Models.OpenType.Selection &&
                ContextPresenter.DataStore.NavigatedFrom == GTConstant.FloorPlan)
            {
                ContextPresenter.Interactor.SetupForPreSelectedSensors();

                if (ContextPresenter.SelectedSensors.Any())
                {
                    // The SelectedItems additions are posted to the main thread so the list view
                    // is changed from the UI thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        foreach (var item in ContextPresenter.SelectedSensors)
                        {
                            SensorListLongPressed.SelectedItems.Add(item);
                        }

                    });
                }
            }

            ContextPresenter.Interactor?.AttachSensorDownloadCompleteHandler();
            // The booster popup counter starts again at zero for each appearance.
            ContextPresenter.BoosterPopupCounter = 0;
        }

        /// <summary>
        /// A long press enters multi-select mode: the sort panel closes, the selection bar is
        /// shown, the held item is added to the selection, the interactor is told, and the status
        /// bar takes the selection colour.
        /// </summary>
        void ListView_OnItemHolding(object sender, Syncfusion.ListView.XForms.ItemHoldingEventArgs e)
        {
            ContextPresenter.IsSensorListLongPressed = true;
            ContextPresenter.IsSortOptionsVisible = false;
            ContextPresenter.IsSelectionBar = true;
            var item = (DisplayedSensor)e.ItemData;
            SensorListLongPressed.SelectedItems.Add(item);
            UpdateSelectedSensors();
            ContextPresenter.Interactor.UpdateStatusBar(ThemeManager.Current.SelectionModeColor.ToHex());
        }

        /// <summary>
        /// After each selection change, a selection opened from the floor plan is saved at once.
        /// For other selection modes, zero selections disable the action, one selection enables it
        /// only if CheckIfSr3Sensor returns true, and two or more enable it. Outside selection
        /// mode, an empty selection sets DeSelectAll, which leads through the handler to
        /// DeselectAllSensors.
        /// </summary>
        void SensorListLongPressed_OnSelectionChanged(object sender,
            Syncfusion.ListView.XForms.ItemSelectionChangedEventArgs e)
        {
            UpdateSelectedSensors();
            if (ContextPresenter.DataStore.OpenFor == SharedCode.UI.Models.OpenType.Selection &&
                ContextPresenter.DataStore.NavigatedFrom == GTConstant.FloorPlan)
            {
                ContextPresenter.Interactor.SaveForFloorPlan();
            }
            else if (ContextPresenter.DataStore.OpenFor == SharedCode.UI.Models.OpenType.Selection)
            {
                if (ContextPresenter.SelectedSensors.Count == 0)
                    ContextPresenter.IsSelectionModeEnabled = false;
                else if (ContextPresenter.SelectedSensors.Count == 1)
                    ContextPresenter.IsSelectionModeEnabled = ContextPresenter.Interactor.CheckIfSr3Sensor();
                else
                    ContextPresenter.IsSelectionModeEnabled = true;
            }
            else
            {
                if (ContextPresenter.SelectedSensors.Count == 0)
                    ContextPresenter.DeSelectAll = true;
            }
        }

        /// <summary>
        /// Returning true stops the platform's default back navigation, so only the router's
        /// RouteBack runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((ListSensorsRouter)_dataPassing).RouteBack();
            return true;
        }

        void UpdateSelectedSensors()
        {
            // Takes a snapshot of the list's current selection as DisplayedSensor items in a new
            // observable collection.
            var toTheObservations = SensorListLongPressed.SelectedItems.Cast<DisplayedSensor>().ToObservableCollection();
            ContextPresenter.Interactor.UpdateSelectedSensors(toTheObservations);
        }

        /// <summary>
        /// Selects every row and then resets IsSelectAll so the presenter can raise it again later.
        /// </summary>
        void SelectAllSensors()
        {
            SensorListLongPressed.SelectAll();
            UpdateSelectedSensors();
            ContextPresenter.IsSelectAll = false;
        }
        /// <summary>
        /// Clears the selection, leaves selection mode on the presenter and restores the default
        /// status bar colour.
        /// </summary>
        void DeselectAllSensors()
        {
            SensorListLongPressed.SelectedItems.Clear();
            UpdateSelectedSensors();
            ContextPresenter.IsSelectionBar = false;
            ContextPresenter.IsSensorListLongPressed = false;
            ContextPresenter.DeSelectAll = false;
            ContextPresenter.Interactor.UpdateStatusBar(ThemeManager.Current.LannelorBackgroundColor.ToHex());
        }

        /// <summary>
        /// Each sort handler reacts only to a transition to checked, so only the newly chosen radio
        /// button sorts the list; the one being unchecked is ignored, and so is a null state.
        /// </summary>
        void SensorName_OnStateChanged(object sender, StateChangedEventArgs e)
        {
            if (e.IsChecked != null)
            {
                if ((bool)e.IsChecked)
                {
                    ContextPresenter.Interactor.SortSensorList(SortSensor.NAME);
                }
            }
        }

        void SensorTemperature_OnStateChanged(object sender, StateChangedEventArgs e)
        {
            if (e.IsChecked != null)
            {
                if ((bool)e.IsChecked)
                {
                    ContextPresenter.Interactor.SortSensorList(SortSensor.TEMPERATURE);
                }
            }
        }

        void SensorPercentageAchieved_OnStateChanged(object sender, StateChangedEventArgs e)
        {
            if (e.IsChecked != null)
            {
                if ((bool)e.IsChecked)
                {
                    ContextPresenter.Interactor.SortSensorList(SortSensor.STRENGTH_ACHIEVED);
                }
            }
        }

        void SensorSignalStrength_OnStateChanged(object sender, StateChangedEventArgs e)
        {
            if (e.IsChecked != null)
            {
                if ((bool)e.IsChecked)
                {
                    ContextPresenter.Interactor.SortSensorList(SortSensor.SIGNAL_STRENGTH);
                }
            }
        }

        void SensorLastUpdated_OnStateChanged(object sender, StateChangedEventArgs e)
        {
            if (e.IsChecked != null)
            {
                if ((bool)e.IsChecked)
                {
                    ContextPresenter.Interactor.SortSensorList(SortSensor.LAST_UPDATED);
                }
            }
        }

        void SensorLastTagged_OnStateChanged(object sender, StateChangedEventArgs e)
        {
            if (e.IsChecked != null)
            {
                if ((bool)e.IsChecked)
                {
                    ContextPresenter.Interactor.SortSensorList(SortSensor.LAST_TAGGED);
                }
            }
        }

        /// <summary>
        /// Hands the tapped sensor to the presenter's SelectedItem, which decides whether to open
        /// details or select it; a tap with no item data is ignored.
        /// </summary>
        void SensorListDisplay_OnItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            //Tapped to pop to details page or to select sensor depending on selection mode
            if (e.ItemData != null)
            {
                DisplayedSensor t;
                t = (DisplayedSensor)e.ItemData;
                ContextPresenter.SelectedItem = t;
            }
        }

        void PullToRefresh_OnRefreshing(object sender, EventArgs e)
        {
            ContextPresenter.RefreshCommand.Execute(null);
        }

        /// <summary>
        /// Loads the pinned sensors into the shared list, then hooks the editor events and the tab
        /// setup. The body has no await, so all of it runs before the caller continues.
        /// </summary>
        async Task SetupFloorPlan()
        {
            //Load data
            ContextPresenter.Interactor.LoadFloorPlanSensors();

            editor.ImageLoaded += Editor_ImageLoaded;
            editor.ItemSelected += Editor_ItemSelected;
            editor.ItemUnselected += EditorOnItemUnselected;
            editor.ToolbarSettings.IsVisible = false;
            SetupTabs();
        }

        void SetupTabs()
        {
            // The saved tab index is applied before the handler is attached, so restoring it is
            // not reported back as a change.
            ListSensorsTabView.SelectedIndex = AppProperties.Instance().SensorsListActiveTabIndex;
            ListSensorsTabView.SelectionChanged += SfTabView_SelectionChanged;
        }

        async void SfTabView_SelectionChanged(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
            AppProperties.Instance().SensorsListActiveTabIndex = e.Index;
        }

        /// <summary>
        /// For a pin, the details panel is shown unless the user is a producer. If the interactor
        /// cannot set the pin's sensor, the panel is hidden again and the selected pin is deleted
        /// from the editor.
        /// </summary>
        async void Editor_ItemSelected(object sender, ItemSelectedEventArgs args)
        {
            if (!isEditorReady)
                return;

            if (isTooltipShow && args.Settings is FloorPlanPin)
            {
                ContextPresenter.ShowSensorDetailsFloorPlan = !ContextPresenter.IsProducer;
                LastSelectedPin = args.Settings as FloorPlanPin;
                if (!ContextPresenter.Interactor.SetSensorForFloorPlan(LastSelectedPin?.SensorUUID))
                {
                    ContextPresenter.ShowSensorDetailsFloorPlan = false;
                    editor.Delete();
                }
            }
        }

        /// <summary>
        /// Runs when a pin is released, for example after it was dragged. The stored entry with the
        /// same UUID gets the pin's new bounds, truncated to int (bounds 12.7, 30.2 give X=12,
        /// Y=30), and is sent to the interactor. An unchanged position returns from the method with
        /// the list untouched.
        /// </summary>
        private void EditorOnItemUnselected(object sender, ItemUnselectedEventArgs e)
        {
            if (!isEditorReady)
                return;

            if(isTooltipShow && e.Settings is FloorPlanPin)
            { 
                ContextPresenter.ShowSensorDetailsFloorPlan = false;

                FloorPlanPin pin = e.Settings as FloorPlanPin;
                Rectangle bonds = (e.Settings as FloorPlanPin).Bounds;

                FloorPlanPin floorPlanPinOld = null;
                FloorPlanPin floorPlanPinNew = null;

                var listOfEditorItems = ListSectionsInteractor.FloorPlanSensorsPinned.SensorsPinned;
                foreach (var item in listOfEditorItems)
                {
                    if (item.SensorUUID == pin?.SensorUUID)
                    {
                        floorPlanPinOld = new FloorPlanPin();
                        floorPlanPinNew = new FloorPlanPin();

                        floorPlanPinOld = item;

                        if (item.X == bonds.X && item.Y == bonds.Y)
                            return;

                        item.X = (int)bonds.X;
                        item.Y = (int)bonds.Y;
                        floorPlanPinNew = item;
                        ContextPresenter.Interactor.UpdateSensorLocation(floorPlanPinNew,false);
                    }
                }
                // Old and new refer to the same stored item, so removing it and adding it again
                // moves it to the end of the list. If several entries share the UUID, only the
                // last one is moved.
                if(floorPlanPinOld != null)
                {
                    listOfEditorItems.Remove(floorPlanPinOld);
                }
                if(floorPlanPinNew != null)
                {
                    listOfEditorItems.Add(floorPlanPinNew);
                }

                // Assigns the edited list back to the shared holder.
                ListSectionsInteractor.FloorPlanSensorsPinned.SensorsPinned = listOfEditorItems;
            }
        }

        /// <summary>
        /// The body runs on the main thread. Each stored pin is drawn again as a 7x7 marker at its
        /// saved X,Y, zoom is restored from the saved string, and only then are editor events
        /// accepted through isEditorReady.
        /// </summary>
        void Editor_ImageLoaded(object sender, ImageLoadedEventArgs args)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                isTooltipShow = true;

                if (ListSectionsInteractor.FloorPlanSensorsPinned.SensorsPinned.Any())
                {
                    foreach (var item in ListSectionsInteractor.FloorPlanSensorsPinned.SensorsPinned)
                    {
                        editor.AddCustomView(SetCustomViewImage(), new FloorPlanPin
                        {
                            Bounds = new Rectangle(item.X, item.Y, 7.0, 7.0),
                            SelectedImageName = item.SelectedImageName,
                            SensorUUID = item.SensorUUID,
                            IsResizable = false
                        });
                    }

                    //workaround for adding pin only
                    editor.AddText("", null);

                    //workaround for removing text so pins are shown
                    editor.Delete();

                    //await method
                    await Task.Delay(50);
                }

                if (AppProperties.Instance().FloorPlanZoomLevel != null)
                {
                    editor.ZoomLevel = Double.Parse(AppProperties.Instance().FloorPlanZoomLevel, System.Globalization.CultureInfo.InvariantCulture);
                }

                isEditorReady = true;

            });
        }

        /// <summary>
        /// Resets the zoom to 1 and places the new pin at the image origin (0,0). The same origin
        /// is recorded in the shared pin list, so a later drag in EditorOnItemUnselected updates
        /// that entry by UUID.
        /// </summary>
        async void AddSensorPin(DisplayedSensor sensor)
        {
            await Task.Delay(50);
            editor.ZoomLevel = 1;

            editor.AddCustomView(SetCustomViewImage(), new FloorPlanPin
            {
                Bounds = new Rectangle(0, 0, 7.0, 7.0),
                SelectedImageName = sensor.Title,
                SensorUUID = sensor.DBEntity.UUID,
                IsResizable = false
            });

            ListSectionsInteractor.FloorPlanSensorsPinned.SensorsPinned.Add(new FloorPlanPin
            {
                X = 0,
                Y = 0,
                SelectedImageName = sensor.Title,
                SensorUUID = sensor.DBEntity.UUID
            });

            ContextPresenter.Interactor.NotifySensorInFloorPlan();
        }

        /// <summary>
        /// In a selection opened from the floor plan, deselection is cancelled when the first
        /// removed item is a pinned sensor, so pinned sensors cannot be unchecked there; only
        /// RemovedItems[0] is checked.
        /// </summary>
        void SensorListLongPressed_OnSelectionChanging(object sender,
            Syncfusion.ListView.XForms.ItemSelectionChangingEventArgs e)
        {
            if (ContextPresenter.DataStore.OpenFor == SharedCode.UI.Models.OpenType.Selection &&
            ContextPresenter.DataStore.NavigatedFrom == GTConstant.FloorPlan && e.RemovedItems.Count > 0
            && ((DisplayedSensor)e.RemovedItems[0]).PinnedSensor)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Builds a 7x7 marker image matching the 7x7 bounds given to each FloorPlanPin.
        /// </summary>
        Image SetCustomViewImage()
        {
            Image markerImage = new Image();
            markerImage.HeightRequest = 7;
            markerImage.WidthRequest = 7;
            markerImage.Source = ResourceManager.GetIconOfMapMarker();
            return markerImage;
        }

        /// <summary>
        /// Resets the editor to remove every marker; any exception is only logged.
        /// </summary>
        public void ClearSensorMarkers()
        {
            try
            {
                editor?.Reset();
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }
        }

        /// <summary>
        /// Deletes the editor's current selection and, when updateCloud is true, sends
        /// LastSelectedPin to UpdateSensorLocation with true. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        public void DeleteSensor(bool updateCloud)
        {
            try
            {
                editor?.Delete();

                if (updateCloud && LastSelectedPin != null)
                    ContextPresenter.Interactor.UpdateSensorLocation(LastSelectedPin,true);
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }
        }
    }
}
