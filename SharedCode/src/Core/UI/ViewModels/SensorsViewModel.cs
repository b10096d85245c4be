/*
 * Backs a list page of the sensors in one section. The base list view model turns each of the
 * section's sensors into a SensorCell, and this class hands those cells' devices to the BLE
 * manager. While the page is shown and the account has app-connect rights, it listens for
 * scan-state and discovery events, starts an active scan and drives the scanning bar; when the
 * page disappears it stops the scan and removes the listeners. A per-cell popup menu offers edit,
 * delete, support and share, plus activate and reset for EvraVel devices outside Production, which
 * first connect over BLE. Dialogs go out as "message" posts on MessagingCenter, and page pushes
 * are guarded by AboutToLeave.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Core.BLE;
using Core.BLE.EventArgs;
using Core.BLE.Models;
using Core.BLE.Services;
using Core.DAL.DBModel;
using Core.UI.Models;
using Core.UI.Scene.SR3Tutorials;
using Core.UI.SyncTasks;
using Core.UI.Utility;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.DialogUtil;
using Core.Utility.Extentions;
using Core.Utility.Messages;
using Core.Utility.Popup;
using Core.Utility.Properties;
using Core.Utility.Services;
using Realms;
using SharedCode.UI.Scene.NewSensor;
using SharedCode.UI.Scene.ScanQRCode;
using SharedCode.UI.Scene.ViewSensorData;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    public sealed class SensorsViewModel : ListViewModelBase<Sensor, SensorCell>, IGridCellWithLeftRightImagesAndTwoTitlesItemHost
    {
        /// <summary>
        /// Section whose Sensors collection is the list's data source and whose change
        /// notifications trigger reloads; it is set once in the constructor.
        /// </summary>
        private Section _section;

        /// <summary>
        /// Project of the section, read for the demo, archived and read-only checks that gate BLE,
        /// editing and sharing.
        /// </summary>
        private Project _project;

        /// <summary>
        /// Stays null for demo, archived or read-only projects because the constructor returns
        /// before assigning it; every BLE step in this class checks it for null, so those projects
        /// never scan, subscribe or register devices.
        /// </summary>
        private readonly GTBLEManager gtBLEManagerInstance;
        /// <summary>
        /// Cell whose right image was last tapped; the edit, delete, support, activate and reset
        /// commands all act on whatever cell is held here when they run.
        /// </summary>
        private SensorCell _selectedSensorCell;

        public SensorsViewModel(Section section, ContentPage page, ProgressBar scanningbar = null) : base(page, scanningbar)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                DevicePermissionManager.CheckLocationPermissions();
            }

            _section = section;
            _project = section.Project;

            DismissMenu = new Command(() =>
            {
                PopupMenu.Show = false;
            });

            InitializeToolBar(section.Name);

            // Menu items are built before the first load, and ReloadViewData runs here while
            // gtBLEManagerInstance is still null, so this first pass only fills the cells and
            // IsListVisible without touching BLE.
            LoadMenuItems();
            DataList = _section.Sensors;
            ReloadViewData();

            // Demo, archived and read-only projects stop here and never get a BLE manager
            // instance.
            if (_project.IsDemo || _project.IsArchived || _project.IsReadOnly)
            {
                return;
            }

            gtBLEManagerInstance = GTBLEManager.Instance();
        }

        /// <summary>
        /// Maps the BLE service state onto the scanning bar: Scaning shows it, Idle hides it, and
        /// any other state leaves it unchanged.
        /// </summary>
        private void OnBLEServiceStateChanged(object sender, BLEServiceStateChangedEventArgs e)
        {
            switch (e.BLEServiceState)
            {
                case BLEServiceState.Scaning:
                    StartScanningBar();
                    break;
                case BLEServiceState.Idle:
                    StopScanningBar();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A null or empty discovery batch is ignored; otherwise every cell is told to refresh its
        /// RSSI, regardless of which devices the batch contains.
        /// </summary>
        private void OnBLEDeviceDiscovered(object sender, DevicesDiscoveredEventArgs e)
        {
            Dictionary<string, LannelorDevice> devices = e.DiscoveredDevices;
            if (devices == null || devices.Count <= 0)
            {
                return;
            }
            foreach (SensorCell sensorCell in AllItems)
            {
                sensorCell.NotifyRSSIUpdated();
            }
        }

        #region Override

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();

            // Handlers are attached here and detached in OnPageDisAppearing under the same
            // condition, so each appear/disappear pair adds and then removes one subscription of
            // each handler.
            if (gtBLEManagerInstance != null && LoggedInAccount.AppConnectGranted)
            {
                gtBLEManagerInstance.BLEService.BLEServiceStateChanged += OnBLEServiceStateChanged;
                gtBLEManagerInstance.DeviceDiscovered += OnBLEDeviceDiscovered;
            }

            // Scanning starts only when at least one sensor cell exists, since only then has
            // ReloadViewData handed the cells' devices to the manager.
            if (gtBLEManagerInstance != null && IsListVisible && LoggedInAccount.AppConnectGranted)
            {
                StartScanning();
            }

            try
            {
                // On returning to this page, the sensor that was opened is marked as read; a
                // failure is only logged so the page still appears.
                if (SelectedEntity != null)
                {
                    DalServiceManager.MarkRead((Sensor)SelectedEntity, true);
                }
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }
        }


        public override void OnPageDisAppearing()
        {
            // Mirrors the condition in OnPageAppearing: the scan this page started is stopped, the
            // bar hidden, and both handlers removed before the base call runs last.
            if (gtBLEManagerInstance != null && LoggedInAccount.AppConnectGranted)
            {
                gtBLEManagerInstance.StopScanning();
                StopScanningBar();

                gtBLEManagerInstance.BLEService.BLEServiceStateChanged -= OnBLEServiceStateChanged;
                gtBLEManagerInstance.DeviceDiscovered -= OnBLEDeviceDiscovered;
            }

            base.OnPageDisAppearing();
        }

        public override void OpenSelectItemPage()
        {
            // The open is logged with the sensor's UUID and name before any check, so a tap is
            // recorded even when no page ends up opening.
            DiagnosticTool.LogEvent(nameof(SensorsViewModel),
           "Sensors -> Open a sensor",
               new Dictionary<string, string>
                {
                    { "uuid", _selectedItem.DBEntity.UUID },
                    { "name", _selectedItem.DBEntity.Name }
                });
            // The as-cast yields null when the cell holds no device or a device of another type;
            // this is only logged, because stored data alone can still be shown.
            SmartSensorDevice device = _selectedItem.Device as SmartSensorDevice;
            if (device == null)
            {
                Logger.Debug("Device in SensorCell is not a SmartSensor");
            }
            Sensor sensor = _selectedItem.DBEntity;
            // The data page opens when the sensor has stored data or a SmartSensor device with
            // signal; for example, HasData false with no device shows the no-data message, while
            // HasData false with a device that has signal opens the page.
            if (!sensor.HasData && (device == null || !device.HasSignal))
            {
                MessagingCenter.Send(this, "message", new Message
                {
                    Title = StringService.GetLocalizedString("sensor_nodata_title"),
                    Text = StringService.GetLocalizedString("sensor_nodata_message"),
                    Code = (int)DialogMessageType.SensorNoData,
                    Type = MessageType.Information
                });
            }
            else
            {
                try
                {
                    // AboutToLeave blocks a second push from a quick repeated tap; in this method
                    // it is set back to false only when building or pushing the page throws.
                    if (!AboutToLeave)
                    {
                        AboutToLeave = true;
                        // The interactor carries the sensor and its device, which may be null, and
                        // the router wraps it as the data store the page is built from.
                        var interactor = new ViewSensorDataInteractor
                        {
                            Sensor = sensor,
                            Device = device
                        };
                        var router = new ViewSensorDataRouter
                        {
                            DataStore = interactor
                        };
                        ContextPage.Navigation.PushAsync(new ViewSensorDataPage(router));
                    }
                }
                catch (Exception e)
                {
                    Logger.Debug(e);
                    AboutToLeave = false;
                }
            }
        }

        #endregion

        public override bool CanEdit()
        {
            if (_project.IsArchived)//当项目已经存档，不能编辑项目
            {
                return false;
            }
            return base.CanEdit();
        }

        protected override void LoadListAndSubscribeListUpdate()
        {
            ReloadViewData();
            // Each change notification from the section's Sensors collection posts ReloadViewData
            // to the main thread, because the reload updates bound properties and the BLE device
            // list; when Sensors is null no subscription is made.
            subscriptionOnListUpdateInDB = _section.Sensors?.SubscribeForNotifications((dbsender, changes, error) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ReloadViewData();
                });
            });
        }

        protected override void ReloadViewData()
        {
            base.ReloadViewData();

            // IsListVisible is true only when the base reload produced at least one cell;
            // OnPageAppearing uses it to decide whether to scan.
            IsListVisible = AllItems != null && AllItems.Any();
            if (gtBLEManagerInstance != null)
            {
                // With cells, the manager receives the list of their devices; with no cells, a
                // scan that is still running is stopped so an empty section does not keep
                // scanning.
                if (IsListVisible)
                {
                    gtBLEManagerInstance.SetDevicesIncludedBySection(AllItems.Select(cell => cell.Device).ToList());
                }
                else if (gtBLEManagerInstance.BLEService.IsScanning)
                {
                    gtBLEManagerInstance.StopScanning();
                }
            }
        }

        private void StartScanning()
        {
            // Starts an active scan for the field tool app type through the task manager; the
            // returned task is not awaited, so this method returns at once.
            BLEScanningTaskManager.StartScanningAsync(
                2000000,
                ScanningType.Active,
                AppType.FieldTool);
        }


        protected override Project Project => _project;

        public override async void Add()
        {
            DiagnosticTool.LogEvent(nameof(SensorsViewModel),
            "Sensors -> Create a sensor");

            // Returns before AboutToLeave is touched, so the guard is not left set by this early
            // exit.
            if (IsDemoOrReadOnly())
            {
                return;
            }
            try
            {
                if (!AboutToLeave)
                {
                    AboutToLeave = true;
                    List<int> pageKeyList = AppProperties.Instance().SR3TutorialPreferences;
                    // The tutorial is shown until the ScanSr3 page key is stored in the tutorial
                    // preferences; for example, an empty list or a list holding only other keys
                    // goes to the tutorial, while a list containing ScanSr3 goes straight to
                    // scanning.
                    if (pageKeyList.Count == 0 || (pageKeyList.Count > 0 && !pageKeyList.Contains((int)Page1Tutorial.ScanSr3)))
                    {
                        bool granted = await DevicePermissionManager.CheckCameraPermissions();
                        // If camera permission is refused, AboutToLeave is cleared and the
                        // method returns.
                        if (!granted)
                        {
                            AboutToLeave = false;
                            return;
                        }
                        ShowNewSensorTutorial();
                    }
                    else
                    {
                        // SensorType 1 selects QR code scanning; any other value selects BLE
                        // scanning.
                        if (AppProperties.Instance().SensorType == 1)
                        {
                            NavigateToQRCodeScan();
                        }
                        else
                        {
                            NavigateToBLEScan();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure clears AboutToLeave so another tap can try again.
                Logger.Debug(e);
                AboutToLeave = false;
            }
        }
        private void ShowNewSensorTutorial()
        {
            // The tutorial route receives the ScanSr3 page key and the current section through the
            // router's data store.
            var interactor = new TutorialsInteractor() { PageKey = (int)Page1Tutorial.ScanSr3, Section = _section };
            var dataStore = new NewSensorTutorialsRouter() { DataStore = interactor };
            ServiceLocator.GetService<INavigationService>().NavigateAsync("SR3SwipeViewTutorials", dataStore);
        }

        private void NavigateToQRCodeScan()
        {
            // The QR scanner opens modally with the current section in its interactor.
            var interactor = new ScanQRCodeInteractor
            {
                section = _section
            };
            var navigateToScanQRCode = new ScanQRCodeRouter
            {
                DataStore = interactor
            };
            ServiceLocator.GetService<INavigationService>().NavigateModalAsync("QRCodeScanPage", navigateToScanQRCode);
        }

        private void NavigateToBLEScan()
        {
            // BLE scanning receives the section itself as its navigation parameter rather than a
            // router.
            ServiceLocator.GetService<INavigationService>().NavigateAsync("SensorsScanning", _section);
        }

        public void RestItemsSingnal()
        {
            // With no cells there is nothing to reset and no change is raised.
            if (AllItems == null || !AllItems.Any())
            {
                return;
            }
            // Every cell's Rssi is set to -1000, then a change for AllItems is raised so bound
            // views redraw.
            AllItems.ForEach(item =>
            {
                item.Rssi = -1000;
            });
            OnPropertyChanged("AllItems");
        }
        public SensorCell SelectedSensorCell
        {
            get => _selectedSensorCell;
            // Raises a change on every set, even when the same cell is assigned again.
            set
            {
                _selectedSensorCell = value;
                OnPropertyChanged(nameof(SelectedSensorCell));
            }
        }

        private void LoadMenuItems()
        {
            // Builds the fixed part of the menu in order: edit, then delete only with edit rights,
            // then support request with Code 4; UpdateMenuItems later inserts items with Codes 1
            // to 3 by index, so this order decides where they land.
            MenuItems.Add(new ImageMenuItem
            {
                Image = "all_editicongrey.png",
                Title = StringService.GetLocalizedString("all_edit"),
                Command = new Command(() =>
                {
                    Edit();
                })
            });

            if (LoggedInAccount.EditGranted)
            {
                MenuItems.Add(new ImageMenuItem
                {
                    Image = "all_deletegreyicon.png",
                    Title = StringService.GetLocalizedString("all_delete"),
                    Command = new Command(() =>
                    {
                        DeleteSensor();
                    })
                });
            }

            MenuItems.Add(new ImageMenuItem
            {
                Image = "all_emailicon.png",
                Title = StringService.GetLocalizedString("all_support_request"),
                Command = new Command(() =>
                {
                    // Reads the name and UUID of the cell selected when the command runs.
                    DisplaySupportDialog(SelectedSensorCell.DBEntity.Name, _selectedSensorCell.DBEntity.UUID);
                }),
                Code = 4
            });

        }

        public void DisplaySupportDialog(string sensorName, string sensorUUID)
        {
            // The contact details hold a fixed support email, a null phone number and an empty
            // producer name; the message content lists the sensor UUID and name as two lines.
            string phoneNumber = null;

            string email = "support@sensor-help.example";

            string producerName = string.Empty;

            Dictionary<string, string> dic = new Dictionary<string, string>
           {
               { "phoneNumber", phoneNumber },
               { "email", email },
               { "producerName", producerName }
           };

            List<string> list = new List<string>
            {
                $"Sensor UUID: {sensorUUID}",
                $"Sensor Name: {sensorName}"
            };

            MessagingCenter.Send(this, "message", new Message
            {
                Type = MessageType.SupportDialog,
                ContactDetails = dic,
                MessageContent = list
            });
        }

        public void OnRightImageTapped(object tappedObject)
        {
            // The tapped cell is stored first because the menu commands run later and read
            // SelectedSensorCell; a tap on anything other than a SensorCell sets it to null and
            // returns.
            SelectedSensorCell = tappedObject as SensorCell;
            if (SelectedSensorCell == null)
            {
                return;
            }

            // The menu is adjusted for this cell before it is shown; a cell whose IsVisible is
            // false gets the update but no menu.
            UpdateMenuItems();
            if (SelectedSensorCell.IsVisible)
            {
                MessagingCenter.Send(this, "message", new Message
                {
                    Type = MessageType.ShowMenu,
                    MenuItems = MenuItems,
                    Title = SelectedSensorCell.Title
                });
            }
        }
        private void UpdateMenuItems()
        {
            // Existing items are located by Code: 1 is the activate item, 2 the reset item and 3
            // the share item, as assigned in the inserts below.
            ImageMenuItem shareMenuItem = MenuItems.FirstOrDefault(item => item.Code == 3);
            ImageMenuItem resetMenuItem = MenuItems.FirstOrDefault(item => item.Code == 1);
            ImageMenuItem activeMenuItem = MenuItems.FirstOrDefault(item => item.Code == 2);
            // Activate and reset appear only outside Production and only for EvraVel devices;
            // once added, they are never removed by this method.
            if (AppProperties.Instance().Environment != "Production" && SelectedSensorCell.Device?.DeviceType == DeviceType.EvraVel)
            {
                //Active and reset
                if (resetMenuItem == null && activeMenuItem == null)
                {
                    // Activate goes in at index 0 and reset at index 1, ahead of the items from
                    // LoadMenuItems, so share then goes in at index 2 right after them.
                    MenuItems.Insert(0, new ImageMenuItem
                    {
                        Title = StringService.GetLocalizedString("sensors_activate_sensor"),
                        Command = new Command(() =>
                        {
                            ActivateSensorAsync();
                        }),
                        Code = 1
                    });
                    MenuItems.Insert(1, new ImageMenuItem
                    {
                        Title = StringService.GetLocalizedString("sensors_reset_sensor"),
                        Command = new Command(() =>
                        {
                            ResetSensorAsync();
                        }),
                        Code = 2
                    });
                }

                // Share is added only when it is missing, the project is neither demo nor
                // read-only and the account may share; an existing share item is removed when the
                // project is demo or read-only.
                if (shareMenuItem == null)
                {
                    if (!_project.IsDemo && !_project.IsReadOnly)
                    {
                        if (LoggedInAccount.ShareGranted && MenuItems != null && MenuItems.Count > 0)
                        {
                            MenuItems.Insert(2, new ImageMenuItem
                            {
                                Image = "all_shareicon.png",
                                Title = StringService.GetLocalizedString("all_share_project"),
                                Command = new Command(async () =>
                                {
                                    await ShareProject();
                                }),
                                Code = 3
                            });
                        }
                    }
                }
                else if (_project.IsDemo || _project.IsReadOnly)
                {
                    MenuItems.Remove(shareMenuItem);
                }
            }
            else
            {
                if (shareMenuItem == null)
                {
                    if (!_project.IsDemo && !_project.IsReadOnly)
                    {
                        if (LoggedInAccount.ShareGranted && MenuItems != null && MenuItems.Count > 0)
                        {
                            // Here share goes in at index 1, which puts it right after edit when
                            // only the LoadMenuItems items are present.
                            MenuItems.Insert(1, new ImageMenuItem
                            {
                                Image = "all_shareicon.png",
                                Title = StringService.GetLocalizedString("all_share_project"),
                                Command = new Command(async () =>
                                {
                                    await ShareProject();
                                }),
                                Code = 3
                            });
                        }
                    }
                }
                else if (_project.IsDemo || _project.IsReadOnly)
                {
                    MenuItems.Remove(shareMenuItem);
                }
            }
        }

        private void ActivateSensorAsync()
        {
            // Asks for a number; once it is entered, the selected EvraVel device is connected and
            // the number is sent as the activation interval.
            MessagingCenter.Send(this, "message", new Message
            {
                Type = MessageType.Input,
                Title = StringService.GetLocalizedString("sensors_activate_sensor"),
                Text = StringService.GetLocalizedString("sensors_invalidinput"),
                InputType = "number",
                ActionWithResultString = async dt =>
                {
                    // Empty or non-numeric input ends silently; for example "30" parses to 30 and
                    // continues, while "abc" or "" returns with no dialog.
                    if (dt == null || string.IsNullOrEmpty(dt) || !int.TryParse(dt, out int interval))
                    {
                        return;
                    }
                    // The device is read when the answer arrives, from whichever cell is selected
                    // at that moment, and anything other than an EvraVel device ends the action.
                    LannelorDevice device = SelectedSensorCell.Device;
                    if (!(device is EvraVelDevice sensor))
                    {
                        return;
                    }

                    // The same token source is handed to the loading dialog and to both BLE calls.
                    var cts = new CancellationTokenSource();
                    IProgressDialog dialog = DialogUtil.Dialog.ShowLoadingMessage(StringService.GetLocalizedString("sensor_data_connecting"), cts);
                    try
                    {
                        bool success = await GTBLEManager.Instance().ConnectToDeviceAsync(sensor, cancellationToken: cts.Token);
                        // If the connection fails, the loading dialog is hidden in the else branch.
                        if (success)
                        {
                            // The dialog is retitled for the activation step and hidden before any
                            // failure message is posted; a successful activation posts no message.
                            dialog.Title = StringService.GetLocalizedString("sensor_data_activating");
                            bool result = await sensor.ActivateSensorAsync(interval, cts.Token);
                            dialog.Hide();
                            if (!result)
                            {
                                MessagingCenter.Send(this, "message", new Message
                                {
                                    Title = StringService.GetLocalizedString("sensors_msg_title_activate"),
                                    Text = StringService.GetLocalizedString("sensors_msg_activate_failed"),
                                    Code = (int)DialogMessageType.SensorActivate,
                                    Type = MessageType.Information
                                });
                            }
                        }
                        else
                        {
                            dialog.Hide();
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions, including a cancelled operation, are logged and only close
                        // the dialog.
                        Logger.Debug(e);
                        dialog.Hide();
                    }
                }
            });
        }

        /// <summary>
        /// Asks for confirmation, then connects to the EvraVel sensor and resets it.
        /// </summary>
        private void ResetSensorAsync()
        {
            MessagingCenter.Send(this, "message", new Message
            {
                Type = MessageType.Confirmation,
                Title = "Reset Sensor",
                Text = "Are you sure? This will erase all data on the sensor and make it inactive.",
                OkText = "Yes",
                CancelText = "No",
                ConfirmAction = async arg =>
                {
                    // As with activation, the device comes from the cell selected when the user
                    // confirms, and non-EvraVel devices end the action.
                    LannelorDevice device = SelectedSensorCell.Device;
                    if (!(device is EvraVelDevice sensor))
                    {
                        return;
                    }

                    var cts = new CancellationTokenSource();
                    IProgressDialog dialog = DialogUtil.Dialog.ShowLoadingMessage("Connecting", cts);
                    try
                    {
                        bool success = await GTBLEManager.Instance().ConnectToDeviceAsync(sensor, cancellationToken: cts.Token);
                        if (success)
                        {
                            dialog.Title = "Resetting";
                            bool result = await sensor.ResetSensorAsync(cts.Token);
                            // The connection is cancelled right after the reset attempt, whatever
                            // its result; a failed connection skips this call.
                            GTBLEManager.Instance().CancelConnectSensor();
                            dialog.Hide();
                            // Failure and success each post an information message under the reset
                            // title, so the user always learns the outcome once connected.
                            if (!result)
                            {
                                MessagingCenter.Send(this, "message", new Message
                                {
                                    Title = StringService.GetLocalizedString("sensors_msg_title_reset"),
                                    Text = StringService.GetLocalizedString("sensors_msg_reset_failed"),
                                    Code = (int)DialogMessageType.SensorReset,
                                    Type = MessageType.Information
                                });
                            }
                            else
                            {
                                dialog.Hide();
                                MessagingCenter.Send(this, "message", new Message
                                {
                                    Title = StringService.GetLocalizedString("sensors_msg_title_reset"),
                                    Text = "The sensor has been reset.",
                                    Code = (int)DialogMessageType.SensorReset,
                                    Type = MessageType.Information
                                });
                            }
                        }
                        else
                        {
                            dialog.Hide();
                        }

                    }
                    catch (Exception e)
                    {
                        Logger.Debug(e);
                        dialog.Hide();
                    }
                }
            });
        }

        private async Task ShareProject()
        {
            // Records the share event for the project, then awaits the export, which the menu
            // command's async lambda in turn awaits.
            TraceEvent("Sensors -> Share Project", _project);
            await ShareHelper.Export(_project);
        }


        private void DeleteSensor()
        {
            // The confirmation shows the cell title; the action marks the sensor as deleted rather
            // than removing it, and on success posts i_update_data with a null payload along with
            // a deleted notice.
            MessagingCenter.Send(this, "message", new Message
            {
                Type = MessageType.Confirmation,
                Text = $"{StringService.GetLocalizedString("all_delete")}  {SelectedSensorCell.Title}",
                ConfirmAction = new Action<bool>(arg =>
                {
                    // SelectedSensorCell is read when the user confirms, not when the dialog was
                    // opened.
                    TraceEvent("Sensors -> Delete a sensor", SelectedSensorCell.DBEntity);
                    if (DalServiceManager.MarkDeleted(SelectedSensorCell.DBEntity, true))
                    {
                        MessagingCenter.Send<object, object>(this, "i_update_data", null);
                        MessagingCenter.Send(this, "message", new Message
                        {
                            Type = MessageType.Deleted,
                            Text = StringService.GetLocalizedString("sensors_deleted")
                        });
                    }
                    else
                    {
                        MessagingCenter.Send(this, "message", new Message
                        {
                            Type = MessageType.DeletedFailure,
                            Text = StringService.GetLocalizedString("sensors_deleted_failure")
                        });
                    }
                })
            });
        }
        private void Edit()
        {
            try
            {
                if (!AboutToLeave)
                {
                    AboutToLeave = true;
                    // The editor receives the selected sensor together with the sensor's own
                    // section, not the section this page shows.
                    var interactor = new NewSensorInteractor
                    {
                        Sensor = SelectedSensorCell.DBEntity,
                        Section = SelectedSensorCell.DBEntity.Section
                    };
                    var navigateToEditSensor = new NewSensorRouter
                    {
                        DataStore = interactor
                    };
                    NewSensorPage newSensorPage = new NewSensorPage(navigateToEditSensor);
                    ServiceLocator.GetService<INavigationService>().NavigateModalAsync("NewSensorScene", navigateToEditSensor);
                }
            }
            catch (Exception e)
            {
                // A failure clears AboutToLeave so the editor can be opened again.
                Logger.Debug(e);
                AboutToLeave = false;
            }
        }
    }
}
