using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Core.Authentication.Model;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Custom.ImagePicker;
using Core.Utility.Messages;
using SharedCode.UI.Models;
using Xamarin.Forms;
using ListSelectionMode = Syncfusion.ListView.XForms.SelectionMode;

namespace SharedCode.UI.Scene.ListSensors
{
    /// <summary>
    /// Presenter of the sensor list; the page binds to it. It wires itself to the interactor and
    /// router handed over through the data passing object, and holds the state of the list, the
    /// selection, the averages, the booster popup and the floor plan.
    /// </summary>
    public class ListSensorsPresenter : PresenterBase, ListSensorsDisplayLogic
    {
        #region variables
        private ObservableCollection<DisplayedSensor> _allItems = new ObservableCollection<DisplayedSensor>();
        private ObservableCollection<DisplayedSensor> _selectedSensors = new ObservableCollection<DisplayedSensor>();
        private bool _isListVisible;
        private bool _isScanBarVisible;
        private bool _isButtonVisible = true;
        private bool _isRefreshing;
        private string _selectedItemsCount = "0";
        private bool _deSelectAll;
        private bool _isSelectAll;
        private bool _isSelectionModeEnabled;
        private bool _isSortOptionsVisible;
        private bool _isSensorListLongPressed;
        private bool _isProducer;
        private string _averageTemperature = "--";
        private string _averageStrength = "--";
        private bool _isBoosterDetected;
        private bool _isBoosterAvailable;
        private DisplayedSensor _displayedBooster;
        private int _boosterPopupCounter;
        private DisplayedSensor _sensorForFloorPlan;
        private bool _floorPlanHasSensor;
        private ImageSource _floorPlanImage;
        private bool _showSensorDetailsFloorPlan;
        private Color _tabViewColor = ThemeManager.Current.LannelorBackgroundColor;
        private Color _tabTitleColor = ThemeManager.Current.NavToolBarTextColor;
        private Command _pairBoosterCommand;
        #endregion

        #region VIP
        public ListSensorsBusinessLogic Interactor { get; private set; }
        public ListSensorsDataStore DataStore { get; private set; }
        public ListSensorsRoutingLogic Router { get; private set; }
        #endregion

        public ListSensorsPresenter(ListSensorsDataPassing dataPassing)
        {
            Router = dataPassing as ListSensorsRoutingLogic;
            DataStore = dataPassing?.DataStore;
            Interactor = DataStore as ListSensorsBusinessLogic;

            if (Interactor != null)
            {
                Interactor.Presenter = this;
                Interactor.Router = Router;
                Interactor.UpdateTitle();
                Interactor.UpdateSubtitle();
                Interactor.UpdateBottomButton();
                // Other scenes (sensor data, new sensor) ask for a reload through a message, and
                // the heartbeat refreshes the rows from the database.
                Interactor.SubscribeLoadDataOnMainThread();
                Interactor.SubscriptHeartBeat();
                Interactor.LoadData();
            }
        }

        /// <summary>
        /// The page the router shows; the floor plan editor and the image picker live there.
        /// </summary>
        private ListSensorsPage ScenePage => Router?.SceneView as ListSensorsPage;

        #region List
        public ObservableCollection<DisplayedSensor> AllItems
        {
            get { return _allItems; }
            set { SetProperty(ref _allItems, value ?? new ObservableCollection<DisplayedSensor>()); }
        }

        public bool IsListVisible
        {
            get { return _isListVisible; }
            set { SetProperty(ref _isListVisible, value); }
        }

        public void SetListVisable(bool v)
        {
            IsListVisible = v;
        }

        /// <summary>
        /// The thin progress bar shown while Bluetooth scanning runs.
        /// </summary>
        public bool IsScanBarVisible
        {
            get { return _isScanBarVisible; }
            set { SetProperty(ref _isScanBarVisible, value); }
        }

        public void SetScanBarVisible(bool v)
        {
            IsScanBarVisible = v;
        }

        /// <summary>
        /// The row actions (more menu, signal), hidden for archived projects.
        /// </summary>
        public bool IsButtonVisible
        {
            get { return _isButtonVisible; }
            set { SetProperty(ref _isButtonVisible, value); }
        }

