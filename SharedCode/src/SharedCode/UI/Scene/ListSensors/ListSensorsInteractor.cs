/*
 * Drives a section's sensor list screen. It reads the section's sensors from the local database
 * into Presenter.AllItems, computes the header averages, builds the action menus and routes to
 * other screens through Router. It also runs BLE scanning through LoadSensorsTaskManager and
 * pairs, connects and listens to a booster kept in static properties that every
 * ListSensorsInteractor shares. Picker screens report back through one-shot PropertyChanged
 * handlers that detach on the first change and then save mixes, thresholds, gradient sensors or
 * floor plan pins. LoadData must run before scanning or StopScanning, because it creates the task
 * manager and the booster disconnect handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ListSensors;
using SharedCode.UI.Scene.ScanBLESensors;
using SharedCode.UI.Scene.ScanQRCode;
using SharedCode.UI.Scene.ViewSensorData;
using SharedCode.UI.Utility;
using Core.Utility;
using Core.Utility.Properties;
using Core.DAL.DBModel;
using System.Collections.ObjectModel;
using Core.BLE.EventArgs;
using Xamarin.Forms;
using System.Threading.Tasks;
using Core.BLE;
using Core.DAL.DBServices;
using Core.DAL.APICloudServices;
using Core.Utility.Extentions;
using Core.Utility.Services;
using Core.Utility.Custom.ImagePicker;
using Core.Utility.EventArgs;
using Core.Utility.Messages;
using ListThresholdsInteractor = SharedCode.UI.Scene.ListThresholds.ListThresholdsInteractor;
using Core.UI.SyncTasks;
using SharedCode.UI.Scene.ListThresholds;
using NewGradientInteractor = SharedCode.UI.Scene.NewGradient.NewGradientInteractor;
using Core.UI.Scene.ListSections;
using SharedCode.UI.Scene.EditProfile;
using System.ComponentModel;
using Core.BLE.Models;
using Core.Utility.Custom;
using SharedCode.UI.Scene.NewSensor;
using SharedCode.UI.Scene.ListSCMixes;
using SharedCode.UI.Scene.DisplayGradientGraph;
using Core.UI.Scene.ListUnifiedMixes;
using Core.UI.Utility;
using SharedCode.UI.Scene.NewGradient;
using Account = Core.Authentication.Model.Account;
using Core.BLE.Enum;
using Core.Utility.DialogUtil;
using Core.UI.Scene.SR3Tutorials;
using GTConstant = Core.Utility.GTConstant;

namespace SharedCode.UI.Scene.ListSensors
{
    /// <summary>
    /// Serves as both business logic and data store for the list. A target screen gets its inputs
    /// as properties on a new interactor, and results come back through PropertyChanged on that
    /// interactor.
    /// </summary>
    public class ListSensorsInteractor : ObservableObject, ListSensorsBusinessLogic, IListInteractor, ListSensorsDataStore
    {
        #region Database

        /// <summary>
        /// Database access for every read and write below. Field edits in this class call
        /// Update(entity, false), change properties, then call CommitTransaction, all inside
        /// ThreadResourceManager.DBLocker. When Update returns false, that entity is left
        /// unchanged.
        /// </summary>
        public DALServiceManager _dbwork = DALServiceManager.UISingleton();


        /// <summary>
        /// LoadDataListItems fills this from Section. LoadSensors materializes it with ToList, so
        /// it must be set before LoadSensors runs.
        /// </summary>
        public IEnumerable<Core.DAL.DBModel.Sensor> DataList { get; set; }

        public IQueryable<Core.DAL.DBModel.Sensor> QueryableDataList { get; set; }

        protected IDisposable subscriptionOnListUpdateInDB;
        #endregion

        #region Sensor list view open type

        /// <summary>
        /// Defines the way the list will open
        /// </summary>
        public OpenType OpenFor { get; set; } = OpenType.List;
        /// <summary>
        /// Sensor that was selected on list or barcode scan
        /// </summary>
        private DisplayedSensor _selectedSensor;


        /// <summary>
        /// SelectedSensor
        /// </summary>
        public DisplayedSensor SelectedSensor
        {
            get
            {
                return _selectedSensor;
            }
            set
            {
                // Callers observe this change: SelectSensorsForFloorplan listens to
                // PropertyChanged on a second interactor, and SaveForFloorPlan sets that
                // interactor's SelectedSensor.
                SetProperty(ref _selectedSensor, value);
            }
        }
        public PropertyChangedEventHandler AccountPropertyChangedEventHandler { get; private set; }

        /// <summary>
        /// GradientFormFields
        /// </summary>
        public GradientFormFields GradientFormFields { get; set; }
        #endregion

        #region Booster

        /// <summary>
        /// SetBoosterStateUpdateHandler creates this once, during the first LoadData. PairBooster
        /// and SubscribeBoosterStateUpdate attach it to BoosterDevice.DeviceStateChanged. Adding it
        /// while it is still null attaches nothing.
        /// </summary>
        private EventHandler<DeviceStateChangedEventArgs> _boosterStateUpdateHandler;
        private PropertyChangedEventHandler BoosterScanEventHandler { get; set; }
        private bool isConnecting;
        /// <summary>
        /// LoadData replaces this with a new instance on every load. StartBLEScan, StopScanning and
        /// the connection-loss path all use whichever instance is current.
        /// </summary>
        private LoadSensorsTaskManager loadSensorsTaskManager;

        /// <summary>
        /// CheckBooster
        /// </summary>
        public static BoosterManagerInterface Booster { get; set; }


        private bool IsBoosterScanned { get; set; }


        /// <summary>
        /// BoosterDevice
        /// </summary>
        public static SmartSensorDevice BoosterDevice { get; set; }
        #endregion

        #region Interactor Properties and methods

        /// <summary>
        /// Reference to the Router
        /// </summary>
		public ListSensorsRoutingLogic Router { get; set; }

        /// <summary>
        /// Reference to the Presenter
        /// </summary>
		public ListSensorsDisplayLogic Presenter { get; set; }

        /// <summary>
        /// Pair and connect with booster
        /// Call Scan QR code interactor
        /// </summary>
		public void PairBooster()
        {
            // go to scan qr code page
            Presenter?.HideBoosterPopup();
            // The QR interactor is told that a booster is being scanned. Its first PropertyChanged
            // is the signal that scanning finished.
            var dataStore = new ScanQRCodeInteractor()
            {
                section = Section,
                IsBoosterDetected = true
            };
            // One-shot handler: it removes itself first, so later property changes on the QR
            // interactor start no further connections. It then replaces the static Booster with a
            // fresh BoosterDevice before connecting.
            BoosterScanEventHandler = async (sender, e) =>
            {
                dataStore.PropertyChanged -= BoosterScanEventHandler;
                IsBoosterScanned = dataStore.IsSuccessfullyScanned;
                Logger.Debug(" Booster Scanned " + IsBoosterScanned, "PairBooster");
                Booster = new BoosterDevice();
                // ConnectToBooster works on the static BoosterDevice, which
                // LoadSensorsTaskManagerOnBoosterFound fills when scanning sees the booster. The
                // QR result is stored and logged but does not gate the connect.
                await ConnectToBooster();
                if (BoosterDevice != null)
                {
                    EventTracer.Trace("TaggedSensors -> Pair Booster", "");
                    // The disconnect handler is attached only once a device exists. A later
                    // Disconnected state then resets the booster UI and counters.
                    BoosterDevice.DeviceStateChanged += _boosterStateUpdateHandler;
                }
            };
            // Subscribing before routing ensures the scan result is not missed.
            dataStore.PropertyChanged += BoosterScanEventHandler;
            // The camera permission check runs off the UI thread. Navigation is posted back to the
            // main thread and happens only when permission is granted; otherwise the page stays
            // and the popup remains hidden.
            Task.Run(async () =>
            {
                if (await DevicePermissionManager.CheckCameraPermissions())
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Presenter.IsBoosterDetected = false;
                        Router?.RouteToQRCodeScan(dataStore);
                    });
                }
            });
        }

        /// <summary>
        /// Connect To The Booster
        /// </summary>
        /// <returns></returns>
        private async Task ConnectToBooster()
        {
            // Connects through the shared BLE manager, cast to BLEManager. On success the booster
            // row is filled, the MAC is saved, and the booster is set up and listened to. On
            // failure only the connect gate is re-armed.
            var isConnected = await ((BLEManager)GTBLEManager.Instance()).ConnectToDeviceAsync(BoosterDevice);
            if (isConnected)
            {
                Presenter.DisplayedBooster = new DisplayedSensor
                {
                    Device = BoosterDevice,
                    BoosterMacAddress = "Mac ID: " + BoosterDevice.MacAddress
                };
                // LoadData and LoadSensorsTaskManagerOnBoosterFound treat the booster as paired
                // because this MAC is saved. UnPairBooster clears it.
                AppProperties.Instance().BoosterMacAddress = BoosterDevice.MacAddress;
                if (Presenter.DisplayedBooster != null)
                {
                    Presenter.IsBoosterAvailable = true;
                    // A connected booster shows a fixed signal value rather than a measured one.
                    // BoosterOnDeviceDiscovered sets the same value on every report.
                    Presenter.DisplayedBooster.Rssi = -50;
                    Presenter.DisplayedBooster.NotifyRSSIUpdated();
                }
                // SetUp is awaited before DeviceDiscovered is subscribed, so discovery callbacks
                // start only after setup.
                await Booster.SetUp(BoosterDevice.Device);
                if (Booster != null)
                {
                    Booster.DeviceDiscovered += BoosterOnDeviceDiscovered;
                }
            }
            else
            {
                // Resetting the counter lets the next BoosterFound event that has a signal try to
                // connect again.
                ConnectCounter = 0;
            }
        }

        /// <summary>
        /// All Alert on Click On Booster
        /// </summary>
        public void ClickOnBooster()
        {
            // The menu is shown even when empty. Its only item, unpair, requires
            // AppConnectGranted.
            List<ImageMenuItem> menus = new List<ImageMenuItem>();
            if (Account.Current.AppConnectGranted)
            {
                menus.Add(new ImageMenuItem
                {
                    Title = StringService.GetLocalizedString("unpair_text"),
                    Command = new Command(() =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            EventTracer.Trace("TaggedSensors -> UnPair Booster");
                            await UnPairBooster();
                        });
                    })
                });
            }
            Presenter?.DisplayMoreMenu("SmartBooster", menus);
        }

        /// <summary>
        /// Unpair Booster
        /// </summary>
        /// <returns></returns>
        private async Task UnPairBooster()
        {
            // Unpairing asks for confirmation first; a declined prompt leaves everything as it is.
            var quitQuestion = await Presenter?.DisplayConfirmationAsync(null, StringService.GetLocalizedString("unpair_text") + " SmartBooster");
            if (quitQuestion)
            {
                // Discovery is unsubscribed before the saved MAC is cleared and the connection
                // dropped. The static fields are nulled last, so null checks on Booster see the
                // booster as gone only after it is disconnected.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Booster.UnsubscribeDiscoveredDevices();
                    AppProperties.Instance().BoosterMacAddress = string.Empty;
                    Booster?.Disconnect();
                    Presenter.IsBoosterAvailable = false;
                    Presenter.DisplayedBooster = null;
                    Booster = null;
                    BoosterDevice = null;
                });
            }
        }

        #endregion

        #region Basic Sensor operations

        /// <summary>
        /// Create a new Sensor
        /// </summary>
        public async void Add()
        {
            // Demo and read-only projects stop here; IsDemoOrReadyOnly shows the alert or the
            // access request itself.
            if (IsDemoOrReadyOnly()) return;

            // Anonymous users cannot add sensors. Confirming routes to company creation, and
            // either answer ends the method.
            if (Account.Current.IsAnonymous)
            {
                if (await Dialog.ConfirmAsync(StringService.GetLocalizedString("sensors_new"),
                    StringService.GetLocalizedString("guest_mode_add_sensor_warning_message"),
                    StringService.GetLocalizedString("login_create_new_company"),
                    StringService.GetLocalizedString("remind_me_later")))
                {
                    CreateNewCompany();
                }

                return;
            }

            EventTracer.Trace("Sensors -> Create a sensor");
            var tutorialsCreateSensor = AppProperties.Instance().SR3TutorialPreferences;
            // The condition reduces to "key 0 is not yet in the tutorial preferences." With [1, 2]
            // the tutorial opens; with [0] scanning starts directly. The same key is passed as
            // PageKey below.
            if (tutorialsCreateSensor.Count == 0 || (tutorialsCreateSensor.Count > 0 && !tutorialsCreateSensor.Contains(0)))
            {
                //go to create a new sensor tutorials
                if (!await DevicePermissionManager.CheckCameraPermissions())
                    return;

                // The tutorial path returns early if camera permission is denied. Otherwise the
                // tutorial gets the section and page key 0.
                var dataStore = new TutorialsInteractor()
                {
                    PageKey = 0,
                    Section = Section
                };
                Router?.RouteToNewSensorTutorialAsync(dataStore);
            }
            else
            {
                //go to scan a new sensor
                if (AppProperties.Instance().SensorType == (int)SensorType.SR3)
                {
                    // The SR3 sensor type scans a QR code with booster detection off. Any other
                    // type goes to BLE scanning with the section.
                    var dataStore = new ScanQRCodeInteractor()
                    {
                        section = Section,
                        IsBoosterDetected = false
                    };
                    Router?.RouteToQRCodeScan(dataStore);
                }
                else
                {
                    var dataStore = new ScanBLESensorsInteractor()
                    {
                        section = Section
                    };
                    Router?.RouteToBLEScan(dataStore);
                }
            }
        }

        /// <summary>
        /// Route to create new company
        /// </summary>
        public void CreateNewCompany()
        {
            Router.RouteToCreateNewCompany();
        }

        /// <summary>
        /// Display a DisplayedSensor detail 
        /// </summary>
        /// <param name="displayedSensor"></param>
        public async Task ClickOnItem(DisplayedSensor displayedSensor)
        {
            // A null item is ignored.
            if (displayedSensor == null)
                return;

            // The awaited Task.Run only posts the location permission request to the main thread.
            // Open therefore runs without waiting for the user to answer it.
            await Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DevicePermissionManager.CheckLocationPermissions();
                });
            });
            // Open is not awaited; its own try block logs navigation errors.
            Open(displayedSensor);
        }

        /// <summary>
        /// Show the Action sheet with the option based on the permissions
        /// </summary>
        /// <param name="Sensor">selected Sensor</param>
        public void ClickOnMoreItem(DisplayedSensor Sensor, bool forFloorplan)
        {
            // The DB entity drives the permission checks and the menu title. The displayed wrapper
            // is what the menu actions receive.
            var sensor = Sensor.DBEntity;
            List<ImageMenuItem> menus = new List<ImageMenuItem>();

            //Show the options based on the permissions

            //1.Share Project
            //2.Edit Sensor
            //3.Delete Sensor
            //5.Download Sensor Data - BLE connect

            if (OpenFor != OpenType.View)
            {
                // In View mode none of these editing items are added; only the report and support
                // items at the end remain. Sharing also requires a project that is neither demo
                // nor read-only.
                if (Account.Current.ShareGranted && !(bool)sensor.Section.Project.IsDemo && !(bool)sensor.Section.Project.IsReadOnly)
                {
                    menus.Add(new ImageMenuItem
                    {
                        Image = "all_shareicon.png",
                        Title = StringService.GetLocalizedString("all_share_project"),
                        Command = new Command(() =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                EventTracer.Trace("Sensors -> Share Project", Section.Project);
                                Presenter.DeSelectAll = true; //To clear the selections in the list
                                // Export Project
                                ShareHelper.Export(Section.Project);
                            });
                        }),
                        Code = 3
                    });
                }

                menus.Add(new ImageMenuItem
                {
                    Image = "all_editicongrey.png",
                    Title = StringService.GetLocalizedString("all_edit"),
                    Command = new Command(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Edit opens the form first. The sensor is then queued in
                            // SensorData.SensorsToUpdate for ExecuteSensorsCalculation.
                            Edit(sensor);
                            AssignSensorForUpdate(Sensor);
                        });
                    }),
                    Code = 1
                });

                if (Account.Current.AppConnectGranted)
                {
                    menus.Add(new ImageMenuItem
                    {
                        Image = "update_sensor.png",
                        Title = StringService.GetLocalizedString("update_sensor_data_text"),
                        Command = new Command(async () =>
                        {
                            // Uses the same download path as the multi-select update, with a
                            // one-item collection.
                            await DownloadSensorData(Sensor);
                        })
                    });
                }

                // Gradient analysis for one sensor needs edit rights, a model number that
                // IsSR3Sensor accepts, and gradient enabled in app settings. The null check runs
                // before IsSR3Sensor is called.
                if (Account.Current.EditGranted &&
                    sensor.ModelNumber != null &&
                    GlobalValues.IsSR3Sensor(sensor.ModelNumber) &&
                    AppProperties.Instance().IsGradientEnabled)
                {
                    menus.Add(new ImageMenuItem
                    {
                        Image = "gradient_analysis.png",
                        Title = StringService.GetLocalizedString("gradient_analysis_text"),
                        Command = new Command(() =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // Setting NavigatedFrom to Sensors makes SaveForGradient open the
                                // graph directly instead of returning to a gradient form.
                                NavigatedFrom = "Sensors";
                                ObservableCollection<DisplayedSensor> sensorSelected =
                                    new ObservableCollection<DisplayedSensor>
                                    {
                                        Sensor
                                    };

                                //Clear the selection if any
                                Presenter.SelectedSensors.Clear();

                                //Assign the current sensor to the selection for displaying gradient
                                Presenter.SelectedSensors = sensorSelected;

                                //Save the sensor for gradient
                                SaveForGradient();
                            });
                        }),
                        Code = 1
                    });
                }
                if (Account.Current.EditGranted)
                {
                    menus.Add(new ImageMenuItem
                    {
                        Image = "assign_mix.png",
                        Title = StringService.GetLocalizedString("assign_mix_text"),
                        Command = new Command(() =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Presenter.DeSelectAll = true; //To clear the selections in the list
                                // The mix picker preselects the sensor's current mix, and the
                                // sensor is also queued for recalculation.
                                AssignMix(Sensor);
                                AssignSensorForUpdate(Sensor);
                            });
                        })
                    });
                }

                if (Account.Current.EditGranted)
                {
                    menus.Add(new ImageMenuItem
                    {
                        Image = "assign_thresholds.png",
                        Title = StringService.GetLocalizedString("assign_parameter_text"),
                        Command = new Command(() =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Presenter.DeSelectAll = true; //To clear the selections in the list
                                AssignThreshold(Sensor);
                                AssignSensorForUpdate(Sensor);
                            });
                        })
                    });
                }

                // The clear-location item appears only when the menu was opened from a floor plan
                // pin through ClickOnMoreItemFloorPlanSensor.
                if (forFloorplan)
                {
                    menus.Add(new ImageMenuItem
                    {
                        Image = "clear.png",
                        Title = StringService.GetLocalizedString("clear_sensor_location_text"),
                        Command = new Command(() =>
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                Presenter.DeleteSensorMarker();
                            });
                        })
                    });
                }

                if (Account.Current.EditGranted)
                {
                    menus.Add(new ImageMenuItem
                    {
                        Image = "all_deletegreyicon.png",
                        Title = StringService.GetLocalizedString("all_delete"),
                        Command = new Command(() =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                EventTracer.Trace("Sensors -> Delete a sensor", sensor);
                                // DeleteAsync is not awaited; it asks for confirmation and reloads
                                // the list itself.
                                DeleteAsync(sensor);
                            });
                        }),
                        Code = 2
                    });
                }
            }

            // The report and support items are added in every open mode, including View.
            menus.Add(new ImageMenuItem
            {
                Image = "menu_generatereport.png",
                Title = StringService.GetLocalizedString("sensor_data_send_report"),
                Command = new Command(() =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        Presenter.DeSelectAll = true; //To clear the selections in the list
                        // Before a report is sent, the sensor's data is refreshed over BLE.
                        await UpdateSensorDataForReport(Sensor);
                    });
                }),
                Code = 0
            });

            menus.Add(new ImageMenuItem
            {
                Image = "all_emailicon.png",
                Title = StringService.GetLocalizedString("all_support_request"),
                Command = new Command(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Presenter.DeSelectAll = true;
                        // The support request carries the sensor's name and UUID.
                        Router.DisplaySupportDialog(sensor.Name, sensor.UUID);
                    });
                }),
                Code = 3
            });

            Presenter?.DisplayMoreMenu(sensor.Name, menus);
        }

        private async void SyncProducers()
        {
            await SyncCloudTaskManager.SyncProducers(true, null, default(CloudServiceManager.SyncProducerScope));
        }

        /// <summary>
        /// Show the Action sheet based on the number of sensors for multiple select
        /// </summary>
        /// <param name="sensors">selected sensors</param>
        public void ClickOnMore(ObservableCollection<DisplayedSensor> sensors)
        {
            //Show the options based on the permissions
            //1.Update Data
            //2.Gradient
            //3.Assign Mix
            //4.Assign Threshold
            //5.Delete

            List<ImageMenuItem> menus = new List<ImageMenuItem>();

            // One selected sensor reuses the single-sensor menu without floor plan items. An empty
            // selection shows nothing.
            if (sensors.Count == 1)
            {
                var firstSensor = sensors[0];
                ClickOnMoreItem(firstSensor, false);
                return;
            }
            else if (sensors.Count > 1)
            {
                // DB entities are collected up front for the delete action, which confirms with
                // the count and marks each one deleted.
                List<Core.DAL.DBModel.Sensor> SensorList = new List<Core.DAL.DBModel.Sensor>();

                foreach (var item in sensors)
                {
                    SensorList.Add(item.DBEntity);
                }

                // The multi-select menu has no share or edit items. Its gradient item needs only
                // edit rights and gradient enabled, and it uses Presenter.SelectedSensors as they
                // stand.
                if (Account.Current.AppConnectGranted)
                {
                    menus.Add(new ImageMenuItem
                    {
                        Image = "update_sensor.png",
                        Title = StringService.GetLocalizedString("update_sensors_data_text"),
                        Command = new Command(() =>
                        {
                            // The command does not await DownloadSensorsData, which updates the
                            // sensors one at a time.
                            DownloadSensorsData(sensors);
                        })
                    });
                }
                if (Account.Current.EditGranted && AppProperties.Instance().IsGradientEnabled)
                {
                    menus.Add(new ImageMenuItem
                    {
                        Image = "gradient_analysis.png",
                        Title = StringService.GetLocalizedString("gradient_analysis_text"),
                        Command = new Command(() =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                NavigatedFrom = "Sensors";

                                //Save the sensor for gradient
                                SaveForGradient();
                            });
                        }),
                        Code = 1
                    });
                }

                if (Account.Current.EditGranted)
                {
                    menus.Add(new ImageMenuItem
                    {
                        Image = "assign_mix.png",
                        Title = StringService.GetLocalizedString("assign_mix_text"),
                        Command = new Command(() =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Presenter.DeSelectAll = true; //To clear the selections in the list
                                // No mix is preselected for several sensors; the mix picked is
                                // written to all of them.
                                SetMix(sensors, null); // Assign Mix to all the selected sensors
                                AssignSensorsForUpdate(sensors); // Assign the sensors for update
                            });
                        })
                    });
                }

                if (Account.Current.EditGranted)
                {
                    menus.Add(new ImageMenuItem
                    {
                        Image = "assign_thresholds.png",
                        Title = StringService.GetLocalizedString("assign_threshold_text"),
                        Command = new Command(() =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Presenter.DeSelectAll = true; //To clear the selections in the list
                                // No threshold is preselected for several sensors; the threshold
                                // picked is written to all of them.
                                SetThreshold(sensors, null); // Assign Threshold to all the selected sensors
                                AssignSensorsForUpdate(sensors); // Assign the sensors for update
                            });
                        })
                    });
                }
                if (Account.Current.EditGranted)
                {
                    menus.Add(new ImageMenuItem
                    {
                        Image = "all_deletegreyicon.png",
                        Title = StringService.GetLocalizedString("all_delete"),
                        Command = new Command(() =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DeleteSensors(SensorList);
                            });
                        })
                    });
                }

                // The title is the count followed by the localized label, for example "3 " plus
                // that text.
                Presenter?.DisplayMoreMenu(sensors.Count.ToString() + " " + StringService.GetLocalizedString("sensors_selected_text"), menus);
            }
        }

        #endregion

        #region Gradient Analysis

        /// <summary>
        /// Open Gradient Analysis
        /// </summary>
        /// <param name="sensors"></param>
        private void OpenGradientAnalysis(List<Core.DAL.DBModel.Sensor> sensors)
        {
            // DisplaySaveButton is set to true on the graph page. The DB sensors come from
            // GradientFormFields.
            var dataStore = new DisplayGradientGraphInteractor()
            {
                SensorList = sensors,
                DisplaySaveButton = true
            };

            Router?.RouteToGradientGraphPage(dataStore);
        }

        private PropertyChangedEventHandler GraphShownEventHandler { get; set; }

        #endregion

        #region Delete
        /// <summary>
        /// Delete a sensor with confirmation
        /// </summary>
        /// <param name="Sensor">selected Sensor</param>
        public async Task DeleteAsync(Core.DAL.DBModel.Sensor Sensor)
        {
            // Without a presenter nothing can be confirmed, so nothing is deleted.
            var result = Presenter != null ? await Presenter?.DisplayConfirmationAsync(null, $"{StringService.GetLocalizedString("all_delete")}  {Sensor.Name}") : false;
            if (result)
            {
                // MarkDeleted flags the sensor in the DB. The list then reloads from the DB rather
                // than just removing the row.
                _dbwork.MarkDeleted(Sensor);
                UpdateListAfterDelete();
            }
        }
        #endregion

        #region Edit 

        /// <summary>
        /// Navigate to the update sensor page
        /// </summary>
        /// <param name="sensor">selected sensor</param>
		public void Edit(Core.DAL.DBModel.Sensor sensor)
        {
            EventTracer.Trace("Sensors -> Edit a sensor", sensor);
            // The sensor form opens in Edit mode with the DB entity, and the list selection is
            // cleared.
            var dataStore = new NewSensorInteractor()
            {
                Sensor = sensor,
                OpenFor = OpenType.Edit
            };
            Presenter.DeSelectAll = true;
            Router.RouteToNewSensor(dataStore);
        }

        #endregion

        #region Load Data

        /// <summary>
        /// Map of sensor characteristics passed to each BLE download. It is cleared and refilled
        /// before every download.
        /// </summary>
        private Dictionary<string, string> characteristics = new Dictionary<string, string>();
        /// <summary>
        /// Method to load all date and update the UI with data
        /// Also connects and set up the sensor scan
        /// </summary>
        public async void LoadData()
        {
            // Order matters here. DataList must be loaded before LoadSensors, and the new task
            // manager must exist before LoadSensors can start scanning for a single sensor.
            LoadDataListItems();

            loadSensorsTaskManager = new LoadSensorsTaskManager();

            // A saved booster MAC means a booster was paired earlier. A placeholder row is built
            // so the header shows it until scanning finds the real device.
            if (!string.IsNullOrEmpty(AppProperties.Instance().BoosterMacAddress))
            {
                if (Presenter.DisplayedBooster == null || Booster == null)
                {
                    // Setting ConnectCounter to 0 re-arms the single connect attempt in
                    // LoadSensorsTaskManagerOnBoosterFound.
                    ConnectCounter = 0;
                    Booster = new BoosterDevice();
                    Presenter.DisplayedBooster = new DisplayedSensor()
                    {
                        Device = BoosterDevice
                    };

                    // The label is "Mac ID: " followed by the saved address.
                    if (string.IsNullOrEmpty(Presenter.DisplayedBooster.BoosterMacAddress))
                    {
                        Presenter.DisplayedBooster.BoosterMacAddress = "Mac ID: " +
                                                                       AppProperties.Instance().BoosterMacAddress;
                    }
                }
            }

            LoadSensors();
            // Pending calculations run after the rows exist, because ExecutePendingCalculations
            // reads Presenter.AllItems.
            await ExecutePendingCalculations();
            // The disconnect handler is created once per interactor and kept across reloads. The
            // delegate attached to the device is therefore the same one
            // UnsubscribeDeviceStateUpdate removes.
            if (_boosterStateUpdateHandler == null)
            {
                SetBoosterStateUpdateHandler();
            }

            // Each row refreshes its latest temperature and strength after the calculations have
            // written new values.
            UpdateTemperature_Strength();
        }

        /// <summary>
        /// Set state for Booster
        /// </summary>
        private void SetBoosterStateUpdateHandler()
        {
            // Only the Disconnected state is handled; other state changes are ignored.
            _boosterStateUpdateHandler = (sender, e) =>
            {
                if (e.deviceState == DeviceState.Disconnected)
                {
                    GtBleManagerInstanceOnBoosterConnectionLost();
                }
            };
        }

        /// <summary>
        /// On Booster Connection Lost
        /// </summary>
        private void GtBleManagerInstanceOnBoosterConnectionLost()
        {
            // Nothing is reset when no booster object exists, for example after unpairing.
            if (Booster == null) return;
            if (Presenter.DisplayedBooster != null && Presenter.DisplayedBooster.Device != null)
            {
                // The row's signal is cleared only if a device was bound to it.
                ResetBoosterUI();
            }
            IsBoosterScanned = false;
            Booster = null;
            // This resets IsPairedSeen, IsSetUpDone and the connect and setup counters, and nulls
            // Booster. The next BoosterFound then creates a booster and runs connect and SetUp
            // again from scratch.
            loadSensorsTaskManager.IsPairedSeen = false;
            Presenter.IsBoosterDetected = false;
            IsSetUpDone = false;
            Logger.Debug("Connection Lost", "GtBleManagerInstanceOnBoosterConnectionLost");
            ConnectCounter = 0;
            SetUpCounter = 0;
        }

        /// <summary>
        /// Get List Items from DB
        /// </summary>
        void LoadDataListItems()
        {
            // Section must be set before loading; DataList gets whatever GetSensorsBySection
            // returns for it.
            DataList = _dbwork.GetSensorsBySection(Section);
        }

        /// <summary>
        /// Load the list and the floorplan
        /// </summary>
        public void LoadSensors()
        {

            // Archived projects hide the add button.
            Presenter?.SetIsButtonVisible(!Section.Project.IsArchived);

            var sensorlist = DataList.ToList();

            Presenter?.SetListVisable(sensorlist?.Any() ?? false);
            DataListHelper<Core.DAL.DBModel.Sensor, DisplayedSensor>.DisplayItems(sensorlist, Presenter?.AllItems);
            // The header averages start as "--" and stay that way when no sensor has usable data.
            Presenter.AverageStrength = "--";
            Presenter.AverageTemperature = "--";

            if (sensorlist.Count > 0)
            {
                // Rows whose sensor still has a BLE download in progress keep their updating state
                // after a reload.
                Presenter?.AllItems
                    .ForEach(sensor => sensor.IsUpdating =
                    BLEDataDowloadingTaskManager.SensorDataDownloadInProgress(sensor.DBEntity.UUID));

                // Average over double? skips nulls and returns null only when every sensor yields
                // null. A sensor with no readings gives null; with no humidity data, its last
                // temperature is used; with both, the last temperature and last humidity value are
                // averaged. Example: last temperatures 20 and 24 give 22, or 71.6 in Fahrenheit.
                var averageTemperature = sensorlist.Average(sensor =>
                  {
                      if (sensor.TemperaturesData.Count == 0)
                          return (double?)null;
                      if (sensor.HumiditiesData == null || sensor.HumiditiesData?.Count == 0)
                      {
                          if (AppSettingValues.GetUnit() != UnitType.Fahrenheit)
                          {
                              return sensor.TemperaturesData.Last();
                          }
                          else
                          {
                              return Equation.ConvertCelsiusToFahrenheit(sensor.TemperaturesData.Last());
                          }
                      }
                      if (sensor.TemperaturesData.Count > 0 && sensor.HumiditiesData.Count > 0)
                      {
                          float result = (sensor.TemperaturesData.Last() + sensor.HumiditiesData.Last()) / 2;
                          if (AppSettingValues.GetUnit() != UnitType.Fahrenheit)
                          {
                              return result;
                          }
                          else
                          {
                              return Equation.ConvertCelsiusToFahrenheit(result);
                          }
                      }
                      return (double?)null;
                  });
                // Strength follows the same pattern: no LatestStrength gives null, no body
                // strength uses LatestStrength alone, and both are averaged when present. Stored
                // values are MPa, because SensorUpdate converts PSI before saving. They are
                // converted to PSI whenever the unit setting is Fahrenheit.
                var averageStrength = sensorlist.Average(sensor =>
                  {
                      if (sensor.LatestStrength == null)
                      {
                          return null;
                      }
                      if (sensor.LatestBodyStrength == null)
                      {
                          return (AppSettingValues.GetUnit() != UnitType.Fahrenheit) ?
                                         sensor.LatestStrength :
                                         Equation.ConvertMpaToPsi((double)sensor.LatestStrength);
                      }
                      if (sensor.LatestStrength != null && sensor.LatestBodyStrength != null)
                      {
                          var strength = (sensor.LatestStrength + sensor.LatestBodyStrength) / 2;
                          return (AppSettingValues.GetUnit() != UnitType.Fahrenheit) ?
                              strength :
                              Equation.ConvertMpaToPsi((double)strength);
                      }
                      return null;
                  });

                if (averageTemperature != null)
                {
                    // The invariant culture always gives a dot as the decimal separator; for
                    // example, 21.66 shows as 21.7°.
                    Presenter.AverageTemperature = averageTemperature.Value.ToString("0.0", CultureInfo.InvariantCulture) + "°";
                }

                if (averageStrength != null)
                {
                    // Values under 100 get one decimal and larger ones none: 35.27 gives 35.3 and
                    // 4500.6 gives 4501. The label is MPa only for the Mpa unit setting and PSI
                    // otherwise.
                    Presenter.AverageStrength = averageStrength.Value.ToString(averageStrength < 100 ? "F1" : "F0", CultureInfo.InvariantCulture);
                    Presenter.AverageStrength = AppSettingValues.GetUnit() == UnitType.Mpa ?
                        Presenter.AverageStrength + " " + StringService.GetLocalizedString("all_mpa_uppercase") :
                        Presenter.AverageStrength + " " + StringService.GetLocalizedString("all_psi_uppercase");
                }
            }

            // With exactly one sensor, scanning starts right away; the returned task is not
            // awaited.
            if (sensorlist.Count == 1)
            {
                StartScanning();
            }
        }

        /// <summary>
        /// Executes the calculations for sensors that have missing calculation on startup
        /// </summary>
        /// <returns>Awaitable task</returns>
        private async Task ExecutePendingCalculations()
        {
            // With no presenter or no rows there is nothing to recalculate.
            var sensors = this.Presenter?.AllItems?.ToList();
            if (sensors == null)
            {
                return;
            }
            // Every listed sensor is queued, replacing whatever SensorData.SensorsToUpdate held.
            var observableSensors = new ObservableCollection<DisplayedSensor>(sensors);
            this.AssignSensorsForUpdate(observableSensors);
            await ExecuteSensorsCalculation();
        }

        #endregion

        #region Refresh and Reloading

        public void MarkRead()
        {
            // The read check uses the section's IsRead flag, but MarkRead receives the sensor
            // entity.
            if (SelectedSensor != null && !SelectedSensor.DBEntity.Section.IsRead)
                _dbwork.MarkRead(SelectedSensor.DBEntity);
        }

        public void RefreshDateUpdate()
        {
            if (Presenter?.AllItems == null)
            {
                return;
            }
            foreach (var item in Presenter.AllItems)
            {
                // Each row recomputes its displayed values from its current data without reloading
                // the list.
                item.SetDisplayedValues();
            }
        }

        public async Task RefreshDataAsync()
        {
            await SyncCloudTaskManager.SyncProjects(true, Core.Authentication.Model.AccountType.FullUser);

            // Do the refresh even if the sync is not successful.
            LoadDataOnMainThread();
        }

        private void LoadDataOnMainThread()
        {
            // LoadData touches presenter state, so it is posted to the UI thread. It is async
            // void, so callers cannot await its completion.
            Device.BeginInvokeOnMainThread(LoadData);
        }

        #endregion

        #region BLE Connection

        public void ResetItemsSignal()
        {
            // An empty list has nothing to reset.
            if (Presenter.AllItems == null || !Presenter.AllItems.Any()) return;
            Presenter.AllItems.ForEach(item =>
            {
                // -1000 is far below the -200 cutoff Open uses, so every row reads as out of range
                // until a new signal arrives.
                item.Rssi = -1000;
                item.NotifyRSSIUpdated();
            });
        }

        private bool _isStartedScanning;
        public bool IsStartedScanning
        {
            get => _isStartedScanning;
            set => _isStartedScanning = value;
        }
        /// <summary>
        /// Set once the booster scan starts, and cleared by UnsubscribeBleEvents or a cancelled
        /// retry. On Android it keeps StartScanning from running twice.
        /// </summary>
        public bool StartedScanning { get; set; }

        /// <summary>
        /// Start scanning method
        /// </summary>
        public async Task StartScanning()
        {
            try
            {
                // Demo, read-only and archived projects do not scan.
                if (Section.Project.IsDemo || Section.Project.IsReadOnly || Section.Project.IsArchived) { return; }

                if (Account.Current.AppConnectGranted)
                {
                    if (Device.RuntimePlatform == Device.Android && StartedScanning)
                    {
                        return;
                    }
                    // BLE scanning starts before the booster scan; if either throws, only the BLE
                    // scan is retried. This inner handler catches a TaskCanceledException from the
                    // first attempt, so the outer one sees only a cancellation from the retry.
                    try
                    {
                        await StartBLEScan();
                        await StartBoosterScan();
                    }
                    catch (Exception)
                    {

                        await StartBLEScan();
                    }
                }
                else
                {
                    // Without app-connect rights any running scan is stopped. This needs the
                    // loadSensorsTaskManager that LoadData creates.
                    StopScanning();
                }
            }
            catch (TaskCanceledException)
            {
                StartedScanning = false;
            }

        }

        public async Task StartBLEScan()
        {
            // Scanning starts before this interactor subscribes to BLE events and to BoosterFound,
            // the event that drives booster connection.
            await loadSensorsTaskManager.StartScanning();
            loadSensorsTaskManager.SubscribeBleEvents(this);
            loadSensorsTaskManager.BoosterFound += LoadSensorsTaskManagerOnBoosterFound;
        }

        public async Task StartBoosterScan()
        {
            if (Booster != null && BoosterDevice != null)
            {
                // The manager is pointed at the current native device before its state is checked.
                await Booster.SetDevice(BoosterDevice.Device);
            }
            if (Booster != null && Booster.BoosterState != DeviceState.Disconnected)
            {
                if (!Presenter.IsBoosterAvailable)
                {
                    Presenter.IsBoosterAvailable = true;
                }
                // A two-second pause precedes the sensor scan. Discovered devices are then
                // subscribed and delivered to BoosterOnDeviceDiscovered.
                await Task.Delay(2000);
                await Booster.ScanSensor();
                await Booster.SubscribeDiscoveredDevices();
                Booster.DeviceDiscovered += BoosterOnDeviceDiscovered;
                StartedScanning = true;
            }
        }

        public void StartScanBar()
        {
            // The scan bar is visible only while the list itself is visible.
            Presenter?.SetScanBarVisible(Presenter.IsListVisible);
        }

        /// <summary>
        /// Stop scanning
        /// </summary>
        public void StopScanning()
        {
            // Stops scanning and unsubscribes from BoosterFound and BLE events, so a stopped scan
            // no longer connects the booster. It also hides the scan bar and clears all row
            // signals.
            loadSensorsTaskManager.StopScanning();
            loadSensorsTaskManager.BoosterFound -= LoadSensorsTaskManagerOnBoosterFound;
            loadSensorsTaskManager.UnSubscribeBleEvents();
            Presenter?.SetScanBarVisible(false);
            ResetItemsSignal();
        }

        public void SubscriptHeartBeat()
        {
            // Each application heartbeat message refreshes the rows and the header averages.
            // UnsubscriptHeartBeat on the same instance removes it.
            MessagingCenter.Subscribe<HeartBeat>(this, "application_heartbeated", (args) =>
            {
                //Assign the latest data from DB
                LoadSensors();
                // Rows already shown keep their values until they are set again.
                RefreshDateUpdate();
            });
        }

        public void UnsubscriptHeartBeat()
        {
            MessagingCenter.Unsubscribe<HeartBeat>(this, "application_heartbeated");
        }

        #endregion

        #region On UI

        public void SubscribeLoadDataOnMainThread()
        {
            // Any sender posting sensors_load_data triggers a full reload on the UI thread.
            MessagingCenter.Subscribe<object, object>(this, "sensors_load_data", (ev, c) =>
            {
                LoadDataOnMainThread();
            });
        }

        public void UpdateBottomButton()
        {
            // After logout the bottom button is disabled regardless of permissions. Otherwise it
            // needs edit permission and a mode other than View, and View mode marks the presenter
            // as producer.
            if (AppProperties.Instance().IsLoggedOut)
            {
                Presenter?.SetButtomButtonEnable(false);
            }
            else
            {
                Presenter?.SetButtomButtonEnable(Account.Current.HasEditPermission && OpenFor != OpenType.View);
                Presenter.IsProducer = OpenFor == OpenType.View;
            }
        }

        public void UpdateSubtitle()
        {
            string subtitle = string.Empty;
            // Selection mode shows the select-sensors prompt; every other mode shows the sensors
            // title.
            if (OpenFor == OpenType.Selection)
            {
                subtitle = StringService.GetLocalizedString("select_sensors_text");
            }
            else
            {
                subtitle = StringService.GetLocalizedString("sensors_title");
            }
            string environmentAbbv = string.Empty;
            // Non-production environments add a tag: T gives (T), D gives (D), Local gives
            // (Local), Dynamic gives (DY). Production and any other value add nothing, so the text
            // shows unchanged.
            switch (AppProperties.Instance().Environment)
            {
                case "T":
                    environmentAbbv = "(T)";
                    break;
                case "D":
                    environmentAbbv = "(D)";
                    break;
                case "Local":
                    environmentAbbv = "(Local)";
                    break;
                case "Dynamic":
                    environmentAbbv = "(DY)";
                    break;
                case "Production":
                    break;
            }

            if (!string.IsNullOrEmpty(subtitle))
            {
                Presenter?.DisplaySubtitle(subtitle + environmentAbbv, false);
            }
        }

        /// <summary>
        /// Update the title with the section name
        /// </summary>
        public void UpdateTitle()
        {
            // The title is the section name plus the same environment tag as in UpdateSubtitle. A
            // null or empty name leaves the title unchanged.
            var title = Section.Name;

            string environmentAbbv = string.Empty;
            switch (AppProperties.Instance().Environment)
            {
                case "T":
                    environmentAbbv = "(T)";
                    break;
                case "D":
                    environmentAbbv = "(D)";
                    break;
                case "Local":
                    environmentAbbv = "(Local)";
                    break;
                case "Dynamic":
                    environmentAbbv = "(DY)";
                    break;
                case "Production":
                    break;
            }
            if (!string.IsNullOrEmpty(title))
            {
                Presenter?.DisplayTitle(title + environmentAbbv, false);
            }
        }

        #endregion

        #region Notification Delegate

        /// <summary>
        /// Start scanning if there is none
        /// Subscribe to Bluetooth events
        /// </summary>
		public async void SubscribeBleEvents()
        {
            // StartScanning also subscribes to BLE events inside StartBLEScan. This method is
            // async void and cannot be awaited.
            await StartScanning();
        }

        /// <summary>
        /// Unsubscribe to Bluetooth service events
        /// </summary>
        public async Task UnsubscribeBleEvents()
        {
            try
            {
                if (Booster != null)
                {
                    // Booster scanning is stopped only in the PoweredOn state; in other states
                    // DeviceDiscovered stays attached.
                    if (Booster.BoosterState == DeviceState.PoweredOn)
                    {
                        Booster.DeviceDiscovered -= BoosterOnDeviceDiscovered;
                        await Booster.StopScanningForSensors();
                    }
                }
                // The flag is cleared before StopScanning so the next StartScanning on Android is
                // not skipped.
                StartedScanning = false;
                StopScanning();
            }
            catch (NullReferenceException e)
            {
                // Null references, such as StopScanning before LoadData created the task manager,
                // are logged and swallowed.
                Logger.Debug(e.Message, "UnsubscribeBleEvents");
            }
        }
        #endregion

        #region Sorting

        /// <summary>
        /// Sort sensor list
        /// </summary>
        /// <param name="sortOperation"></param>
        public void SortSensorList(SortSensor sortOperation)
        {
            // An empty list has nothing to sort.
            if (Presenter.AllItems == null || !Presenter.AllItems.Any()) return;

            var sensorsSorted = new ObservableCollection<DisplayedSensor>();
            // The choice is saved to preferences before sorting, even when it matches no case.
            AppProperties.Instance().SortPreferences = (int)sortOperation;
            switch (sortOperation)
            {
                case SortSensor.AZ:
                    sensorsSorted = new ObservableCollection<DisplayedSensor>(Presenter.AllItems.OrderBy(i => i.Title));
                    break;
                case SortSensor.TemperatureLowToHigh:
                    sensorsSorted = new ObservableCollection<DisplayedSensor>(Presenter.AllItems.OrderByDescending(i => i.LatestTemperature));
                    break;
                case SortSensor.StrengthHighToLow:
                    sensorsSorted = new ObservableCollection<DisplayedSensor>(
                        Presenter.AllItems.OrderByDescending(i => i.CurrentStrengthPercentage));
                    break;
                case SortSensor.SignalHighToLow:
                    sensorsSorted = new ObservableCollection<DisplayedSensor>(
                        Presenter.AllItems.OrderByDescending(i => i.Rssi));
                    break;
                case SortSensor.RecentOnTop:
                    sensorsSorted = new ObservableCollection<DisplayedSensor>(Presenter.AllItems.OrderByDescending(i => i.DBEntity.DataUpdatedAt));
                    break;
                case SortSensor.RecentlyCreated:
                    sensorsSorted = new ObservableCollection<DisplayedSensor>(Presenter.AllItems.OrderByDescending(i => i.DBEntity.CreatedAt));
                    break;
            }

            // An unmatched option leaves sensorsSorted empty, so the current order stays.
            // Otherwise the old collection is cleared before the new one replaces it.
            if (!sensorsSorted.Any()) return;
            Presenter.AllItems.Clear();
            Presenter.AllItems = sensorsSorted;
        }

        #endregion

        #region Status Bar and Top Colour

        /// <summary>
        /// Re-render the UI
        /// </summary>
        /// <param name="selectedSensors">Selected Sensors</param>
        public void UpdateSelectedSensors(ObservableCollection<DisplayedSensor> selectedSensors)
        {
            // SelectedItemsCount is the count as text, for example "3".
            Presenter.SelectedSensors = selectedSensors;
            Presenter.SelectedItemsCount = $"{Presenter.SelectedSensors.Count}";
        }

        /// <summary>
        /// Update the color of the status bar on colch
        /// </summary>
        /// <param name="colorCode">Color code details</param>
        public void UpdateStatusBar(string colorCode)
        {
            // The native status bar gets the color through DependencyService, and the tab view
            // gets the same color.
            DependencyService.Get<IStatusBar>().SetStatusBarColor(colorCode);
            Presenter.TabViewColor = Color.FromHex(colorCode);
            // Restricted projects, or no app-connect rights, paint the tab title in the bar color.
            // Otherwise the title uses the bar color only during long-press selection, and the
            // theme's toolbar text color the rest of the time.
            if ((Section.Project?.IsDemo ?? false) || (Section.Project?.IsReadOnly ?? false) || (Section.Project?.IsArchived ?? false) || !Account.Current.AppConnectGranted)
            {
                Presenter.TabTitleColor = Color.FromHex(colorCode);
            }
            else if (Account.Current.AppConnectGranted)
            {
                Presenter.TabTitleColor = Presenter.IsSensorListLongPressed ?
                                          Color.FromHex(colorCode) :
                                          ThemeManager.Current.NavToolBarTextColor;

            }
        }

        #endregion

        #region Select/Deselect

        /// <summary>
        /// Update the average temperature and strength of the Slab on the UI
        /// </summary>
        public void UpdateTemperature_Strength()
        {
            if (Presenter.AllItems == null || !Presenter.AllItems.Any()) return;

            Presenter.AllItems.ForEach(item =>
            {
                // Each row recomputes its latest temperature and strength.
                item.setLatestTemperature_Strength();
            });
        }

        public void ResetConnectDisplay()
        {
            if (Presenter.DisplayedBooster?.Device != null)
            {
                ResetBoosterUI();
            }
            // A new empty list replaces the static download queue, which DownloadSensorsData
            // checks for duplicates.
            _sensorUuidForDownload = new List<string>();
            if (Presenter.AllItems == null || !Presenter.AllItems.Any()) return;
            Presenter.AllItems.ForEach(item =>
            {
                // Clears the cannot-connect flag on every row so failure markers from the last
                // update disappear.
                item.CannotConnectSensor = false;
                item.NotifyResetConnectionFailed();
            });
        }
        #endregion

        #region Mixes and Thresholds

        /// <summary>
        /// Determine if any of the selected sensors is an SR3 sensor
        /// </summary>
        /// <returns>boolean</returns>
        public bool CheckIfSr3Sensor()
        {
            if (Presenter.SelectedSensors == null || !Presenter.SelectedSensors.Any()) return false;
            // Returns true when any selected sensor's SensorType is 1.
            return Presenter.SelectedSensors.Where(i => i.DBEntity.SensorType == 1).Any();
        }

        #endregion

        #region Gradient Routing

        /// <summary>
        /// Save for gradient analysis
        /// Navigate back to the New Gradient page if gradient analysis was
        /// launch from there
        /// Open gradient analysis directly if launched from the sensor list page
        /// </summary>
        public void SaveForGradient()
        {
            // The form fields are created on first use, and their sensor list is rebuilt from the
            // current selection on every call.
            if (GradientFormFields == null)
            {
                GradientFormFields = new GradientFormFields();
            }

            GradientFormFields.GradientSensors = new ObservableCollection<Core.DAL.DBModel.Sensor>();

            foreach (var sensor in Presenter.SelectedSensors)
            {
                GradientFormFields.GradientSensors.Add(sensor.DBEntity);
            }

            // NavigatedFrom picks the target. NewGradientPage returns to a new gradient form,
            // Sensors opens the graph directly, and EditGradientPage returns to the form for
            // Gradient in Edit mode. Any other value fills the fields but navigates nowhere.
            if (NavigatedFrom == "NewGradientPage")
            {
                // The returned form gets Master as its origin.
                var dataStore = new NewGradientInteractor()
                {
                    OpenFor = OpenType.Create,
                    NavigatedFrom = "Master",
                    GradientFormFields = GradientFormFields
                };

                Router.RouteBackToGradient(dataStore);
            }
            else if (NavigatedFrom == "Sensors")
            {
                var sensorsList = GradientFormFields.GradientSensors.ToList();
                OpenGradientAnalysis(sensorsList);
            }
            else if (NavigatedFrom == "EditGradientPage")
            {
                var dataStore = new NewGradientInteractor()
                {
                    OpenFor = OpenType.Edit,
                    NavigatedFrom = "Master",
                    GradientFormFields = GradientFormFields,
                    Gradient = Gradient
                };

                Router.RouteBackToGradient(dataStore);
            }
        }
        #endregion

        #region Navigation Variables

        /// <summary>
        /// Set by callers before the list opens, and by the gradient menu actions to Sensors.
        /// SaveForGradient compares it as an exact string.
        /// </summary>
        public string NavigatedFrom { get; set; }

        public Gradient Gradient { get; set; }
        /// <summary>
        /// Most methods read this (loading, titles, guards and floor plan), so it must be set
        /// before the list loads.
        /// </summary>
        public Core.DAL.DBModel.Section Section { get; set; }
        #endregion

        #region Booster Scan Events

        /// <summary>
        /// Holds one entry per MAC address the booster reports, updated in place with the newest
        /// signal and time.
        /// </summary>
        public List<BoosterSensor> MacAddresswithRssi = new List<BoosterSensor>();

        public void BoosterOnDeviceDiscovered(object sender, byte[] e)
        {
            // The payload is text of the form address,signal. The first field goes through
            // ReverseConvertToMacAddress; the second must parse as an int, otherwise int.Parse
            // throws.
            string[] deviceInfo = e.ToCharacters().Split(',');
            var macAddress = deviceInfo[0].ReverseConvertToMacAddress();
            var signal = int.Parse(deviceInfo[1]);
            Logger.Debug("Mac Address is " + macAddress + "Rssi is " + signal, "BoosterOnDeviceDiscovered");
            BoosterSensor devicexy = null;

            // A known MAC updates its entry; an unknown one is appended.
            if (MacAddresswithRssi.Count > 0)
            {
                devicexy = MacAddresswithRssi.FirstOrDefault(item => item.MacAddress == macAddress);
            }
            if (devicexy == null)
            {
                devicexy = new BoosterSensor
                {
                    Rssi = signal,
                    MacAddress = macAddress,
                    SignalLastUpdated = DateTimeTool.GetLocalDateTimeStampInSecond()
                };
                MacAddresswithRssi.Add(devicexy);

            }
            else
            {
                devicexy.Rssi = signal;
                devicexy.SignalLastUpdated = DateTimeTool.GetLocalDateTimeStampInSecond();
            }

            // Each report resets the booster row to the fixed signal value, then copies fresh
            // signals onto the sensor rows.
            if (Presenter.DisplayedBooster != null)
            {
                Presenter.DisplayedBooster.Rssi = -50;
                Presenter.DisplayedBooster.NotifyRSSIUpdated();
                UpdateSensorSignal();
            }
        }


        public long GetSecondsSinceLastSignalUpdate(LannelorDevice sensor)
        {
            // Seconds since the device's own SignalLastUpdatedAt; for example, now at 1000 and a
            // last update at 996 gives 4.
            return DateTimeTool.GetLocalDateTimeStampInSecond() - sensor.SignalLastUpdatedAt;
        }

        public void UpdateSensorSignal()
        {
            if (MacAddresswithRssi != null && MacAddresswithRssi.Count > 0)
            {
                foreach (var item in Presenter?.AllItems)
                {
                    // Rows are matched to booster reports by MAC address.
                    var sen = MacAddresswithRssi.FirstOrDefault(sensor => sensor.MacAddress == item.Device?.MacAddress);

                    // A signal is copied only when the row's device was heard within the last six
                    // seconds; older rows keep their current value.
                    if (sen != null && GetSecondsSinceLastSignalUpdate(item.Device) <= 6)
                    {
                        if (sen.Rssi is int signal)
                        {
                            item.Rssi = sen.Rssi;
                            item.NotifyRSSIUpdated();
                        }
                    }
                }
            }
        }

        #endregion

        #region Booster Events

        /// <summary>
        /// Check whether the user action is allowed for a project
        /// </summary>
        /// <returns>Whether it is a demo project</returns>
        private bool IsDemoOrReadyOnly()
        {
            // Demo projects show a view-only alert with the project name and block the action.
            if (Section.Project?.IsDemo ?? false)
            {
                Presenter?.DisplayAlert(string.Format(StringService.GetLocalizedString("all_template_msg_only_for_view"), Section.Project?.Name));
                return true;
            }

            if (Section.Project?.IsReadOnly ?? false)
            {
                // For LannelorScan, read-only projects offer an access request; when ConfirmAsync
                // returns false, the user is routed to the request form. Other apps just show an
                // alert. Either way the action is blocked.
                if (GlobalValues.App == AppType.LannelorScan)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var quitQuestion = await Dialog.ConfirmAsync(null, 
                            StringService.GetLocalizedString("all_template_msg_project_read_only_request_access"),
                            StringService.GetLocalizedString("all_cancel_capital"),
                            StringService.GetLocalizedString("all_request_access"));
                        if (!quitQuestion)
                        {
                            var dataStore = new EditProfileInteractor()
                            {
                                Project = Section.Project,
                                IsRequestProjectAccess = true
                            };

                            Router?.RouteToRequestAccess(dataStore);
                        }
                    });
                }
                else
                {
                    Presenter?.DisplayAlert(string.Format(StringService.GetLocalizedString("all_template_msg_project_read_only"), Section.Project?.Name));
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Navigates to the sensor's details page, regardless of whether it was scanned or not.
        /// </summary>
        /// <param name="sensor">Tapped sensor</param>
        private async void Open(DisplayedSensor sensor)
        {
            SelectedSensor = sensor;
            // device is null when the row's device is not a SmartSensorDevice.
            var device = SelectedSensor.Device as SmartSensorDevice;

            // Without a booster, the phone's own RSSI decides; with one, the row's Rssi from
            // BoosterOnDeviceDiscovered is used. Only values above -200 count as a signal, so the
            // -1000 reset value never does.
            var hasSignal = Booster == null ? device?.RSSI != null && device.RSSI > -200 : sensor.Rssi != null && sensor.Rssi > -200;

            // A row opens when it has stored data or a signal; otherwise a no-data toast is
            // posted.
            if (SelectedSensor.DBEntity.HasData || hasSignal)
            {
                try
                {
                    // Scanning and booster discovery are stopped before navigating.
                    await UnsubscribeBleEvents();
                    ViewSensorDataDataStore dataStore = null;
                    if (GlobalValues.App == AppType.LannelorScan || GlobalValues.App == AppType.SmartRock)
                    {
                        // For LannelorScan and SmartRock, firmware that is too old blocks opening
                        // unless booster scanning is selected, and firmware that is too new always
                        // blocks. Both cases post a short toast and return.
                        switch(device.GetFirmwareSupportStatus())
                        {
                            case FirmwareSupportStatus.TooOld:
                                if (AppSettingValues.GetScanningType() != ScanningType.Booster)
                                {
                                    MessagingCenter.Send<object, Message>(this, "message", new Message
                                    {
                                        Text = StringService.GetLocalizedString("scan_sensor_firmware_too_old"),
                                        Code = (int)MessageCodeType.SensorFirmwareTooOld,
                                        Type = MessageType.ToastShort
                                    });
                                    return;
                                }
                                break;
                            case FirmwareSupportStatus.TooNew:
                                MessagingCenter.Send<object, Message>(this, "message", new Message
                                {
                                    Text = StringService.GetLocalizedString("scan_sensor_firmware_too_new"),
                                    Code = (int)MessageCodeType.SensorFirmwareTooNew,
                                    Type = MessageType.ToastShort
                                });
                                return;
                        }
                    }

                    // With a connected booster, the detail page gets the booster as its device
                    // instead of the sensor's own device.
                    if (Booster != null && Booster.BoosterState == DeviceState.Connected)
                    {
                        dataStore = new ViewSensorDataInteractor()
                        {
                            Sensor = SelectedSensor.DBEntity,
                            Device = (BoosterDevice)Booster,
                            Booster = Booster,
                            HasSignal = hasSignal
                        };
                    }
                    else
                    {
                        dataStore = new ViewSensorDataInteractor()
                        {
                            Sensor = SelectedSensor.DBEntity,
                            Device = device,
                            HasSignal = hasSignal
                        };
                    }

                    // View mode carries over to the detail page.
                    if (OpenFor == OpenType.View)
                    {
                        dataStore.OpenFor = OpenType.View;
                    }
                    Router?.RouteToViewSensorData(dataStore);
                }
                catch (Exception e)
                {
                    Logger.Debug(e);
                }
            }
            else
            {
                Message msg = (new Message()
                {
                    Title = StringService.GetLocalizedString("sensor_nodata_title"),
                    Text = StringService.GetLocalizedString("sensor_nodata_message"),
                    Code = (int)MessageCodeType.SensorNoData,
                    Type = MessageType.ToastShort
                });
                MessagingCenter.Send<object, Message>(this, "message", msg);
            }
        }

        public void SubscribeBoosterStateUpdate()
        {
            if (BoosterDevice == null) return;
            BoosterDevice.DeviceStateChanged += _boosterStateUpdateHandler;
            // This flag keeps LoadSensorsTaskManagerOnBoosterFound from attaching the handler
            // again; UnsubscribeDeviceStateUpdate does not reset it.
            IsSubscribedDeviceUpdate = true;
        }

        /// <summary>
        /// Static connect gate shared across instances. BoosterFound tries a connection only while
        /// the counter is 0, raising it to 1 first. A failed connect, a lost signal or a
        /// disconnection puts it back to 0.
        /// </summary>
        public static int ConnectCounter { get; set; } = 0;
        private bool IsSubscribedDeviceUpdate { get; set; }

        public void UnsubscribeDeviceStateUpdate()
        {
            if (BoosterDevice == null) return;
            BoosterDevice.DeviceStateChanged -= _boosterStateUpdateHandler;
        }

        private bool IsSetUpDone { get; set; }

        /// <summary>
        /// Counts Paired sightings since the last reset; SetUp runs only on the first one.
        /// </summary>
        private int SetUpCounter { get; set; } = 0;


        /// <summary>
        /// Load Booster
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Device</param>
        private async void LoadSensorsTaskManagerOnBoosterFound(object sender, LannelorDevice e)
        {
            // The first booster device found is kept; later events do not replace it.
            if (BoosterDevice == null)
            {
                BoosterDevice = e as SmartSensorDevice;
            }

            if (!IsSubscribedDeviceUpdate)
            {
                SubscribeBoosterStateUpdate();
            }

            // With no saved MAC, the booster is not paired to this phone. It is marked
            // unavailable, and the pairing popup opens only while BoosterPopupCounter is 0.
            if (string.IsNullOrEmpty(AppProperties.Instance().BoosterMacAddress))
            {
                //SmartBooster was inlcuded in the previous version but not paired to this device
                Presenter.IsBoosterAvailable = false;
                if (Presenter.BoosterPopupCounter == 0 && !Presenter.IsBoosterAvailable)
                {
                    Presenter?.ShowBoosterPopup();
                }

            }
            else
            {
                // With a saved MAC, a missing booster object, booster row and row device are
                // filled in before the state is checked.
                if (Booster == null)
                {
                    Booster = new BoosterDevice();
                }

                if (Presenter.DisplayedBooster == null)
                {
                    Presenter.DisplayedBooster = new DisplayedSensor();
                }

                if (Presenter.DisplayedBooster.Device == null)
                {
                    Presenter.DisplayedBooster.Device = BoosterDevice;
                }

                try
                {
                    if (string.IsNullOrEmpty(Presenter.DisplayedBooster.BoosterMacAddress))
                    {
                        Presenter.DisplayedBooster.BoosterMacAddress = "Mac ID: " + BoosterDevice.MacAddress;
                    }
                    // Connects at most once per reset: only with a signal, a Disconnected state
                    // and the counter at 0. Example: two quick events both carry a signal; the
                    // first raises the counter to 1 and connects, the second skips.
                    if (e.RSSI != null && Booster.BoosterState == DeviceState.Disconnected && ConnectCounter == 0)
                    {
                        ConnectCounter++;
                        if (e.RSSI != null)
                        {
                            await ConnectToBooster();
                        }
                    }
                    // A disconnected booster with no signal re-arms both counters and clears the
                    // booster row.
                    if (e.RSSI == null && Booster.BoosterState == DeviceState.Disconnected)
                    {
                        ConnectCounter = 0;
                        SetUpCounter = 0;
                        ResetBoosterUI();
                    }

                    if (Booster.BoosterState == DeviceState.Paired)
                    {
                        Presenter.IsBoosterAvailable = true;
                        if (string.IsNullOrEmpty(Presenter.DisplayedBooster.BoosterMacAddress))
                        {
                            Presenter.DisplayedBooster.BoosterMacAddress = "Mac ID: " + BoosterDevice.MacAddress;
                        }
                        // Pre-increment: the first Paired sighting makes the counter 1 and runs
                        // SetUp; later sightings reach 2, 3 and so on and skip it.
                        if (++SetUpCounter == 1 && BoosterDevice != null)
                        {
                            await Booster.SetUp(BoosterDevice.Device);
                        }
                    }

                    // PoweredOn shows the booster as available with the fixed signal value.
                    if (Booster.BoosterState == DeviceState.PoweredOn)
                    {
                        Presenter.IsBoosterAvailable = true;
                        Presenter.DisplayedBooster.Rssi = -50;
                        Presenter.DisplayedBooster.NotifyRSSIUpdated();
                    }
                }
                catch (Exception exception)
                {
                    Logger.Debug(exception.Message, "LoadSensorsTaskManagerOnBoosterFound");
                }
            }
        }

        private void ResetBoosterUI()
        {
            // Posted to the main thread. The booster row gets -1000, which reads as no signal.
            Device.BeginInvokeOnMainThread(() =>
            {
                Presenter.IsBoosterAvailable = false;
                if (Presenter.DisplayedBooster != null)
                {
                    Presenter.DisplayedBooster.Rssi = -1000;
                    Presenter.DisplayedBooster.NotifyRSSIUpdated();
                }
            });
        }

        #endregion

        #region Delete

        public async Task DeleteSensors(List<Core.DAL.DBModel.Sensor> SensorList)
        {
            // One confirmation covers all sensors and includes the count; declining changes
            // nothing.
            var result = await Presenter?.DisplayConfirmationAsync(null, $"{StringService.GetLocalizedString("all_delete")}  {SensorList.Count}  {StringService.GetLocalizedString("sensors_text")}");
            if (result)
            {
                foreach (var sensor in SensorList)
                {
                    // Each sensor is marked deleted, and the list reloads once afterwards.
                    _dbwork.MarkDeleted(sensor);
                }
                UpdateListAfterDelete();
            }
        }

        private void UpdateListAfterDelete()
        {
            // Clears selections, then reloads everything through LoadData on the UI thread.
            Presenter.DeSelectAll = true; //To clear the selections in the list
            LoadDataOnMainThread();
        }
        #endregion

        #region Update Sensor Data

        /// <summary>
        /// Static queue of UUIDs being updated from the menu, shared by all instances.
        /// ResetConnectDisplay recreates it empty.
        /// </summary>
        private static List<string> _sensorUuidForDownload;

        private async Task DownloadSensorData(DisplayedSensor sensor)
        {
            ObservableCollection<DisplayedSensor> sensorSelected =
                           new ObservableCollection<DisplayedSensor>
                           {
                               sensor
                           };
            await DownloadSensorsData(sensorSelected);
        }

        /// <summary>
        /// Update Sensor Data
        /// </summary>
        /// <param name="sensors"></param>
        private async Task DownloadSensorsData(ObservableCollection<DisplayedSensor> sensors)
        {
            // The diagnostic event differs only between single and multiple selection.
            if (sensors.Count > 1)
            {
                DiagnosticTool.LogEvent(GetType().Name, "Updating sensor data from three dots menu- Multi sensor selection");
            }
            else if (sensors.Count == 1)
            {
                DiagnosticTool.LogEvent(GetType().Name, "Updating sensor data from three dots menu- Sensor selection");
            }

            try
            {
                // Demo and read-only projects block the update; the finally block still resets row
                // states.
                if (IsDemoOrReadyOnly())
                {
                    return;
                }

                Presenter.DeSelectAll = true;

                foreach (var sensor in sensors)
                {
                    // Each sensor is matched to its row by UUID. A missing row, or a UUID already
                    // queued, ends the whole loop, so later sensors in the selection are not
                    // updated.
                    var matchedSensor = Presenter.AllItems.FirstOrDefault(x => x.DBEntity.UUID == sensor.DBEntity.UUID);
                    if (matchedSensor == null ||
                        _sensorUuidForDownload.Where(s => s == matchedSensor.DBEntity.UUID).Any())
                    {
                        break;
                    }

                    // The UUID is queued and IsUpdating set before the download, which shows
                    // progress and blocks a second start for the same sensor.
                    _sensorUuidForDownload.Add(matchedSensor.DBEntity.UUID);
                    matchedSensor.CannotConnectSensor = false;
                    matchedSensor.IsUpdating = true;
                    var device = sensor.Device as SmartSensorDevice;

                    // Characteristics come from the DB entity, so the stored model, firmware,
                    // hardware and log interval are sent even for a row without a live device.
                    characteristics.Clear();
                    characteristics.Add("ModelNumber", sensor.DBEntity.ModelNumber);
                    characteristics.Add("FirmwareVersion", sensor.DBEntity.FirmwareVersion);
                    characteristics.Add("HardwareVersion", sensor.DBEntity.HardwareVersion);
                    characteristics.Add("LogInterval", sensor.DBEntity.LogInterval.ToString());

                    // A successful download is followed by a calculation; an SR3 model number
                    // selects the SR3 calculation.
                    if (await BLEDataDowloadingTaskManager.DownloadDataAndSaveToBDAsync(sensor.DBEntity.UUID, device,
                      null, "", characteristics))
                    {
                        bool isSr3 = GlobalValues.IsSR3Sensor(((LannelorDevice)device).ModelNumber);
                        var result =
                            await SensorCalculationTaskManager.ExecuteCalculation(sensor.DBEntity.UUID, isSr3);

                        // A null calculation result marks this row as failed and returns, skipping
                        // the remaining sensors; the finally block still runs.
                        if (result == null)
                        {
                            matchedSensor.CannotConnectSensor = true;
                            matchedSensor.IsUpdating = false;
                            return;
                        }
                        var deviceUuid = ServiceLocator.GetService<Core.Utility.Services.IDeviceInformation>().DeviceUUID;
                        DiagnosticTool.LogEvent(GetType().Name, "Updating sensor data from three dots menu- Tagged sensors page", new Dictionary<string, string>
                        {
                            {"uuid",sensor.DBEntity.UUID},
                            {"name",sensor.Title},
                            {"device_uuid",deviceUuid}
                        });
                        // Successful results are saved to the DB and the row refreshed before its
                        // failure flag is cleared.
                        SensorUpdate(result, sensor);
                        matchedSensor.CannotConnectSensor = false;
                    }
                    else
                    {
                        // A failed download marks the row so it shows a connection failure.
                        matchedSensor.CannotConnectSensor = true;
                    }

                    matchedSensor.IsUpdating = false;
                    // The UUID leaves the queue after each sensor, so the same sensor can be
                    // updated again.
                    if (_sensorUuidForDownload.Where(s => s == matchedSensor.DBEntity.UUID).Any())
                    {
                        _sensorUuidForDownload.Remove(matchedSensor.DBEntity.UUID);
                    }

                }
            }
            catch (Exception e)
            {
                Logger.Debug("Exception caught from updating sensor data" + e, "DownloadSensorsData");
            }
            finally
            {
                // Two seconds after the run ends, ResetConnectDisplay clears the failure markers
                // and the UUID queue.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Task.Delay(2000);
                    ResetConnectDisplay();
                });
            }
        }

        #endregion

        #region Mix Events

        PropertyChangedEventHandler MixPickedEventHandler { get; set; }


        // To assign mix from single sensor 
        private void AssignMix(DisplayedSensor sensor)
        {
            // The picker preselects the sensor's current mix.
            ObservableCollection<DisplayedSensor> sensorSelected = new ObservableCollection<DisplayedSensor>() { sensor };
            SetMix(sensorSelected, sensor.DBEntity?.Mix);
        }

        // To assign mix from multi selected sensors 
        void SetMix(ObservableCollection<DisplayedSensor> sensors, ConcreteMix selectedMix)
        {
            if (IsDemoOrReadyOnly())
            {
                return;
            }

            // LannelorScan picks from unified mixes; other apps use the SC mix list. Both detach
            // their handler on the first property change and save the mix selected at that point.
            if (GlobalValues.App == AppType.LannelorScan)
            {
                var nextDataStore = new ListUnifiedMixesInteractor
                {
                    OpenFor = OpenType.Selection,
                    SelectedConcreteMix = selectedMix,
                };
                MixPickedEventHandler = (sender, e) =>
                {
                    nextDataStore.PropertyChanged -= MixPickedEventHandler;
                    var mix = nextDataStore.SelectedConcreteMix;
                    SaveMix(mix, sensors);
                };
                nextDataStore.PropertyChanged += MixPickedEventHandler;
                Router?.RouteToUnifiedMixes(nextDataStore);
            }
            else
            {
                var nextDataStore = new ListSCMixesInteractor
                {
                    OpenFor = OpenType.Selection,
                    SelectedConcreteMix = selectedMix,
                };
                MixPickedEventHandler = (sender, e) =>
                {
                    nextDataStore.PropertyChanged -= MixPickedEventHandler;
                    var mix = nextDataStore.SelectedConcreteMix;
                    SaveMix(mix, sensors);
                };
                nextDataStore.PropertyChanged += MixPickedEventHandler;
                Router?.RouteToSCMixes(nextDataStore);
            }
        }

        /// <summary>
        /// Save for mic detail 
        /// </summary>
        /// <param name="mix"></param>
        /// <param name="sensors"></param>
        void SaveMix(ConcreteMix mix, ObservableCollection<DisplayedSensor> sensors)
        {
            DiagnosticTool.LogEvent(GetType().Name, "List Sensors page → Three dots → Add/Update Mix");
            foreach (var item in sensors)
            {
                // Each sensor is edited under the DB lock; if Update returns false, that sensor is
                // left unchanged.
                lock (ThreadResourceManager.DBLocker)
                {
                    var sensor = item.DBEntity;
                    if (_dbwork.Update(sensor, false))
                    {
                        sensor.Mix = mix;
                        // Inheritance is set to the text "0" and EditedAt to the current UTC
                        // seconds along with the new mix.
                        sensor.Mix_Inheritance = 0.ToString();
                        sensor.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                        _dbwork.CommitTransaction();
                    }
                }
            }
            // The success message is shown after the loop whether or not every Update succeeded.
            Device.BeginInvokeOnMainThread(() =>
            {
                Presenter?.DisplaySuccess(StringService.GetLocalizedString("mix_updated_success_text"));
            });
        }

        #endregion

        #region Threshold events

        PropertyChangedEventHandler ThresholdPickedEventHandler { get; set; }
        // To assign threshold from single sensor 
        private void AssignThreshold(DisplayedSensor sensor)
        {
            ObservableCollection<DisplayedSensor> sensorSelected = new ObservableCollection<DisplayedSensor>() { sensor };
            // Same flow as for mixes, with the sensor's current threshold preselected.
            SetThreshold(sensorSelected, sensor.DBEntity?.Threshold);
        }

        // To assign threshold from multi selected sensors
        void SetThreshold(ObservableCollection<DisplayedSensor> sensors, ParameterThreshold ThresholdSelected)
        {
            if (IsDemoOrReadyOnly())
            {
                return;
            }
            
            // The threshold list opens in selection mode. Its first property change triggers a
            // one-time save for all the passed sensors.
            var nextDataStore = new ListThresholdsInteractor
            {
                OpenFor = OpenType.Selection,
                SelectedThreshold = ThresholdSelected
            };

            ThresholdPickedEventHandler = (sender, e) =>
            {
                nextDataStore.PropertyChanged -= ThresholdPickedEventHandler;
                var threshold = nextDataStore.SelectedThreshold;
                SaveThreshold(threshold, sensors);
            };

            nextDataStore.PropertyChanged += ThresholdPickedEventHandler;
            Router?.RouteToThresholdList(nextDataStore);
        }

        void SaveThreshold(ParameterThreshold threshold, ObservableCollection<DisplayedSensor> sensors)
        {
            foreach (var item in sensors)
            {
                var sensor = item.DBEntity;
                lock (ThreadResourceManager.DBLocker)
                {
                    if (_dbwork.Update(sensor, false))
                    {
                        sensor.Threshold = threshold;
                        // Threshold_Inheritance becomes the text "0" alongside the new threshold,
                        // as with mixes.
                        sensor.Threshold_Inheritance = 0.ToString();

                        sensor.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();

                        _dbwork.CommitTransaction();
                    }
                }
            }

            // The success message is shown after the loop whether or not every Update succeeded.
            Device.BeginInvokeOnMainThread(() =>
            {
                Presenter?.DisplaySuccess(StringService.GetLocalizedString("threshold_updated_success_text"));
            });
        }

        #endregion

        #region Generate Report

        private async Task UpdateSensorDataForReport(DisplayedSensor sensor)
        {
            DiagnosticTool.LogEvent(GetType().Name, "List Sensors page → Three dots → Send Report");

            // TaskManager.StartTask shows the localized progress text while the download and
            // calculation run. Its task is cast to Task<object> to read the result.
            var result = await (Task<object>)TaskManager.StartTask(async (token) =>
            {
                try
                {
                    var device = sensor.Device as SmartSensorDevice;

                    characteristics.Clear();
                    characteristics.Add("ModelNumber", sensor.DBEntity.ModelNumber);
                    characteristics.Add("FirmwareVersion", sensor.DBEntity.FirmwareVersion);
                    characteristics.Add("HardwareVersion", sensor.DBEntity.HardwareVersion);
                    characteristics.Add("LogInterval", sensor.DBEntity.LogInterval.ToString());

                    if (await BLEDataDowloadingTaskManager.DownloadDataAndSaveToBDAsync(sensor.DBEntity.UUID, device,
                       null, "", characteristics))
                    {
                        // The SR3 path here is chosen from the device's model number, not the DB
                        // entity's.
                        bool isSr3 = GlobalValues.IsSR3Sensor(device.ModelNumber);

                        //Execute calculations
                        var calculationResult = await SensorCalculationTaskManager.ExecuteCalculation(sensor.DBEntity.UUID, isSr3);

                        //Update sensor data
                        if (calculationResult != null)
                        {
                            SensorUpdate(calculationResult, sensor);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Debug("Exception caught from updating sensor data for report" + e, "UpdateSensorDataForReport");
                }

                // True is returned even when the download fails or throws, since exceptions are
                // caught and logged above.
                return true;
            }, StringService.GetLocalizedString("updating_sensor_data_text"));

            // The report is sent only when the task's result equals true.
            if (result.Equals(true))
            {
                await SendReportTaskManager.SendSensorReportAsync(sensor.DBEntity);
            }
        }

        #endregion

        #region Editing Sensors

        /// <summary>
        /// Assign the selected sensor (single) for update
        /// </summary>
        /// <param name="sensor"></param>
        private void AssignSensorForUpdate(DisplayedSensor sensor)
        {
            ObservableCollection<DisplayedSensor> sensorSelected = new ObservableCollection<DisplayedSensor>() { sensor };
            AssignSensorsForUpdate(sensorSelected);
        }

        /// <summary>
        /// Assigns the sensors that will be updated with the execution of calculations
        /// </summary>
        /// <param name="sensorSelected"></param>
        private void AssignSensorsForUpdate(ObservableCollection<DisplayedSensor> sensorSelected)
        {
            // SensorData.SensorsToUpdate is a shared queue; clearing and then assigning replaces
            // its contents with this selection. ExecuteCalculation marks that a run is pending.
            SensorData.SensorsToUpdate.Clear();
            SensorData.SensorsToUpdate = sensorSelected;
            SensorData.ExecuteCalculation = true;
        }

        public async Task ExecuteSensorsCalculation()
        {
            try
            {
                // Returns early when there are no rows or nothing is queued; the finally block
                // still clears the queue and the flag.
                if (this.Presenter.AllItems == null || !this.Presenter.AllItems.Any() || !SensorData.SensorsToUpdate.Any())
                {
                    return;
                }

                // A copy is iterated, and the shared queue is cleared in finally.
                var sensorList = SensorData.SensorsToUpdate.ToList();
                foreach (var sensor in sensorList)
                {
                    // A sensor that is no longer listed, or has no model number, ends the loop and
                    // leaves later queued sensors uncalculated.
                    if (this.Presenter.AllItems.FirstOrDefault(x => x.DBEntity.UUID == sensor.DBEntity.UUID) == null ||
                        sensor.DBEntity.ModelNumber == null)
                    {
                        break;
                    }

                    var sensorIsSR3 = GlobalValues.IsSR3Sensor(sensor.DBEntity.ModelNumber);
                    var result = await SensorCalculationTaskManager.ExecuteCalculation(sensor.DBEntity.UUID, sensorIsSR3);

                    if (result != null)
                    {
                        SensorUpdate(result, sensor);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Debug("Exception caught from editing sensor data" + e, "ExecuteSensorsCalculation");
            }
            finally
            {
                // Cleared on every exit, so a later run does not repeat these sensors.
                SensorData.SensorsToUpdate.Clear();
                SensorData.ExecuteCalculation = false;
            }
        }

        /// <summary>
        /// Save the updated sensor data to DB
        /// </summary>
        /// <param name="result"></param>
        /// <param name="sensor"></param>
        private void SensorUpdate(SensorCalculationTaskResult result, DisplayedSensor sensor)
        {
            try
            {
                //Calculate the current strength percentage
                int currentCableStrengthPercentage = 0;
                // Computes the percentage of the threshold's LocalStrengthLimit, truncated: 24
                // against 30 gives 80. Without a strength or a TargetStrengthPercent it stays 0.
                if (result.Strength.HasValue && sensor.DBEntity.Threshold?.TargetStrengthPercent != null)
                {
                    var strength = Convert.ToDouble(result.Strength);
                    var targetLimit = Convert.ToDouble(sensor.DBEntity.Threshold?.LocalStrengthLimit);
                    currentCableStrengthPercentage = (int)((strength / targetLimit) * 100);
                }

                //Save in DB
                lock (ThreadResourceManager.DBLocker)
                {
                    var dataSensor = sensor.DBEntity;
                    if (_dbwork.Update(dataSensor, false))
                    {
                        if (result.Strength.HasValue)
                        {
                            // Strength is stored in MPa. Under the Fahrenheit setting the result
                            // is converted with ConvertPsiToMpa; otherwise it is kept as is.
                            dataSensor.LatestStrength = (AppSettingValues.GetUnit() != UnitType.Fahrenheit) ?
                                                          result.Strength.Value :
                                                          Equation.ConvertPsiToMpa(result.Strength.Value).Value;
                            // Body strength is set only together with a strength; a missing
                            // strength clears both.
                            if (result.BodyTempStrength.HasValue)
                            {
                                dataSensor.LatestBodyStrength = (AppSettingValues.GetUnit() != UnitType.Fahrenheit) ?
                                              result.BodyTempStrength.Value :
                                              Equation.ConvertPsiToMpa(result.BodyTempStrength.Value).Value;
                            }
                        }
                        else
                        {
                            dataSensor.LatestStrength = null;
                            dataSensor.LatestBodyStrength = null;
                        }
                        dataSensor.LatestIsMaximumTemperatureLimitReached = result.IsMaximumTemperatureLimitReached;
                        dataSensor.CurrentCableStrengthPercentage = currentCableStrengthPercentage;
                        _dbwork.CommitTransaction();
                    }
                }

                //Assign the latest data from DB
                sensor.setLatestTemperature_Strength();
            }
            catch (Exception e)
            {
                Logger.Debug("Exception caught from saving sensor data" + e, "SensorUpdate");
            }
        }

        #endregion

        #region Floor Plan

        public void SetPhoto(string operation)
        {
            // The picked-image handler detaches itself on the first pick, so each SetPhoto call
            // handles one picker result.
            ImagePicker.Instance().ImagePicked += ImagePickerInstance_ImagePicked;
            Presenter?.DisplayImagePicker(operation);
        }

        PropertyChangedEventHandler FloorPlanSensorPickedEventHandler { get; set; }
        public void SelectSensorsForFloorplan()
        {
            // Opens a second interactor for the same section in selection mode. SaveForFloorPlan
            // sets its SelectedSensor, which fires the handler below once.
            var nextDataStore = new ListSensorsInteractor
            {
                Section = Section,
                OpenFor = OpenType.Selection,
                NavigatedFrom = GTConstant.FloorPlan
            };

            FloorPlanSensorPickedEventHandler = (sender, e) =>
            {
                nextDataStore.PropertyChanged -= FloorPlanSensorPickedEventHandler;
                var sensor = nextDataStore.SelectedSensor;
                // The handler adds the picked sensor to this page's floor plan.
                AddSensorToFloorPlan(sensor);
            };
            nextDataStore.PropertyChanged += FloorPlanSensorPickedEventHandler;
            Router.RouteToListSensors(nextDataStore);
        }

        void AddSensorToFloorPlan(DisplayedSensor sensor)
        {
            // The pin is saved at 0,0 and flagged as on the floor plan until UpdateSensorLocation
            // stores real coordinates.
            Presenter.SensorForFloorPlan = sensor;
            Presenter.FloorPlanHasSensor = true;
            SaveSensorToFloorPlan(sensor);
        }

        public void SaveForFloorPlan()
        {
            // The last selected row is the result; with no selection, SelectedSensor becomes null.
            SelectedSensor = Presenter.SelectedSensors.LastOrDefault();
            Router?.RouteBack();
        }

        public void NotifySensorInFloorPlan()
        {
            Presenter.FloorPlanHasSensor = false;
        }

        public void SetupForPreSelectedSensors()
        {

            // The selection is rebuilt from DB flags: every sensor already on the floor plan is
            // selected and shown as pinned.
            Presenter.SelectedSensors.Clear();
            Presenter.AllItems.ForEach(item =>
             {
                 if (item.DBEntity.IsSensorInFloorPlan)
                 {
                     Presenter.SelectedSensors.Add(item);
                     item.PinnedSensor = true;
                     item.NotifySensorPinned();
                 }
             });
        }

        private void ImagePickerInstance_ImagePicked(object sender, ImagePickedEventArgs pickerArgs)
        {
            ImagePicker.Instance().ImagePicked -= ImagePickerInstance_ImagePicked;
            // A new image (neither delete nor clear) with bytes clears the existing pins and is
            // stored. Delete removes the image and pins, and clear removes only the pins. A new
            // pick without bytes changes nothing.
            if (!pickerArgs.IsToDelete && !pickerArgs.IsToClear)
            {
                if (pickerArgs.ImageBytes != null)
                {
                    this.ClearSensorsOnFloorPlan();
                    SetImageBytes(pickerArgs.ImageBytes);
                }
            }
            else
            {
                if (pickerArgs.IsToDelete)
                {
                    this.DeleteFloorPlanImage();
                }
                else if (pickerArgs.IsToClear)
                {
                    this.ClearSensorsOnFloorPlan();
                }
            }
        }

        public async void SetImageBytes(byte[] imageBytes)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (imageBytes != null)
                {
                    // The image is shown from the bytes and stored in the section as a JPEG data
                    // URI: data:image/jpeg;base64, followed by the encoded bytes.
                    Presenter?.DisplayImage(ImageSource.FromStream(() => new MemoryStream(imageBytes)));
                    string base64string = Convert.ToBase64String(imageBytes);
                    UpdateFloorPlanToSection($"data:image/jpeg;base64,{base64string}");
                }
            });
        }

        private void DeleteFloorPlanImage()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // A null image hides it on screen and clears the section's stored image.
                Presenter?.DisplayImage(null);
                ClearSensorsOnFloorPlan();
                UpdateFloorPlanToSection(null);
            });
        }

        private void ClearSensorsOnFloorPlan()
        {
            // Clears the on-screen markers, the shared pin list and every listed sensor's position
            // in the DB.
            Presenter.ClearSensorMarker();
            ListSectionsInteractor.FloorPlanSensorsPinned.SensorsPinned.Clear();
            this.ClearSensorsInDB();
        }

        private void ClearSensorsInDB()
        {
            if (this.Presenter.AllItems == null || !this.Presenter.AllItems.Any())
            {
                return;
            }
            this.Presenter.AllItems.ForEach(item =>
            {
                lock (ThreadResourceManager.DBLocker)
                {
                    var sensor = item.DBEntity;
                    if (_dbwork.Update(sensor, false))
                    {
                        sensor.X = 0;
                        sensor.Y = 0;
                        sensor.IsSensorInFloorPlan = false;
                        sensor.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                        _dbwork.CommitTransaction();
                    }
                }
            });
        }

        private void UpdateFloorPlanToSection(string image)
        {
            lock (ThreadResourceManager.DBLocker)
            {
                var section = this.Section;
                // If Update returns false, the section's image is left unchanged.
                if (_dbwork.Update(section, false))
                {
                    section.FloorPlanImage = image;
                    section.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                    _dbwork.CommitTransaction();
                }
            }
        }

        private void SaveSensorToFloorPlan(DisplayedSensor sensorSelected)
        {
            lock (ThreadResourceManager.DBLocker)
            {
                var sensor = sensorSelected.DBEntity;
                if (_dbwork.Update(sensor, false))
                {
                    sensor.X = 0;
                    sensor.Y = 0;
                    sensor.IsSensorInFloorPlan = true;
                    sensor.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                    _dbwork.CommitTransaction();
                }
            }
        }

        public void UpdateSensorLocation(FloorPlanPin sensorSelected, bool isDeleted)
        {
            if (this.Presenter.AllItems == null || !this.Presenter.AllItems.Any())
            {
                return;
            }
            this.Presenter.AllItems.ForEach(item =>
            {
                // Only the sensor with the pin's UUID changes. A deleted pin resets it to 0,0 and
                // off the plan; otherwise it stores the pin's X and Y.
                if (item.DBEntity.UUID == sensorSelected.SensorUUID)
                {
                    lock (ThreadResourceManager.DBLocker)
                    {
                        var sensor = item.DBEntity;
                        if (_dbwork.Update(sensor, false))
                        {
                            if (isDeleted)
                            {
                                sensor.X = 0;
                                sensor.Y = 0;
                                sensor.IsSensorInFloorPlan = false;
                            }
                            else
                            {
                                sensor.X = sensorSelected.X;
                                sensor.Y = sensorSelected.Y;
                                sensor.IsSensorInFloorPlan = true;
                            }
                            sensor.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                            _dbwork.CommitTransaction();
                        }
                    }
                }
            });
        }

        public void LoadFloorPlanSensors()
        {
            // The stored image is shown first, even when the list has no rows.
            if (!string.IsNullOrEmpty(Section.FloorPlanImage))
            {
                Presenter?.DisplayImage(Section.GetFloorPlanImageSource());
            }

            if (this.Presenter.AllItems == null || !this.Presenter.AllItems.Any())
            {
                return;
            }
            // The shared pin list is rebuilt from DB flags, with each pinned sensor's coordinates,
            // title and UUID.
            ListSectionsInteractor.FloorPlanSensorsPinned.SensorsPinned.Clear();
            this.Presenter.AllItems.ForEach(item =>
            {
                if (item.DBEntity.IsSensorInFloorPlan)
                {
                    ListSectionsInteractor.FloorPlanSensorsPinned.SensorsPinned.Add(new FloorPlanPin
                    {
                        X = item.DBEntity.X,
                        Y = item.DBEntity.Y,
                        SelectedImageName = item.Title,
                        SensorUUID = item.DBEntity.UUID
                    });
                }
            });
        }

        public bool SetSensorForFloorPlan(string sensorUuid)
        {
            if (this.Presenter.AllItems == null || !this.Presenter.AllItems.Any())
            {
                return false;
            }
            // Resetting first makes a UUID that is not on the list return false. If several rows
            // match, the last one wins.
            Presenter.SensorForFloorPlan = null;
            this.Presenter.AllItems.ForEach(item =>
            {
                if (item.DBEntity.UUID == sensorUuid)
                {
                    Presenter.SensorForFloorPlan = item;
                }
            });
            return Presenter.SensorForFloorPlan != null;
        }

        public void NavigateToSensorDetail()
        {
            // A marker whose sensor is no longer listed is removed instead of opening; ClickOnItem
            // is not awaited.
            if (Presenter.SensorForFloorPlan != null && this.CheckIfSensorExists(Presenter.SensorForFloorPlan.DBEntity.UUID))
            {
                this.ClickOnItem(Presenter.SensorForFloorPlan);
            }
            else
            {
                Presenter.DeleteSensorMarker(false);
            }
        }

        public void ClickOnMoreItemFloorPlanSensor()
        {
            // Runs the same existence check before showing the menu with floor plan items.
            if (Presenter.SensorForFloorPlan != null && this.CheckIfSensorExists(Presenter.SensorForFloorPlan.DBEntity.UUID))
            {
                this.ClickOnMoreItem(Presenter.SensorForFloorPlan, true);
            }
            else
            {
                Presenter.DeleteSensorMarker(false);
            }
        }

        private bool CheckIfSensorExists(string dbEntityUuid)
        {
            if (this.Presenter.AllItems == null || !this.Presenter.AllItems.Any())
            {
                return false;
            }
            foreach (var item in this.Presenter.AllItems)
            {
                if (item.DBEntity.UUID == dbEntityUuid)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Data Download Complete

        public void AttachSensorDownloadCompleteHandler()
        {
            // The download manager holds one completion handler; attaching replaces any other, and
            // detaching sets it to null.
            BLEDataDowloadingTaskManager.SetOnSensorDataDownloadCompleteHandler(OnSensorDownloadComplete);
        }

        public void DetachSensorDownloadCompleteHandler()
        {
            BLEDataDowloadingTaskManager.SetOnSensorDataDownloadCompleteHandler(null);
        }

        public void OnSensorDownloadComplete(string sensorUUID, bool isSuccessful)
        {
            // Runs on the UI thread. The row's updating flag is re-read from the manager because
            // another download for the sensor may still be running.
            Device.BeginInvokeOnMainThread(() =>
            {
                var sensor = this.Presenter?.AllItems?.FirstOrDefault(c => c.DBEntity?.UUID == sensorUUID);
                if (sensor == null)
                {
                    Logger.Debug("Sensor not found on list to check partial download");
                    return;
                }
                sensor.IsUpdating = BLEDataDowloadingTaskManager.SensorDataDownloadInProgress(sensorUUID);
                // Partial data is checked only after a failed download with nothing still in
                // progress.
                if (!isSuccessful && !sensor.IsUpdating)
                {
                    CheckPartialDataDownloaded(sensor.DBEntity);
                }
            });
        }

        private void CheckPartialDataDownloaded(Core.DAL.DBModel.Sensor sensor)
        {
            // The BLE manager's current sensor is the last one downloaded. When its MAC matches
            // and the manager reports partial data, a toast with the sensor's name is posted.
            var lastDownloadedSensor = ((BLEManager)GTBLEManager.Instance())?.CurrentSensor;
            if (sensor == null || lastDownloadedSensor == null)
            {
                Logger.Debug("Current device or last downloaded sensor are null.");
                return;
            }
            if (sensor.MacAddress == lastDownloadedSensor.MacAddress && BLEDataDowloadingTaskManager.CheckPartialDataDownloaded(lastDownloadedSensor))
            {
                var msg = new Message()
                {
                    Title = string.Format(StringService.GetLocalizedString("partial_data_downloaded_sensor_title"), sensor.Name),
                    Text = StringService.GetLocalizedString("partial_data_downloaded_message"),
                    Code = (int)MessageCodeType.SensorNoData,
                    Type = MessageType.ToastShort
                };
                MessagingCenter.Send<object, Message>(this, "message", msg);
            }
        }

        public void SubscriptDBUpdate()
        {
        }

        public void UnsubscripbDBUpdate()
        {
        }
        #endregion
    }
}
