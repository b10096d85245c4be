/*
 * Drives the data page for one sensor. It links the stored Sensor record, an optional BLE device,
 * a detail view model and up to four graph view models. The constructor captures the sensor and
 * its project and builds the commands. SetCarouselViewModels must then hand over the detail and
 * graph view models before the page first appears, because the DataType setter, the calculation
 * refresh and ResetZoom all use them. On first appearance the page goes offline and computes from
 * stored data, or goes online and downloads over BLE behind a progress dialog. Edits to the image,
 * pouring time and mix are saved under a shared DB lock and announced with an "i_update_data"
 * message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.BLE;
using Core.BLE.Models;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.SyncTasks;
using Core.UI.Utility;
using Core.UI.ViewModels.SensorDataPageViewModels;
using Core.UI.Views;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Custom.ImagePicker;
using Core.Utility.EventArgs;
using Core.Utility.Messages;
using Core.Utility.Properties;
using Core.Utility.Services;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Core.UI.ViewModels
{
    /// <summary>
    /// One instance serves one sensor page. It listens to the sensor's PropertyChanged from
    /// construction until StopAll detaches it together with the graph handlers.
    /// </summary>
    public class SensorDataViewModel : AuthorizedViewModelBase
    {
        /// <summary>
        /// Assigned only once, in InitializeCommonValues. Every handler, command and getter below
        /// reads it without reassigning it.
        /// </summary>
        public Sensor _sensor { get; private set; }
        public ICommand DismissMenu { get; set; }
        public string MenuTitle { get; set; }

        public ObservableCollection<Xamarin.Forms.View> ItemsSource { get; set; }
        public ObservableCollection<ImageMenuItem> AllMenuItems { get; set; } = new ObservableCollection<ImageMenuItem>();

        /// <summary>
        /// Reached through the sensor's section. CanUpdate and the share-menu logic read its demo,
        /// archived and read-only flags.
        /// </summary>
        private Project _project;

        private Section _section;

        /// <summary>
        /// Optional constructor argument. When it is null, OnPageAppearing always chooses offline
        /// mode and no device change handler is attached.
        /// </summary>
        private SmartSensorDevice _device;
        /// <summary>
        /// Only some of these are filled, depending on the app type. The SmartRockHumidity app gets
        /// the humidity and temperature-humidity graphs; every other app type gets the maturity and
        /// strength graphs. The temperature graph and the detail view model are always set by
        /// SetCarouselViewModels.
        /// </summary>
        private SensorGraphViewModel _sensorTemperatureGraphViewModel;
        private SensorDetailViewModel _sensorDetailViewModel;
        private SensorGraphViewModel _sensorMaturityGraphViewModel;
        private SensorGraphViewModel _sensorHumidityGraphViewModel;
        private SensorGraphViewModel _sensorTemperatureHumidityGraphViewModel;
        private SensorGraphViewModel _sensorStrengthGraphViewModel;

        /// <summary>
        /// Assigned when the online download starts. It is read later to learn whether a failed
        /// download was cancelled, and to read live temperature and humidity from the current
        /// device.
        /// </summary>
        internal GTBLEManager gtBLEManagerInstance;
        /// <summary>
        /// Created anew for each online download. OnPageDisAppearing hides its dialog if one
        /// exists.
        /// </summary>
        private BLEDataDownloadingViewManager bleDatadownloadingViewManager;

        internal SensorDataType _dataType;
        /// <summary>
        /// Guards the first-appearance work so it runs once. It stays false when an offline sensor
        /// without data sends the user straight back.
        /// </summary>
        private bool _pageLoaded;

        /// <summary>
        /// The common values, including the commands, are built before the sensor subscription.
        /// This way a property change never reaches a handler that has no state to work with.
        /// </summary>
        public SensorDataViewModel(Sensor sensor, ContentPage page, SmartSensorDevice device = null) : base(page)
        {
            InitializeCommonValues(sensor, device);
            _sensor.PropertyChanged += SensorPropertyChanged;
        }

        /// <summary>
        /// Offline gives a gray text colour, font size 23 and the localized offline status; online
        /// gives black and size 60 and leaves the status text alone. After going online, the status
        /// is filled by device temperature updates. The setter writes to the detail view model, so
        /// it throws if SetCarouselViewModels has not run.
        /// </summary>
        internal SensorDataType DataType
        {
            get => _dataType;
            set
            {
                _dataType = value;
                _sensorDetailViewModel.ColorTemperatureText = _dataType == SensorDataType.OffLine
                    ? Xamarin.Forms.Color.Gray
                    : Xamarin.Forms.Color.Black;
                
                _sensorDetailViewModel.SensorStatusFontSize = _dataType == SensorDataType.OffLine ? 23 : 60;
                if (value == SensorDataType.OffLine)
                {
                    _sensorDetailViewModel.SensorStatus = StringService.GetLocalizedString("sensor_data_offline");
                    // Only the SmartRockHumidity app shows a humidity field on the detail view, so
                    // only there is it also marked offline.
                    if (GlobalValues.App == AppType.SmartRockHumidity)
                    {
                        _sensorDetailViewModel.RelativeHumidity = StringService.GetLocalizedString("sensor_data_offline");
                        _sensorDetailViewModel.ColorHumidityText = _dataType == SensorDataType.OffLine
                            ? Xamarin.Forms.Color.Gray
                            : Xamarin.Forms.Color.Black;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every appearance. The image picker handler added here is removed in
        /// OnPageDisAppearing, so only the visible page receives picked images.
        /// </summary>
        public override void OnPageAppearing()
        {
            imagePickerInstance.ImagePicked += OnImagePicked;

            if (!_pageLoaded)
            {
                // Online needs all three conditions: a device was passed in, it currently has a
                // signal, and CanConnectToSensor allows it. Missing any one of them means offline.
                DataType = _device == null || !_device.HasSignal || !CanConnectToSensor() ? SensorDataType.OffLine : SensorDataType.Online;
                if (DataType == SensorDataType.OffLine)
                {
                    // Offline with nothing stored leaves nothing to show, so the page navigates
                    // back at once and _pageLoaded stays false.
                    if (!_sensor.HasData)
                    {
                        BackButtonPressed(null);
                        return;
                    }
                    // May raise a warning and, outside the SmartRockHumidity app, open the
                    // pouring-time picker before the calculation below runs.
                    CheckValidPouringTime();

                    // The more-options command's CanExecute reads IsDownloadingFinished. Its
                    // setter does not refresh the command, so ChangeCanExecute must follow every
                    // change to enable the three-dot menu.
                    IsDownloadingFinished = true;
                    ((Command)MoreOptionsTapCommand).ChangeCanExecute();
                    _sensorDetailViewModel.SensorStatus = StringService.GetLocalizedString("sensor_data_offline");
                    // Not awaited. The calculation runs in the background and its results are
                    // applied to the views on the main thread when ready.
                    ExecuteCalculationAndUpdateViews();
                    AICheck();
                }
                else
                {
                    // Not awaited either. The download shows its own progress dialog and reports
                    // success or failure through its handlers.
                    DownloadDataAsync();
                }
                // Runs in both modes, so a stored or remote sensor image is shown whether or not a
                // download takes place.
                LoadImage();

                _pageLoaded = true;
            }
        }
        
        /// <summary>
        /// Counterpart to AICheck. It cancels any pending pouring-time check held by the same task
        /// manager.
        /// </summary>
        private void CancelAICheck()
        {
            AIDetectPourtingTimeTaskManager.CancelCheckAIPouringTime();
        }

        /// <summary>
        /// Passes only the sensor UUID to the background pouring-time check. It runs after the
        /// offline calculation, after the offline command and after every download attempt, whether
        /// it succeeded or not.
        /// </summary>
        private void AICheck()
        {
            AIDetectPourtingTimeTaskManager.CheckAIPouringTime(_sensor.UUID);
        }

        /// <summary>
        /// Warns with code 41 when the stored pouring time is marked invalid. The message includes
        /// the sensor's local start time, which is the earliest allowed value.
        /// </summary>
        private void CheckValidPouringTime()
        {
            if (_sensor.HasInValidPouringTime)
            {
                MessagingCenter.Send<object, Message>(this, "message", new Message
                {
                    Text = string.Format(StringService.GetLocalizedString("all_template_warning_invalid_pouring_time"), _sensor.LocalStartTimeString),
                    Code = 41,
                    Type = MessageType.Warning
                });

                // The SmartRockHumidity app only gets the warning. Other apps also open the picker
                // so the user can correct the time at once.
                if (GlobalValues.App != AppType.SmartRockHumidity)
                {
                    SetPouringTime();
                }
            }
        }

        /// <summary>
        /// Tears down what appearing and downloading set up: the progress dialog, the image picker
        /// handler, the sleep subscription, the pending sensor connection and the device change
        /// handler. It also resumes cloud sync and leaves the detail view in its offline state.
        /// </summary>
        public override void OnPageDisAppearing()
        {
            bleDatadownloadingViewManager?.HideProgressDialog();
            SyncCloudTaskManager.ResumeSync();
            imagePickerInstance.ImagePicked -= OnImagePicked;
            MessagingCenter.Unsubscribe<object, object>(this, "application_sleep");
            BLEDataDowloadingTaskManager.CancelConnectSensor();
            // This also writes the offline status text. Because _pageLoaded is already true, a
            // later appearance does not recompute the mode.
            DataType = SensorDataType.OffLine;
            if (_device != null)
            {
                _device.PropertyChanged -= device_PropertyChanged;
            }
        }
        
        /// <summary>
        /// Pouring time and mix commands are created only for projects that are not archived and
        /// not read-only. The mix command is also skipped for EvraVel devices. Otherwise these
        /// commands stay null and their buttons have nothing bound to them.
        /// </summary>
        private void InitializeCommonValues(Sensor sensor, SmartSensorDevice device)
        {
            _sensor = sensor;
            _section = _sensor.Section;
            _project = _section?.Project;
            _device = device;

            // The image command is created for every project. Its CanUpdate check still disables
            // it for demo, archived or read-only projects.
            AddImageCommand = new Command(() => { AddImageAsync(); }, CanUpdate);
            if (_project.IsArchived == false && _project.IsReadOnly == false)
            {
                PickPouringTime = new Command(() => { SetPouringTime(); }, CanUpdate);
                if (DBModelExtension.GetDeviceType(sensor) != DeviceType.EvraVel)
                {
                    PickMix = new Command(() => { SetMix(); }, CanUpdate);
                }
            }
            
            HeaderText = _sensor.Name;
            // The toolbar title is the sensor name, truncated at the tail when too long.
            InitializeToolBar(_sensor.Name, isEditing: false, isCalibrating: true, color: null, isProgressing: false, LineBreakMode.TailTruncation, true);
            // Builds the more-options command and the fixed report and edit menu items. The share
            // item is added later, on demand.
            SetThreeDotOptionMenu();
        }

        /// <summary>
        /// Maps sensor property names to view updates. UI writes are marshalled to the main thread.
        /// For example, saving a new image sets ImageLink, Image and EditedAt: that triggers
        /// LoadImage twice and then a recalculation.
        /// </summary>
        private void SensorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Mix"))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _sensorDetailViewModel.SelectedMix = _sensor.Mix;
                });
            }
            else if (e.PropertyName.Equals("PouringTimeAt"))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _sensorDetailViewModel.SelectedDate = _sensor.LocalPouringTime;
                });
            }
            else if (e.PropertyName.Equals("Name"))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    HeaderText = _sensor.Name;
                });
            }
            else if (e.PropertyName.Equals("ImageLink") || e.PropertyName.Equals("Image"))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    LoadImage();
                });
            }
            else if (e.PropertyName.Equals("EditedAt"))
            {
                // No main-thread dispatch here, because ExecuteCalculationAndUpdateViews
                // dispatches its own view updates.
                ExecuteCalculationAndUpdateViews();
            }
        }

        /// <summary>
        /// Computes the summary for the sensor UUID through the calculation task manager. A null
        /// result leaves every view unchanged. Otherwise the detail values are copied on the main
        /// thread and each graph that exists for this app type is refreshed.
        /// </summary>
        internal async Task ExecuteCalculationAndUpdateViews()
        {
            var result = await SensorCalculationTaskManager.ExecuteCalculation(_sensor.UUID);
            if (result == null) return;

            Device.BeginInvokeOnMainThread(() =>
            {
                _sensorDetailViewModel.MinimumTemperature = result.MinimumTemperatureString;
                _sensorDetailViewModel.MaximumTemperature = result.MaximumTemperatureString;
                _sensorDetailViewModel.IsMinimumTemperatureLimitReached = result.IsMinimumTemperatureLimitReached;
                _sensorDetailViewModel.IsMaximumTemperatureLimitReached = result.IsMaximumTemperatureLimitReached;

                _sensorDetailViewModel.MinimumHumidity = result.MinimumHumidityString;
                _sensorDetailViewModel.MaximumHumidity = result.MaximumHumidityString;
                _sensorDetailViewModel.IsMinimumHumidityLimitReached = result.IsMinimumHumidityLimitReached;

                _sensorDetailViewModel.Maturity = result.MaturityString;
                _sensorDetailViewModel.Strength = result.StrengthString;
                _sensorDetailViewModel.IsStrengthLimitReached = result.IsStrengthLimitReached;

                // The temperature graph is refreshed in every app type. The graphs below are
                // null-checked because SetCarouselViewModels may have received null for them.
                _sensorTemperatureGraphViewModel.OnDataSet();

                if (GlobalValues.App == AppType.SmartRockHumidity)
                {
                    _sensorHumidityGraphViewModel?.OnDataSet();
                    _sensorTemperatureHumidityGraphViewModel?.OnDataSet();
                }
                else
                {
                    if (_sensorMaturityGraphViewModel != null)
                    {
                        _sensorMaturityGraphViewModel.Maturity = result.Maturity;
                        // The main Y-axis title is switched to the graph's maturity title before
                        // the points and the pouring index are set and the graph is redrawn.
                        _sensorMaturityGraphViewModel.YAxisTitleMain = _sensorMaturityGraphViewModel.YAxisTitleMaturity;
                        _sensorMaturityGraphViewModel.MainFloatPoints = result.DataMaturity;
                        _sensorMaturityGraphViewModel.IndexPourtingAt = result.IndexPourtingAt;
                        _sensorMaturityGraphViewModel.OnDataSet();
                    }

                    if (_sensorStrengthGraphViewModel != null)
                    {
                        _sensorStrengthGraphViewModel.Strength = result.Strength;
                        // Same sequence as the maturity graph, using the strength title, the
                        // strength points and the same pouring index.
                        _sensorStrengthGraphViewModel.YAxisTitleMain = _sensorStrengthGraphViewModel.YAxisTitleStrength;
                        _sensorStrengthGraphViewModel.MainFloatPoints = result.DataStrength;
                        _sensorStrengthGraphViewModel.IndexPourtingAt = result.IndexPourtingAt;
                        _sensorStrengthGraphViewModel.OnDataSet();
                    }
                }
            });
        }

        /// <summary>
        /// Runs only in online mode. It hooks device updates and the sleep and disconnect messages,
        /// counts the readings already stored, opens the progress dialog with the dialog's actions
        /// wired up, and then performs the first download attempt.
        /// </summary>
        internal async Task DownloadDataAsync()
        {
            if (DataType == SensorDataType.OffLine)
            {
                return;
            }

            if (_device != null)
            {
                _device.PropertyChanged += device_PropertyChanged;
            }

            // Going to sleep cancels the pending sensor connection. OnPageDisAppearing
            // unsubscribes this message.
            MessagingCenter.Subscribe<object, object>(this, "application_sleep", (senderp, args) =>
            {
                BLEDataDowloadingTaskManager.CancelConnectSensor();
            });

            // A BLE disconnect switches the detail view to its offline look and status.
            MessagingCenter.Subscribe<object, object>(this, "BLEDisconnected", (senderp, args) =>
            {
                DataType = SensorDataType.OffLine;
            });

            // A missing temperature list counts as zero stored readings.
            int sensorDataCount = _sensor.TemperaturesData?.Count ?? 0;

            if (GlobalValues.App == AppType.SmartRockHumidity)
            {
                int humiditiesDataCount = _sensor.HumiditiesData?.Count ?? 0;
                
                // In the humidity app, stored data counts only when both lists match. For example,
                // 120 temperatures and 118 humidities give 0, so the dialog is told there is no
                // usable stored data.
                sensorDataCount = sensorDataCount == humiditiesDataCount ? sensorDataCount : 0;
            }

            gtBLEManagerInstance = GTBLEManager.Instance();
            bleDatadownloadingViewManager = new BLEDataDownloadingViewManager(ContextPage, _device, sensorDataCount > 0);
            bleDatadownloadingViewManager.ShowProgressDialog();

            // Cancelling the dialog leaves the page.
            bleDatadownloadingViewManager.OnCancellCommandExecuted += (sender, e) =>
            {
                BackButtonPressed(this);
            };
            // Choosing offline repeats the offline branch of OnPageAppearing: it enables the menu,
            // calculates from stored data and starts the AI check.
            bleDatadownloadingViewManager.OnOfflineCommandExecuted += (sender, e) =>
            {
                DataType = SensorDataType.OffLine;
                IsDownloadingFinished = true;
                ((Command)MoreOptionsTapCommand).ChangeCanExecute();
                ExecuteCalculationAndUpdateViews();
                AICheck();
            };
            bleDatadownloadingViewManager.OnReconnectCommandExecuted += async (sender, e) =>
            {
                // A reconnect retries the download only when the sensor has a non-zero log
                // interval. Otherwise the request is ignored.
                if (_sensor.LogInterval != 0)
                {
                    await DownloadDataAndSaveToBDAsync(sensorDataCount);
                }
            };
            await DownloadDataAndSaveToBDAsync(sensorDataCount);
        }

        private async Task DownloadDataAndSaveToBDAsync(int sensorDataCount = default(int))
        {
            var result = await BLEDataDowloadingTaskManager.DownloadDataAndSaveToBDAsync(_sensor.UUID, _device);
            // On success the dialog is hidden and the menu enabled. If the download failed without
            // being cancelled and the device reports zero downloads, the page goes back and
            // warning 33 is shown. Any other failure leaves the dialog as it is, with its cancel,
            // offline and reconnect actions.
            if (result)
            {
                bleDatadownloadingViewManager.HideProgressDialog();
                IsDownloadingFinished = true;
                ((Command)MoreOptionsTapCommand).ChangeCanExecute();
            }
            else if (!gtBLEManagerInstance.IsCancelledConnectToDeviceAsync && gtBLEManagerInstance.CurrentSensor != null &&
                !gtBLEManagerInstance.CurrentSensor.IsCancelledReadSensorDataAsync && _device.DownloadCount == 0)
            {
                BackButtonPressed(null);
                MessagingCenter.Send<object, Message>(this, "message", new Message
                {
                    Title = StringService.GetLocalizedString("sensor_data_warning_title_logcount_is0"),
                    Text = StringService.GetLocalizedString("sensor_data_warning_message_logcount_is0"),
                    Code = 33,
                    Type = MessageType.Warning
                });
            }

            AICheck();
        }

        /// <summary>
        /// Updates the detail view from live device values as they change. Other property names are
        /// ignored.
        /// </summary>
        private void device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Temperature":
                    // In imperial units the Celsius reading is converted first. For example, 20 °C
                    // gives 68, shown as "68.0". A null conversion result leaves the status null.
                    if (AppSettingValues.GetUnit() == UnitType.Imperial)
                    {
                        _sensorDetailViewModel.SensorStatus = Equation.ConvertCelsiusToFahrenheit(gtBLEManagerInstance.CurrentSensor.Temperature)?.ToString("0.0", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // Formatting with "0.0" and the invariant culture always gives one decimal
                        // and a dot separator. For example, 21.456 becomes "21.5".
                        _sensorDetailViewModel.SensorStatus = gtBLEManagerInstance.CurrentSensor.Temperature.ToString("0.0", CultureInfo.InvariantCulture);
                    }
                    break;
                case "RelativeHumidity":
                    // Relative humidity is shown only when the connected device is a
                    // EvraVelDevice.
                    var device = gtBLEManagerInstance.CurrentSensor as EvraVelDevice;
                    if (device != null)
                    {
                        _sensorDetailViewModel.RelativeHumidity = device.RelativeHumidity.ToString("0.0", CultureInfo.InvariantCulture);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Holds the temperature graph plus each non-null extra graph. StopAll walks the same list
        /// to detach the handlers that SetCarouselViewModels attached.
        /// </summary>
        private List<SensorGraphViewModel> _graphViewModels;

        /// <summary>
        /// Must run after the constructor and before the page first appears. The pick commands it
        /// copies come from InitializeCommonValues, and the mode setter and calculation need the
        /// detail view model. In the humidity app with graph1 null, the list ends up with two
        /// entries.
        /// </summary>
        public void SetCarouselViewModels(SensorDetailViewModel detailViewModel,
            SensorGraphViewModel temperatureGraphViewModel,
            SensorGraphViewModel graph1ViewModel,
            SensorGraphViewModel graph2ViewModel)
        {
            _sensorTemperatureGraphViewModel = temperatureGraphViewModel;
            _sensorDetailViewModel = detailViewModel;
            _graphViewModels = new List<SensorGraphViewModel>();
            _graphViewModels.Add(_sensorTemperatureGraphViewModel);

            if (GlobalValues.App == AppType.SmartRockHumidity)
            {
                _sensorHumidityGraphViewModel = graph1ViewModel;
                _sensorTemperatureHumidityGraphViewModel = graph2ViewModel;

                if (_sensorHumidityGraphViewModel != null)
                {
                    _graphViewModels.Add(_sensorHumidityGraphViewModel);
                }
                if (_sensorTemperatureHumidityGraphViewModel != null)
                {
                    _graphViewModels.Add(_sensorTemperatureHumidityGraphViewModel);
                }
            }
            else
            {
                // These commands may be null for archived or read-only projects, and PickMix is
                // also null for EvraVel devices. A null here leaves the matching buttons without a
                // command.
                _sensorDetailViewModel.PickPouringTime = PickPouringTime;
                _sensorDetailViewModel.PickMix = PickMix;
                _sensorMaturityGraphViewModel = graph1ViewModel;
                _sensorMaturityGraphViewModel.PickPouringTime = PickPouringTime;
                _sensorMaturityGraphViewModel.PickMix = PickMix;
                _sensorStrengthGraphViewModel = graph2ViewModel;
                _sensorStrengthGraphViewModel.PickPouringTime = PickPouringTime;
                _sensorStrengthGraphViewModel.PickMix = PickMix;

                if (_sensorMaturityGraphViewModel != null)
                {
                    _graphViewModels.Add(_sensorMaturityGraphViewModel);
                }
                if (_sensorStrengthGraphViewModel != null)
                {
                    _graphViewModels.Add(_sensorStrengthGraphViewModel);
                }
            }

            // Each graph receives the sensor's own change notifications directly, in addition to
            // this view model's handler.
            foreach (SensorGraphViewModel graphViewModel in _graphViewModels)
            {
                _sensor.PropertyChanged += graphViewModel.SensorPropertyChanged;
            }

            // The first tab is selected only after every graph field is assigned, because the
            // Position setter calls ResetZoom, which reads those graph view models.
            ChangePosition(0);
            // Tabs map to fixed positions: data 0, temperature 1, graph two 2, graph three 3,
            // image 4.
            DataTabSelectedCommand = new Command(() =>
            {
                ChangePosition(0);
            });

            TemperatureTabSelectedCommand = new Command(() =>
            {
                ChangePosition(1);
            });

            Graph2TabSelectedCommand = new Command(() =>
            {
                ChangePosition(2);
            });

            Graph3TabSelectedCommand = new Command(() =>
            {
                ChangePosition(3);
            });

            ImageTabSelectedCommand = new Command(() =>
            {
                ChangePosition(4);
            });
        }

        private int _position;
        /// <summary>
        /// Every change refreshes all five tab icons and resets zoom and pan on the graphs before
        /// notifying the bound carousel.
        /// </summary>
        public int Position
        {
            get { return _position; }
            set
            {
                _position = value;
                UpdateTabImages();

                ResetZoom();

                OnPropertyChanged("Position");
            }
        }

        private void ChangePosition(int position)
        {
            Position = position;
        }

        /// <summary>
        /// All five icons are notified because each getter compares itself with Position. Moving
        /// from 1 to 3, for instance, changes both the temperature and the graph-three icons.
        /// </summary>
        private void UpdateTabImages()
        {
            OnPropertyChanged("DataTabImage");
            OnPropertyChanged("TemperatureTabImage");
            OnPropertyChanged("Graph2TabImage");
            OnPropertyChanged("Graph3TabImage");
            OnPropertyChanged("ImageTabImage");
        }

        /// <summary>
        /// The zoom behaviour may not be attached yet, hence the null-conditional calls. The graph
        /// view models themselves are chosen by app type, as in SetCarouselViewModels.
        /// </summary>
        public void ResetZoom()
        {
            _sensorTemperatureGraphViewModel.ZoomPanGraphBehaviour?.Reset();

            if (GlobalValues.App == AppType.SmartRockHumidity)
            {
                _sensorHumidityGraphViewModel.ZoomPanGraphBehaviour?.Reset();
                _sensorTemperatureHumidityGraphViewModel.ZoomPanGraphBehaviour?.Reset();
            }
            else
            {
                _sensorMaturityGraphViewModel.ZoomPanGraphBehaviour?.Reset();
                _sensorStrengthGraphViewModel.ZoomPanGraphBehaviour?.Reset();
            }
        }

        /// <summary>
        /// The tab command properties raise PropertyChanged because their commands are created in
        /// SetCarouselViewModels, after the page may already have bound to them.
        /// </summary>
        private ICommand _dataTabSelectedCommand;

        public ICommand DataTabSelectedCommand
        {
            get { return _dataTabSelectedCommand; }
            set
            {
                _dataTabSelectedCommand = value;
                OnPropertyChanged("DataTabSelectedCommand");
            }
        }

        private ICommand _temperatureTabSelectedCommand;

        public ICommand TemperatureTabSelectedCommand
        {
            get { return _temperatureTabSelectedCommand; }
            set
            {
                _temperatureTabSelectedCommand = value;
                OnPropertyChanged("TemperatureTabSelectedCommand");
            }
        }

        private ICommand _graph2TabSelectedCommand;

        public ICommand Graph2TabSelectedCommand
        {
            get { return _graph2TabSelectedCommand; }
            set
            {
                _graph2TabSelectedCommand = value;
                OnPropertyChanged("Graph2TabSelectedCommand");
            }
        }

        private ICommand _graph3TabSelectedCommand;

        public ICommand Graph3TabSelectedCommand
        {
            get { return _graph3TabSelectedCommand; }
            set
            {
                _graph3TabSelectedCommand = value;
                OnPropertyChanged("Graph3TabSelectedCommand");
            }
        }

        private ICommand _imageTabSelectedCommand;

        public ICommand ImageTabSelectedCommand
        {
            get { return _imageTabSelectedCommand; }
            set
            {
                _imageTabSelectedCommand = value;
                OnPropertyChanged("ImageTabSelectedCommand");
            }
        }

        /// <summary>
        /// Each tab icon getter returns the selected image only when Position equals that tab's
        /// index, and the plain image otherwise.
        /// </summary>
        public ImageSource DataTabImage
        {
            get { return Position == 0 ? ImageSource.FromFile("sensordatapage_datatabicon_selected.png") : ImageSource.FromFile("sensordatapage_datatabicon.png"); }
        }

        public ImageSource TemperatureTabImage
        {
            get { return Position == 1 ? ImageSource.FromFile("sensordatapage_temperaturetabicon_selected.png") : ImageSource.FromFile("sensordatapage_temperaturetabicon.png"); }
        }

        /// <summary>
        /// Only the SmartRockHumidity app shows a humidity icon for the third tab. SmartRock,
        /// SmartRockHumidity2 and every other app type show maturity.
        /// </summary>
        public ImageSource Graph2TabImage
        {
            get
            {
                switch (GlobalValues.App)
                {
                    case AppType.SmartRock:
                    case AppType.SmartRockHumidity2:
                        return Position == 2 ? ImageSource.FromFile("sensordatapage_maturitytabicon_selected.png") : ImageSource.FromFile("sensordatapage_maturitytabicon.png");
                    case AppType.SmartRockHumidity:
                        return Position == 2 ? ImageSource.FromFile("sensordatapage_humiditytabicon_selected.png") : ImageSource.FromFile("sensordatapage_humiditytabicon.png");
                    default:
                        return Position == 2 ? ImageSource.FromFile("sensordatapage_maturitytabicon_selected.png") : ImageSource.FromFile("sensordatapage_maturitytabicon.png");
                }
            }
        }

        /// <summary>
        /// Mirrors Graph2TabImage: temperature-humidity for SmartRockHumidity, strength for every
        /// other app type.
        /// </summary>
        public ImageSource Graph3TabImage
        {
            get
            {
                switch (GlobalValues.App)
                {
                    case AppType.SmartRock:
                    case AppType.SmartRockHumidity2:
                        return Position == 3 ? ImageSource.FromFile("sensordatapage_strengthtabicon_selected.png") : ImageSource.FromFile("sensordatapage_strengthtabicon.png");
                    case AppType.SmartRockHumidity:
                        return Position == 3 ? ImageSource.FromFile("sensordatapage_temphumiditytabicon_selected.png") : ImageSource.FromFile("sensordatapage_temphumiditytabicon.png");
                    default:
                        return Position == 3 ? ImageSource.FromFile("sensordatapage_strengthtabicon_selected.png") : ImageSource.FromFile("sensordatapage_strengthtabicon.png");
                }
            }
        }

        public ImageSource ImageTabImage
        {
            get { return Position == 4 ? ImageSource.FromFile("sensordatapage_imagetabicon_selected.png") : ImageSource.FromFile("sensordatapage_imagetabicon.png"); }
        }

        private ICommand _moreOptionsTapCommand;
        public ICommand MoreOptionsTapCommand
        {
            get { return _moreOptionsTapCommand; }
            set
            {
                _moreOptionsTapCommand = value;
                OnPropertyChanged("MoreOptionsTapCommand");
            }
        }

        private bool _isDownloadingFinished = false;
        /// <summary>
        /// The setter raises PropertyChanged but does not refresh MoreOptionsTapCommand. Callers
        /// call ChangeCanExecute themselves after setting it.
        /// </summary>
        public bool IsDownloadingFinished
        {
            get
            {
                return _isDownloadingFinished;
            }
            set
            {
                _isDownloadingFinished = value;
                OnPropertyChanged("IsDownloadingFinished");
            }
        }

        /// <summary>
        /// Obtained through Instance(), so other pages may share the same picker. That is why the
        /// handler is attached only while this page is visible.
        /// </summary>
        private Core.Utility.Custom.ImagePicker.ImagePicker imagePickerInstance = Core.Utility.Custom.ImagePicker.ImagePicker.Instance();
        
        /// <summary>
        /// The menu is disabled until downloading has finished. Report is code 0 and edit is code
        /// 1, and code 2 is kept for the share item that UpdateShareMenuItem inserts.
        /// </summary>
        private void SetThreeDotOptionMenu()
        {
            MoreOptionsTapCommand = new Command(obj => DisplayMoreOptionsMenu()
                , (sender) => IsDownloadingFinished);

            MenuItems.Add(new ImageMenuItem
            {
                Image = "menu_generatereport.png",
                Title = StringService.GetLocalizedString("sensor_data_send_report"),
                Command = new Command(() =>
                {
                    SendReport();
                }),
                Code = 0
            });

            MenuItems.Add(new ImageMenuItem
            {
                Image = "all_editicon.png",
                Title = StringService.GetLocalizedString("all_edit"),
                Command = new Command(async () =>
                {
                    await Edit();
                }),
                Code = 1
            });
        }

        /// <summary>
        /// Refreshes the share entry, then sends the whole menu, titled with the sensor name, as a
        /// three-dots message for the page to display.
        /// </summary>
        private void DisplayMoreOptionsMenu()
        {
            if (_sensor == null)
            {
                return;
            }
            UpdateShareMenuItem();
            MessagingCenter.Send<object, Message>(this, "message", new Message
            {
                Type = MessageType.ThreeDotsMenu,
                Title = _sensor.Name,
                MenuItems = MenuItems
            });
        }

        /// <summary>
        /// Adds the share item only when it is missing, sharing is allowed and the project is not
        /// demo, read-only or archived. It removes the item only when it is present, sharing is not
        /// allowed, and the project is demo or read-only. A present item on an archived project
        /// that merely lost share permission stays.
        /// </summary>
        private void UpdateShareMenuItem()
        {
            var shareMenuItem = MenuItems.FirstOrDefault(item => item.Code == 2);
            if (_project != null)
            {
                if (shareMenuItem == null && CanShare() && _project.IsDemo == false && _project.IsReadOnly == false && _project.IsArchived == false)
                {
                    InsertShareItem();
                }
                else if (shareMenuItem != null && CanShare() == false)
                {
                    if (_project.IsDemo == true || _project.IsReadOnly == true)
                    {
                        MenuItems.Remove(shareMenuItem);
                    }
                }
            }
        }

        /// <summary>
        /// Inserting at index 1 places share between report (index 0) and edit. It needs the
        /// account's share grant and a non-empty menu, or nothing is added.
        /// </summary>
        private void InsertShareItem()
        {
            if (LoggedInAccount.ShareGranted)
            {
                if (MenuItems != null && MenuItems.Count > 0)
                {
                    MenuItems.Insert(1, new ImageMenuItem()
                    {
                        Image = "all_shareicon.png",
                        Title = StringService.GetLocalizedString("all_share_project"),
                        Command = new Command(async () =>
                        {
                            await ShareProject();
                        }),
                        Code = 2
                    });
                }
            }
        }

        /// <summary>
        /// On Android, storage permission is checked first and a refusal ends the method quietly.
        /// The report call is not awaited.
        /// </summary>
        private async void SendReport()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                if (!await DevicePermissionManager.CheckStoragePermissions())
                {
                    return;
                }
            }
            if (_sensor != null)
            {
                SendReportTaskManager.SendSensorReportAsync(_sensor);
            }
        }

        /// <summary>
        /// The trace event is recorded before the project check, so it is logged even when there is
        /// no project to export.
        /// </summary>
        private async Task ShareProject()
        {
            if (_sensor == null) return;
            TraceEvent("SensorData -> Share Project", _sensor);
            if (_project == null) return;
            await Core.UI.Utility.ShareHelper.Export(_project);
        }

        /// <summary>
        /// Opens the sensor editor modally, passing this sensor as the only navigation argument.
        /// </summary>
        private async Task Edit()
        {
            if (_sensor == null) return;
            await ServiceLocator.GetService<INavigationService>().
                NavigateModalAsync("NewSensor", new object[] { _sensor });
        }
   
        /// <summary>
        /// Opens the pouring-time picker only when the stored pouring time is marked invalid.
        /// </summary>
        private void SetDetailView()
        {
            if (_sensor.HasInValidPouringTime) SetPouringTime();
        }
        
        public ICommand AddImageCommand { get; private set; }

        /// <summary>
        /// Only shows the picker dialog on the current page. The chosen image arrives later through
        /// OnImagePicked.
        /// </summary>
        private void AddImageAsync()
        {
            imagePickerInstance.showImagePickerDialogAsync((ContentPage)ContextPage);
        }

        /// <summary>
        /// A pick without bytes is ignored. Otherwise the bytes are shown at once and the save runs
        /// on the main thread under the shared DB lock. The new link is the UUID followed by the
        /// UTC seconds and ".jpg"; for example, UUID "abc" at second 1000 gives "abc1000.jpg". A
        /// failed update or commit shows the save-failed toast.
        /// </summary>
        private void OnImagePicked(object imagePicker, ImagePickedEventArgs pickerArgs)
        {
            if (pickerArgs.ImageBytes == null) return;
            PickedImageBytes = pickerArgs.ImageBytes;

            Device.BeginInvokeOnMainThread(() =>
            {
                lock (ThreadResourceManager.DBLocker)
                {
                    // The sensor fields are changed only after Update succeeds and are kept only
                    // if the commit also succeeds. Those assignments also trigger the image reload
                    // and the recalculation through SensorPropertyChanged.
                    if (DALServiceManager.UISingleton().Update(_sensor))
                    {
                        _sensor.ImageLink = _sensor.UUID + DateTimeTool.GetUTCDateTimeStampInSecond() + ".jpg";
                        _sensor.Image = new LocalImage { ImageBytes = PickedImageBytes };
                        _sensor.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                        if (DALServiceManager.UISingleton().CommitTransaction())
                        {
                            MessagingCenter.Send<object, object>(this, "i_update_data", null);
                            OnPropertyChanged("IsVisibleImage");
                            OnPropertyChanged("IsVisibleSetImage");
                        }
                        else
                        {
                            MessagingCenter.Send<object, Message>(this, "message", new Message
                            {
                                Type = MessageType.Toast,
                                Text = StringService.GetLocalizedString("all_save_fail")
                            });
                        }
                    }
                    else
                    {
                        MessagingCenter.Send<object, Message>(this, "message", new Message
                        {
                            Type = MessageType.Toast,
                            Text = StringService.GetLocalizedString("all_save_fail")
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Takes the bytes from the sensor's local image only when ImageLink is non-empty.
        /// Otherwise the bytes are cleared, so PickedImage falls back to the link or to nothing. It
        /// then notifies the image and both visibility properties.
        /// </summary>
        private void LoadImage()
        {
            if ((_sensor.ImageLink != null) && (_sensor.ImageLink != string.Empty))
            {
                if (_sensor.Image != null)
                {
                    PickedImageBytes = _sensor.Image.ImageBytes;
                }
                else
                {
                    PickedImageBytes = null;
                }
            }
            else
            {
                PickedImageBytes = null;
            }
            OnPropertyChanged("PickedImage");
            OnPropertyChanged("IsVisibleSetImage");
            OnPropertyChanged("IsVisibleImage");
        }

        private byte[] _pickedImageBytes;

        public virtual byte[] PickedImageBytes
        {
            get
            {
                return _pickedImageBytes;
            }
            set
            {
                _pickedImageBytes = value;
                OnPropertyChanged("PickedImageBytes");
            }
        }

        private ImageSource _pickedImage;

        /// <summary>
        /// Resolution order: an explicitly set source, then the in-memory bytes (read through a new
        /// stream each time the image loads), then a cached remote image built from ImageLink, and
        /// finally null.
        /// </summary>
        public ImageSource PickedImage
        {
            get
            {
                if (_pickedImage != null) return _pickedImage;
                if (PickedImageBytes != null)
                {
                    return ImageSource.FromStream(() => new MemoryStream(PickedImageBytes));
                }
                if (_sensor.ImageLink != null)
                {
                    return new UriImageSource()
                    {
                        CachingEnabled = true,
                        Uri = new System.Uri(PropertyGenerator.GetAzureImageURI(_sensor.ImageLink))
                    };
                }
                return null;
            }
            set
            {
                _pickedImage = value;
                OnPropertyChanged("PickedImage");
            }
        }

        /// <summary>
        /// The image is visible whenever ImageLink has text, even if no bytes are loaded yet.
        /// IsVisibleSetImage is always its inverse.
        /// </summary>
        public bool IsVisibleImage
        {
            get
            {
                return (_sensor.ImageLink != null && _sensor.ImageLink != string.Empty) ? true : false;
            }
        }

        public bool IsVisibleSetImage
        {
            get
            {
                return !IsVisibleImage;
            }
        }


        /// <summary>
        /// The argument is ignored. Every call simply navigates back.
        /// </summary>
        public async override void BackButtonPressed(object obj)
        {
            await ServiceLocator.GetService<INavigationService>().GoBack();
        }

        /// <summary>
        /// Detaches this handler and every graph handler from the sensor. It relies on
        /// SetCarouselViewModels having filled _graphViewModels.
        /// </summary>
        public void StopAll()
        {
            _sensor.PropertyChanged -= SensorPropertyChanged;
            foreach (var graphViewModel in _graphViewModels)
            {
                _sensor.PropertyChanged -= graphViewModel.SensorPropertyChanged;
            }
        }

        /// <summary>
        /// Used as the can-execute check for the image, pouring-time and mix commands. Editing
        /// needs the base permission and a project that is not demo, archived or read-only.
        /// </summary>
        public bool CanUpdate()
        {
            return CanEdit() && _project.IsDemo == false && _project.IsArchived == false && _project.IsReadOnly == false;
        }

        private ICommand _pickPouringTime;
        public ICommand PickPouringTime
        {
            get { return _pickPouringTime; }
            set
            {
                _pickPouringTime = value;
                OnPropertyChanged("PickPouringTime");
            }
        }

        /// <summary>
        /// The picker starts at the stored pouring time, or now when none is stored. Its minimum is
        /// the sensor's local start time. With StartTimeAt zero there is no minimum and the picker
        /// is never shown.
        /// </summary>
        private void SetPouringTime()
        {
            DateTime selectedDateTime = _sensor.LocalPouringTime;
            if (_sensor.LocalPouringTime.Equals(default(DateTime)) == true)
            {
                selectedDateTime = DateTime.Now;
            }

            DateTime minimumDateTime = default(DateTime);
            if (_sensor.StartTimeAt != 0)
            {
                minimumDateTime = _sensor.LocalStartTime;
            }
            if (minimumDateTime == default(DateTime)) return;

            MessagingCenter.Send<object, Message>(this, "message", new Message
            {
                Type = MessageType.SetPouringTime,
                SelectedDateTime = selectedDateTime,
                MinimumDateTime = minimumDateTime,
                ActionWithResultDateTime = (pickedDateTime) =>
                {
                    // A default result means no time was picked, so nothing changes.
                    if (pickedDateTime == default(DateTime)) return;
                    // A time before the start time reopens the picker and warns with code 25. For
                    // example, with a start at 08:00, choosing 07:30 is rejected and the stored
                    // time stays unchanged.
                    if (pickedDateTime < minimumDateTime)
                    {
                        SetPouringTime();
                        MessagingCenter.Send<object, Message>(this, "message", new Message
                        {
                            Text = string.Format(StringService.GetLocalizedString("all_template_warning_invalid_pouring_time"), _sensor.LocalStartTimeString),
                            Code = 25,
                            Type = MessageType.Warning
                        });
                        return;
                    }
                    selectedDateTime = pickedDateTime;
                    // Same save pattern as the image: the fields change only after Update
                    // succeeds, and the change is broadcast only if CommitTransaction succeeds.
                    // Otherwise a save-failed toast is shown.
                    lock (ThreadResourceManager.DBLocker)
                    {
                        if (DALServiceManager.UISingleton().Update(_sensor))
                        {
                            DALServiceManager.UISingleton().Update(_sensor);
                            _sensor.LocalPouringTime = selectedDateTime;
                            _sensor.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                            if (DALServiceManager.UISingleton().CommitTransaction())
                            {
                                MessagingCenter.Send<object, object>(this, "i_update_data", null);
                            }
                            else
                            {
                                MessagingCenter.Send<object, Message>(this, "message", new Message
                                {
                                    Type = MessageType.Toast,
                                    Text = StringService.GetLocalizedString("all_save_fail")
                                });
                            }
                        }
                        else
                        {
                            MessagingCenter.Send<object, Message>(this, "message", new Message
                            {
                                Type = MessageType.Toast,
                                Text = StringService.GetLocalizedString("all_save_fail")
                            });
                        }
                    }
                }
            });
        }

        public SRMixesPage mixPage;
        /// <summary>
        /// Opens the mix list in selection mode and passes this view model so the mix page holds a
        /// reference back to it.
        /// </summary>
        private async void SetMix()
        {
            await ServiceLocator.GetService<INavigationService>().
                NavigateAsync("SRMixes", new object[] { this, SRMixesPageOpenType.Selection });
        }

        /// <summary>
        /// A null mix is ignored. The graphs receive the mix before the save, so they show it even
        /// if the save then fails. On success the sensor's Mix change also reaches the detail view
        /// through SensorPropertyChanged.
        /// </summary>
        public void ApplyMix(ConcreteMix mix)
        {
            if (mix != null)
            {
                _sensorMaturityGraphViewModel.SelectedMix = mix;
                _sensorStrengthGraphViewModel.SelectedMix = mix;

                lock (ThreadResourceManager.DBLocker)
                {
                    if (DALServiceManager.UISingleton().Update(_sensor))
                    {
                        _sensor.Mix = mix;
                        _sensor.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                        if (DALServiceManager.UISingleton().CommitTransaction())
                        {
                            MessagingCenter.Send<object, object>(this, "i_update_data", null);
                        }
                        else
                        {
                            MessagingCenter.Send<object, Message>(this, "message", new Message
                            {
                                Type = MessageType.Toast,
                                Text = StringService.GetLocalizedString("all_save_fail")
                            });
                        }
                    }
                    else
                    {
                        MessagingCenter.Send<object, Message>(this, "message", new Message
                        {
                            Type = MessageType.Toast,
                            Text = StringService.GetLocalizedString("all_save_fail")
                        });
                    }
                }
            }
        }

        private ICommand _pickMix;
        /// <summary>
        /// Null for archived or read-only projects and for EvraVel devices. In those cases the
        /// detail and graph views receive a null command.
        /// </summary>
        public ICommand PickMix
        {
            get { return _pickMix; }
            set
            {
                _pickMix = value;
                OnPropertyChanged("PickMix");
            }
        }
    }
}