        public void SetIsButtonVisible(bool v)
        {
            IsButtonVisible = v;
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        public string AverageTemperature
        {
            get { return _averageTemperature; }
            set { SetProperty(ref _averageTemperature, value); }
        }

        public string AverageStrength
        {
            get { return _averageStrength; }
            set { SetProperty(ref _averageStrength, value); }
        }

        /// <summary>
        /// Producers look at their clients' sensors read-only.
        /// </summary>
        public bool IsProducer
        {
            get { return _isProducer; }
            set { SetProperty(ref _isProducer, value); }
        }

        public Color TabViewColor
        {
            get { return _tabViewColor; }
            set { SetProperty(ref _tabViewColor, value); }
        }

        public Color TabTitleColor
        {
            get { return _tabTitleColor; }
            set { SetProperty(ref _tabTitleColor, value); }
        }

        /// <summary>
        /// A tap opens the sensor, unless the list is picking sensors: then the tap only selects
        /// the row (the list view keeps that selection).
        /// </summary>
        public DisplayedSensor SelectedItem
        {
            get { return null; }
            set
            {
                if (value == null || IsPicking)
                    return;
                Interactor?.ClickOnItem(value);
            }
        }

        public void DisplayMoreMenu(string name, IList<ImageMenuItem> menuItems)
        {
            MessagingCenter.Send<object, Message>(this, Message.KeyMessage, new Message
            {
                Type = MessageType.Menu,
                Title = name,
                MenuItems = menuItems?.ToList()
            });
        }
        #endregion

        #region Sorting
        public bool IsSortOptionsVisible
        {
            get { return _isSortOptionsVisible; }
            set { SetProperty(ref _isSortOptionsVisible, value); }
        }

        public Command SortCommand => new Command(() => IsSortOptionsVisible = !IsSortOptionsVisible);
        #endregion

        #region Selection
        /// <summary>
        /// True while rows are picked: after a long press, or when the list was opened to select
        /// sensors for another scene.
        /// </summary>
        public bool IsPicking => IsSensorListLongPressed || DataStore?.OpenFor == OpenType.Selection;

        /// <summary>
        /// How the list view treats taps: several rows may be picked while picking, none otherwise.
        /// </summary>
        public ListSelectionMode ListSelectionMode => IsPicking ? ListSelectionMode.Multiple : ListSelectionMode.None;

        public bool IsSensorListLongPressed
        {
            get { return _isSensorListLongPressed; }
            set
            {
                if (SetProperty(ref _isSensorListLongPressed, value))
                {
                    OnPropertyChanged(nameof(IsPicking));
                    OnPropertyChanged(nameof(ListSelectionMode));
                }
            }
        }

        public ObservableCollection<DisplayedSensor> SelectedSensors
        {
            get { return _selectedSensors; }
            set { SetProperty(ref _selectedSensors, value ?? new ObservableCollection<DisplayedSensor>()); }
        }

        public string SelectedItemsCount
        {
            get { return _selectedItemsCount; }
            set { SetProperty(ref _selectedItemsCount, value); }
        }

        /// <summary>
        /// Setting it to true asks the page to clear the selection. Only that request is raised:
        /// the page sets it back to false when done, silently, so the page does not clear again.
        /// </summary>
        public bool DeSelectAll
        {
            get { return _deSelectAll; }
            set { SetRequest(ref _deSelectAll, value, nameof(DeSelectAll)); }
        }

        /// <summary>
        /// Setting it to true asks the page to select every row; resetting it is silent too.
        /// </summary>
        public bool IsSelectAll
        {
            get { return _isSelectAll; }
            set { SetRequest(ref _isSelectAll, value, nameof(IsSelectAll)); }
        }

        private void SetRequest(ref bool field, bool value, string propertyName)
        {
            if (field == value)
                return;
            field = value;
            if (value)
                OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Enables the confirm action while sensors are picked for another scene.
        /// </summary>
        public bool IsSelectionModeEnabled
        {
            get { return _isSelectionModeEnabled; }
            set { SetProperty(ref _isSelectionModeEnabled, value); }
        }

        public Command SelectAllCommand => new Command(() => IsSelectAll = true);

        public Command CancelSelectionCommand => new Command(() => DeSelectAll = true);

        /// <summary>
        /// The menu for every picked sensor at once.
        /// </summary>
        public Command MoreCommand => new Command(() => Interactor?.ClickOnMore(SelectedSensors));

        /// <summary>
        /// The menu of one row; the row is the command parameter.
        /// </summary>
        public Command MoreItemCommand => new Command(item =>
        {
            if (item is DisplayedSensor sensor)
                Interactor?.ClickOnMoreItem(sensor, false);
        });

        /// <summary>
        /// Confirms the picked sensors for the gradient that asked for them.
        /// </summary>
        public Command SelectionDoneCommand => new Command(() =>
        {
            if (IsSelectionModeEnabled)
                Interactor?.SaveForGradient();
        });
        #endregion

        #region Refresh and add
        public Command RefreshCommand => new Command(async () =>
        {
            IsRefreshing = true;
            if (Interactor != null)
            {
                await Interactor.RefreshDataAsync();
            }
            IsRefreshing = false;
        });

        protected override void ExecuteBottomButtonCommand()
        {
            Interactor?.Add();
        }
        #endregion

        #region Booster
        /// <summary>
        /// Opens the "SmartBooster detected" popup.
        /// </summary>
        public bool IsBoosterDetected
        {
            get { return _isBoosterDetected; }
            set { SetProperty(ref _isBoosterDetected, value); }
        }

        /// <summary>
        /// Shows the booster tile.
        /// </summary>
        public bool IsBoosterAvailable
        {
            get { return _isBoosterAvailable; }
            set { SetProperty(ref _isBoosterAvailable, value); }
        }

        public DisplayedSensor DisplayedBooster
        {
            get { return _displayedBooster; }
            set { SetProperty(ref _displayedBooster, value); }
        }

        /// <summary>
        /// How often the popup was shown since the page appeared; it is offered only while 0.
        /// </summary>
        public int BoosterPopupCounter
        {
            get { return _boosterPopupCounter; }
            set { SetProperty(ref _boosterPopupCounter, value); }
        }

        public void ShowBoosterPopup()
        {
            BoosterPopupCounter++;
            IsBoosterDetected = true;
        }

        public void HideBoosterPopup()
        {
            IsBoosterDetected = false;
        }

        public Command PairBoosterCommand => _pairBoosterCommand ?? (_pairBoosterCommand = new Command(() => Interactor?.PairBooster()));

        public Command HideBoosterPopupCommand => new Command(HideBoosterPopup);

        public Command BoosterCommand => new Command(() => Interactor?.ClickOnBooster());
        #endregion

        #region Floor plan
        public ImageSource FloorPlanImage
        {
            get { return _floorPlanImage; }
            set
            {
                if (SetProperty(ref _floorPlanImage, value))
                    OnPropertyChanged(nameof(HasFloorPlanImage));
            }
        }

        public bool HasFloorPlanImage => FloorPlanImage != null;

        public DisplayedSensor SensorForFloorPlan
        {
            get { return _sensorForFloorPlan; }
            set { SetProperty(ref _sensorForFloorPlan, value); }
        }

        /// <summary>
        /// True between picking a sensor for the plan and placing its marker.
        /// </summary>
        public bool FloorPlanHasSensor
        {
            get { return _floorPlanHasSensor; }
            set { SetProperty(ref _floorPlanHasSensor, value); }
        }

        /// <summary>
        /// Shows the panel of the sensor whose marker is selected.
        /// </summary>
        public bool ShowSensorDetailsFloorPlan
        {
            get { return _showSensorDetailsFloorPlan; }
            set { SetProperty(ref _showSensorDetailsFloorPlan, value); }
        }

        public void DisplayImage(ImageSource fromStream)
        {
            FloorPlanImage = fromStream;
        }

        /// <summary>
        /// Offers taking or choosing the plan photo; "edit" (a plan is there) also offers deleting
        /// it. The interactor receives the picked image.
        /// </summary>
        public void DisplayImagePicker(string operation)
        {
            var page = ScenePage;
            if (page == null)
                return;

            Device.BeginInvokeOnMainThread(async () =>
            {
                await ImagePicker.Instance().showImagePickerDialogAsync(page, operation == "edit" && HasFloorPlanImage);
            });
        }

        public void ClearSensorMarker()
        {
            ScenePage?.ClearSensorMarkers();
        }

        public void DeleteSensorMarker(bool updateCloud = true)
        {
            ShowSensorDetailsFloorPlan = false;
            ScenePage?.DeleteSensor(updateCloud);
        }

        public Command FloorPlanPhotoCommand => new Command(() => Interactor?.SetPhoto(HasFloorPlanImage ? "edit" : "add"));

        public Command AddSensorToFloorPlanCommand => new Command(() =>
        {
            if (HasFloorPlanImage)
                Interactor?.SelectSensorsForFloorplan();
        });

        public Command FloorPlanSensorDetailCommand => new Command(() => Interactor?.NavigateToSensorDetail());

        public Command FloorPlanSensorMoreCommand => new Command(() => Interactor?.ClickOnMoreItemFloorPlanSensor());
        #endregion
    }
}
