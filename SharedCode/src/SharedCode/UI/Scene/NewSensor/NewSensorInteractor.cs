/*
 * Runs the sensor form, which tags a new sensor to a section or edits a stored one. LoadSensor
 * picks the mode from whether Sensor is set and fills the presenter's form and display fields. For
 * a new sensor it also starts a Bluetooth connection, and the device's updates feed the live
 * temperature and signal icon. Mix, threshold and photo are chosen on other scenes; each scene
 * gets a data store whose PropertyChanged brings the choice back. Save writes under the shared
 * database lock, queues the photo upload, publishes CreatedSensor and disconnects; CancelAsync
 * also disconnects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.BLE;
using Core.BLE.Models;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Scene.EditImage;
using Core.UI.Scene.ListUnifiedMixes;
using Core.UI.Scene.SR3Tutorials;
using Core.UI.SyncTasks;
using Core.UI.Utility;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Custom.ImagePicker;
using Core.Utility.Properties;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ListSCMixes;
using SharedCode.UI.Scene.ListThresholds;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.NewSensor
{
    /// <summary>
    /// Interactor of the sensor form: tags a new sensor to a section (found by Bluetooth or by its
    /// code) or edits a stored one. For a new sensor it connects to the device to show its live
    /// temperature and read its model; the form is saved to the local database, which syncs it.
    /// </summary>
    public class NewSensorInteractor : ObservableObject, NewSensorBusinessLogic, NewSensorDataStore
    {
        #region Defaults
        /// <summary>
        /// Log interval of a new sensor when none is chosen, in minutes.
        /// </summary>
        private const int DefaultLogIntervalMinutes = 15;
        #endregion

        #region Database
        /// <summary>
        /// Database service shared through UISingleton; every write here holds
        /// ThreadResourceManager.DBLocker.
        /// </summary>
        private readonly DALServiceManager _dbwork = DALServiceManager.UISingleton();
        #endregion

        #region Variables
        /// <summary>
        /// Set only by CreateSensor and UpdateSensor after a successful save.
        /// </summary>
        private Sensor _createdSensor;
        /// <summary>
        /// Set only after a successful connection and cleared by DisconnectSensor.
        /// </summary>
        private SmartSensorDevice _connectedDevice;
        /// <summary>
        /// Stops a retry from starting a second attempt while one is still running.
        /// </summary>
        private bool _isConnecting;
        /// <summary>
        /// The picker handlers are kept in properties so each lambda can unsubscribe itself; a new
        /// pick replaces the stored handler.
        /// </summary>
        private PropertyChangedEventHandler MixPickedEventHandler { get; set; }
        private PropertyChangedEventHandler ThresholdPickedEventHandler { get; set; }
        private PropertyChangedEventHandler PhotoEditedEventHandler { get; set; }
        #endregion

        #region Data store
        /// <summary>
        /// Starts as Create; LoadSensor overwrites it depending on whether Sensor is set.
        /// </summary>
        public OpenType OpenFor { get; set; } = OpenType.Create;
        /// <summary>
        /// Section the new sensor is tagged to; CreateSensor fails without it. When this is null,
        /// the title and load steps use the stored sensor's own section.
        /// </summary>
        public Section Section { get; set; }
        /// <summary>
        /// Address to connect to; LoadNewSensor falls back to the scanned device's address when
        /// none is passed.
        /// </summary>
        public string MacAddress { get; set; }
        /// <summary>
        /// The stored sensor to edit; null for a new one.
        /// </summary>
        public Sensor Sensor { get; set; }
        /// <summary>
        /// Device found by scanning, if any. Its names seed the new sensor's name, and it is
        /// connected to instead of a new device object.
        /// </summary>
        public SmartSensorDevice SmartSensorDevice { get; set; }

        /// <summary>
        /// The sensor saved by this form; the opener watches it through PropertyChanged.
        /// </summary>
        public Sensor CreatedSensor
        {
            get => _createdSensor;
            set => SetProperty(ref _createdSensor, value);
        }
        #endregion

        #region VIP
        public NewSensorDisplayLogic Presenter { get; set; }
        public NewSensorRoutingLogic Router { get; set; }

        /// <summary>
        /// Both come from the presenter, so they are null until it is set, and most form methods
        /// return early then.
        /// </summary>
        private NewSensorModel.SensorFormFields Form => Presenter?.FormFields;
        private NewSensorModel.SensorDisplayFormFields Display => Presenter?.DisplayFormFields;
        #endregion

        #region Title and buttons
        public void UpdateTitle()
        {
            // Editing shows the stored name. A sensor without a name leaves the title unchanged.
            var title = OpenFor == OpenType.Edit ? Sensor?.Name : StringService.GetLocalizedString("sensors_new");
            if (!string.IsNullOrEmpty(title))
            {
                Presenter?.DisplayTitle(title, false);
            }
        }

        public void UpdateSubtitle()
        {
            // The passed section wins over the sensor's own; with neither, the subtitle is empty.
            var section = Section ?? Sensor?.Section;
            Presenter?.DisplaySubtitle(section?.Name ?? string.Empty, false);
        }

        /// <summary>
        /// The save button starts disabled; CheckAbleToSave enables it once the form can be saved.
        /// </summary>
        public void UpdateBottomButton()
        {
            Presenter?.DisplayButtonText(StringService.GetLocalizedString("save_text"));
            // Passed nulls because the handler does not use its arguments.
            CheckAbleToSave(null, null);
        }

        public void WatchFormUpdate()
        {
            if (Form == null || Display == null)
                return;
            // The editable fields and the display fields, such as the chosen interval, both feed
            // the save check, so both are watched. Removing first avoids a double subscription.
            Form.PropertyChanged -= CheckAbleToSave;
            Form.PropertyChanged += CheckAbleToSave;
            Display.PropertyChanged -= CheckAbleToSave;
            Display.PropertyChanged += CheckAbleToSave;
            CheckAbleToSave(null, null);
        }

        public void UnWatchFormUpdate()
        {
            if (Form != null)
                Form.PropertyChanged -= CheckAbleToSave;
            if (Display != null)
                Display.PropertyChanged -= CheckAbleToSave;
        }

        public void ChangeOptionalSettingsVisible()
        {
            if (Presenter != null)
            {
                Presenter.IsOptionalSettingsVisible = !Presenter.IsOptionalSettingsVisible;
            }
        }

        /// <summary>
        /// A new sensor needs a name; an edited one needs a name and a change.
        /// </summary>
        private void CheckAbleToSave(object sender, PropertyChangedEventArgs e)
        {
            if (Form == null || Display == null)
                return;

            // A read-only form can never be saved. In Edit mode a named form also needs a change:
            // ValuesEqualTo reports a difference, or the chosen interval's minutes differ from
            // LogInterval. No chosen interval (null) also counts as different.
            bool canSave = Display.IsEditable && !string.IsNullOrWhiteSpace(Form.Name);
            if (canSave && OpenFor == OpenType.Edit)
            {
                canSave = !Form.ValuesEqualTo(Sensor) || Display.SelectedInterval?.Minutes != Sensor.LogInterval;
            }
            Presenter?.SetButtomButtonEnable(canSave);
        }
        #endregion

        #region Load
        public void LoadSensor()
        {
            if (Form == null || Display == null)
                return;

            var section = Section ?? Sensor?.Section;
            var project = section?.Project;
            // Editable only with edit rights and when the project is not a demo, read-only or
            // archived. With no project known, those flags count as false.
            Display.IsEditable = Account.Current.EditGranted && !(project?.IsDemo ?? false) && !(project?.IsReadOnly ?? false) && !(project?.IsArchived ?? false);
            // Unit symbol shown beside the live temperature, taken from the app setting.
            Display.Unit = AppSettingValues.GetUnit() == UnitType.Fahrenheit ? "°F" : "°C";
            // The user picker always starts with the current user; the stored creator and the
            // project members are added after it.
            Form.ProjectUsers = new List<string>();
            AddProjectUser(CurrentUserName());

            // A passed Sensor always means editing, overriding the given OpenFor.
            if (Sensor != null)
            {
                OpenFor = OpenType.Edit;
                LoadStoredSensor();
            }
            else
            {
                OpenFor = OpenType.Create;
                LoadNewSensor();
            }

            // These display steps run after either load so the mix, threshold, pouring time and
            // photo match the form. Project users arrive later in the background.
            DisplayMix();
            DisplayThreshold();
            DisplayPouringTime();
            DisplayPhoto();
            LoadProjectUsers(project);
        }

        private void LoadStoredSensor()
        {
            Form.Name = Sensor.Name;
            Form.MacAddress = Sensor.MacAddress;
            Form.Comment = Sensor.Comment;
            Form.ImageLink = Sensor.ImageLink;
            Form.ImageBytes = Sensor.Image?.ImageBytes;
            Form.ConcreteMix = Sensor.Mix;
            Form.Threshold = Sensor.Threshold;
            Form.PouringTime = Sensor.LocalPouringTime;
            Form.LocalStartTime = Sensor.LocalStartTime;
            Form.LocalStartTimeString = Sensor.LocalStartTimeString;
            Form.CableName = Sensor.CableName;
            Form.BodyName = Sensor.BodyName;
            Form.DebugBuildDate = Sensor.DebugBuildDate;
            AddProjectUser(Sensor.CreatedBy);
            Form.SelectedProjectUser = Sensor.CreatedBy ?? string.Empty;

            // FirstOrDefault leaves no interval selected when the stored LogInterval is not among
            // the offered intervals.
            Display.SelectedInterval = Display.Intervals.FirstOrDefault(interval => interval.Minutes == Sensor.LogInterval);
            // The interval a sensor logs with is set when it is tagged.
            Display.IsLogIntervalEditable = false;
            // SR3 is taken from the stored type or from the model number, so a sensor stored
            // without the type can still count as SR3.
            Display.IsSR3 = Sensor.SensorType == (int)SensorType.SR3 || (Sensor.ModelNumber != null && GlobalValues.IsSR3Sensor(Sensor.ModelNumber));
        }

        private void LoadNewSensor()
        {
            // A passed address is kept; otherwise the scanned device's address is used.
            MacAddress = MacAddress ?? SmartSensorDevice?.MacAddress;
            Form.MacAddress = MacAddress;
            // The name falls back from the sensor name to the device name to a default built from
            // the address. No usable address gives an empty name, which keeps save disabled.
            Form.Name = SmartSensorDevice?.SensorName ?? SmartSensorDevice?.DeviceName ?? DefaultName(MacAddress);
            Form.SelectedProjectUser = CurrentUserName();
            Form.LocalStartTime = DateTime.Now;
            // The start is set to now, but its text shows a dash.
            Form.LocalStartTimeString = "-";
            // Preselects the 15-minute interval if it is offered. Unlike an edit, the interval can
            // be changed here when the form is editable.
            Display.SelectedInterval = Display.Intervals.FirstOrDefault(interval => interval.Minutes == DefaultLogIntervalMinutes);
            Display.IsLogIntervalEditable = Display.IsEditable;
            // Not awaited: the connection result reaches the display later on the main thread.
            ConnectSensorAsync();
        }

        /// <summary>
        /// For example "Sensor EEFF" for MAC address AA:BB:CC:DD:EE:FF.
        /// </summary>
        private static string DefaultName(string macAddress)
        {
            // Colons and dashes are removed, so AA:BB:CC:DD:EE:FF and AA-BB-CC-DD-EE-FF both give
            // the same hex digits. Fewer than four digits, or no address, leave the name empty.
            var hex = macAddress?.Replace(":", "").Replace("-", "");
            return hex != null && hex.Length >= 4 ? "Sensor " + hex.Substring(hex.Length - 4).ToUpperInvariant() : string.Empty;
        }

        private static string CurrentUserName()
        {
            var account = Account.Current;
            // First and last name are joined and trimmed, so a missing part leaves no stray space.
            // With neither name set, the user name is used.
            var fullName = ((account?.FirstName ?? "") + " " + (account?.LastName ?? "")).Trim();
            return string.IsNullOrEmpty(fullName) ? account?.UserName : fullName;
        }

        private void AddProjectUser(string userName)
        {
            // Empty names and duplicates are skipped, so a user coming from several sources shows
            // once.
            if (string.IsNullOrEmpty(userName) || Form.ProjectUsers.Contains(userName))
                return;
            // A new list clears the picker's selection, so the chosen name is set again.
            var selected = Form.SelectedProjectUser;
            // Concat keeps the existing order and puts the new name last in a new list.
            Form.ProjectUsers = Form.ProjectUsers.Concat(new[] { userName }).ToList();
            Form.SelectedProjectUser = selected;
        }

        /// <summary>
        /// The people of the project may be named as the one who tagged the sensor; guests type a
        /// name instead.
        /// </summary>
        private async void LoadProjectUsers(Project project)
        {
            // Skipped with no project, for anonymous users or after logout. The picker then holds
            // only the current user and the stored creator.
            if (project?.UUID == null || Account.Current.IsAnonymous || AppProperties.Instance().IsLoggedOut)
                return;

            var users = await SharedCode.UI.SyncTasks.ManageUsersTaskManager.GetUsersForProject(project.UUID, false);
            // The form may be gone by the time the users arrive; the result is then dropped.
            if (users?.ActiveUsersList == null || Form == null)
                return;

            foreach (var user in users.ActiveUsersList)
            {
                var name = ((user.FirstName ?? "") + " " + (user.LastName ?? "")).Trim();
                AddProjectUser(string.IsNullOrEmpty(name) ? user.UserName : name);
            }
        }
        #endregion

        #region Sensor connection
        /// <summary>
        /// Connects to the new sensor to show its live temperature and read its model. A failed
        /// attempt can be retried by tapping the connection cell.
        /// </summary>
        private async void ConnectSensorAsync()
        {
            if (_isConnecting || string.IsNullOrEmpty(MacAddress) || Display == null)
                return;

            // Retry is disabled and the status shows connecting in gray while the attempt runs.
            _isConnecting = true;
            Display.IsRetryEnabled = false;
            Display.IsSensorConnected = false;
            Display.SensorConnectionStatus = StatusText(StringService.GetLocalizedString("sensor_data_connecting"), Color.Gray);

            // The scanned device is used when passed; otherwise a new device object is built from
            // the address.
            var device = SmartSensorDevice ?? new SmartRockDevice { MacAddress = MacAddress };
            bool connected = false;
            // Without the connect permission no attempt is made, and the failure branch below
            // runs.
            if (Account.Current.AppConnectGranted)
            {
                connected = await ((BLEManager)GTBLEManager.Instance()).ConnectToDeviceAsync(device);
            }
            // Cleared before the display update, so a retry enabled by a failure can start a new
            // attempt.
            _isConnecting = false;

            // Results are applied on the main thread. The display may be gone by then, so it is
            // checked again.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (Display == null)
                    return;

                if (connected)
                {
                    _connectedDevice = device;
                    // Remove-then-add keeps one subscription when a retry connects the same device
                    // again. Every device property change then refreshes the live values.
                    device.PropertyChanged -= ConnectedDevice_PropertyChanged;
                    device.PropertyChanged += ConnectedDevice_PropertyChanged;
                    Display.IsSensorConnected = true;
                    Display.SensorConnectionStatus = StatusText(StringService.GetLocalizedString("new_sensor_connected"), ThemeManager.Current.LannelorBackgroundColor);
                    // A known model number decides SR3; without one, the flag set earlier stays.
                    Display.IsSR3 = device.ModelNumber != null ? GlobalValues.IsSR3Sensor(device.ModelNumber) : Display.IsSR3;
                    ShowLiveValues(device);
                }
                else
                {
                    Display.IsSensorConnected = false;
                    // On failure retry is enabled, and the retry text is appended to the red
                    // status message.
                    Display.IsRetryEnabled = true;
                    Display.RetryText = StringService.GetLocalizedString("all_reconnect");
                    Display.SensorConnectionStatus = StatusText(StringService.GetLocalizedString("all_connect_sensor_failed") + " " + Display.RetryText, Color.Red);
                    Display.ConnectionSignalImage = ResourceManager.GetIconOfNoSignal();
                }
            });
        }

        public void RetrySensorConnection()
        {
            // Acts only while retry is enabled, which happens after a failed attempt and not
            // during one.
            if (Display?.IsRetryEnabled == true)
            {
                ConnectSensorAsync();
            }
        }

        private void ConnectedDevice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is SmartSensorDevice device)
            {
                Device.BeginInvokeOnMainThread(() => ShowLiveValues(device));
            }
        }

        /// <summary>
        /// The live temperature in the chosen unit, and the signal icon.
        /// </summary>
        private void ShowLiveValues(SmartSensorDevice device)
        {
            if (Display == null)
                return;

            double temperature = device.Temperature;
            if (AppSettingValues.GetUnit() == UnitType.Fahrenheit)
            {
                // When the conversion gives null, the Celsius value is kept.
                temperature = Equation.ConvertCelsiusToFahrenheit(temperature) ?? temperature;
            }
            // One decimal with a dot in every culture: 21.46 is shown as "21.5".
            Display.LiveTemperature = temperature.ToString("0.0", CultureInfo.InvariantCulture);

            var rssi = device.RSSI;
            // RSSI bands: above -60 is strong, above -80 is medium, anything lower is weak; null,
            // or -200 and below, means no signal. For example, -70 is medium and -80 is weak.
            Display.ConnectionSignalImage = rssi == null || rssi <= -200 ? ResourceManager.GetIconOfNoSignal()
                : rssi > -60 ? ResourceManager.GetIconOfStrongSignal()
                : rssi > -80 ? ResourceManager.GetIconOfMediumSignal()
                : ResourceManager.GetIconOfWeakSignal();
        }

        private static FormattedString StatusText(string text, Color color)
        {
            return new FormattedString
            {
                Spans = { new Span { Text = text, TextColor = color } }
            };
        }

        private void DisconnectSensor()
        {
            // Does nothing when no connection was made.
            if (_connectedDevice == null)
                return;

            // Unsubscribed before Disconnect so late property changes no longer update the form.
            _connectedDevice.PropertyChanged -= ConnectedDevice_PropertyChanged;
            _connectedDevice.Disconnect();
            _connectedDevice = null;
        }
        #endregion

        #region Pouring time
        /// <summary>
        /// The pouring time is picked from the sensor's start (or now, for a new sensor) back to
        /// thirty days before it at the earliest.
        /// </summary>
        public void SetPouringTime()
        {
            // Read-only forms ignore the tap.
            if (Form == null || Presenter == null || !Display.IsEditable)
                return;

            // Edits with a stored start (StartTimeAt above 0) count back from the sensor's local
            // start; otherwise from now. The earliest pick is thirty days before that point.
            var start = OpenFor == OpenType.Edit && Sensor?.StartTimeAt > 0 ? Sensor.LocalStartTime : DateTime.Now;
            // An unset pouring time opens the picker at now.
            var selected = IsPouringTimeSet(Form.PouringTime) ? Form.PouringTime : DateTime.Now;
            Presenter.DisplayDateTimePickerAsync(selected, start.AddDays(-30));
        }

        public void SetSelectedPouringTime(DateTime? pouringDateTime)
        {
            if (Form == null)
                return;

            // A null pick stores default(DateTime), which IsPouringTimeSet treats as unset.
            Form.PouringTime = pouringDateTime ?? default(DateTime);
            DisplayPouringTime();
        }

        private static bool IsPouringTimeSet(DateTime pouringTime)
        {
            // Unset means default(DateTime), or a time whose UTC seconds value is not positive.
            return pouringTime != default(DateTime) && DateTimeTool.GetUTCSecondsFromLocalDatetime(pouringTime) > 0;
        }

        private void DisplayPouringTime()
        {
            Display.IsPouringTimeAvailable = IsPouringTimeSet(Form.PouringTime);
            // Shows the date in a fixed year-month-day order, followed by the culture's short
            // time; an unset time shows nothing.
            Display.FormattedPouringTime = Display.IsPouringTimeAvailable
                ? Form.PouringTime.ToString("yyyy-MM-dd ", CultureInfo.CurrentUICulture) + Form.PouringTime.ToString("t")
                : string.Empty;
        }
        #endregion

        #region Mix and threshold
        public void SetMix()
        {
            if (Form == null || !Display.IsEditable)
                return;

            // The app type decides which mix list opens; both paths bring the pick back the same
            // way.
            if (GlobalValues.App == AppType.LannelorScan)
            {
                var nextDataStore = new ListUnifiedMixesInteractor
                {
                    OpenFor = OpenType.Selection,
                    SelectedConcreteMix = Form.ConcreteMix
                };
                // Unsubscribes on the first property change of any kind and takes
                // SelectedConcreteMix, so one change ends the pick.
                MixPickedEventHandler = (sender, e) =>
                {
                    nextDataStore.PropertyChanged -= MixPickedEventHandler;
                    Form.ConcreteMix = nextDataStore.SelectedConcreteMix;
                    DisplayMix();
                };
                nextDataStore.PropertyChanged += MixPickedEventHandler;
                Router?.RouteToUnifiedMixes(nextDataStore);
            }
            else
            {
                var nextDataStore = new ListSCMixesInteractor
                {
                    OpenFor = OpenType.Selection,
                    SelectedConcreteMix = Form.ConcreteMix
                };
                MixPickedEventHandler = (sender, e) =>
                {
                    nextDataStore.PropertyChanged -= MixPickedEventHandler;
                    Form.ConcreteMix = nextDataStore.SelectedConcreteMix;
                    DisplayMix();
                };
                nextDataStore.PropertyChanged += MixPickedEventHandler;
                Router?.RouteToSCMixes(nextDataStore);
            }
        }

        public void SetThreshold()
        {
            if (Form == null || !Display.IsEditable)
                return;

            var nextDataStore = new ListThresholdsInteractor
            {
                OpenFor = OpenType.Selection,
                SelectedThreshold = Form.Threshold
            };
            // As with the mix, the first property change of any kind ends the pick and takes
            // SelectedThreshold.
            ThresholdPickedEventHandler = (sender, e) =>
            {
                nextDataStore.PropertyChanged -= ThresholdPickedEventHandler;
                Form.Threshold = nextDataStore.SelectedThreshold;
                DisplayThreshold();
            };
            nextDataStore.PropertyChanged += ThresholdPickedEventHandler;
            Router?.RouteToThresholds(nextDataStore);
        }

        private void DisplayMix()
        {
            // The name and availability flag follow the form; a null mix shows as not available.
            Display.MixName = Form.ConcreteMix?.Name;
            Display.IsMixAvailable = Form.ConcreteMix != null;
        }

        private void DisplayThreshold()
        {
            Display.ThresholdName = Form.Threshold?.Name;
            Display.IsThresholdAvailable = Form.Threshold != null;
        }
        #endregion

        #region Photo
        /// <summary>
        /// Without a photo the picker opens; with one, the photo is shown to replace or delete it.
        /// </summary>
        public void SetPhoto()
        {
            if (Form == null || !Display.IsEditable)
                return;

            // Either bytes or a link counts as having a photo, which opens the editor instead of
            // the picker.
            if (Form.ImageBytes != null || !string.IsNullOrEmpty(Form.ImageLink))
            {
                EditPhoto();
                return;
            }

            // Remove-then-add leaves one subscription on the shared picker instance, and the
            // handler removes itself once a picture arrives.
            ImagePicker.Instance().ImagePicked -= ImagePicker_ImagePicked;
            ImagePicker.Instance().ImagePicked += ImagePicker_ImagePicked;
            Presenter?.DisplayImagePicker();
        }

        private void ImagePicker_ImagePicked(object sender, ImagePickedEventArgs e)
        {
            ImagePicker.Instance().ImagePicked -= ImagePicker_ImagePicked;
            SetImageBytes(e.ImageBytes, e.IsToDelete);
        }

        public void EditPhoto()
        {
            var photo = new SensorPhoto
            {
                ImageBytes = Form.ImageBytes,
                ImageLink = Form.ImageLink
            };
            // The editor works on a copy. A change to its bytes or its delete flag is copied back
            // to the form.
            PhotoEditedEventHandler = (sender, e) =>
            {
                if (e.PropertyName == nameof(SensorPhoto.ImageBytes) || e.PropertyName == nameof(SensorPhoto.isToDelete))
                {
                    SetImageBytes(photo.ImageBytes, photo.isToDelete);
                }
            };
            photo.PropertyChanged += PhotoEditedEventHandler;
            Router?.RouteToEditImage(photo);
        }

        public void SetImageBytes(byte[] imageBytes, bool isToDelete)
        {
            if (Form == null)
                return;

            // Deleting clears both bytes and link. No bytes and no delete leaves the photo as it
            // was.
            if (isToDelete)
            {
                Form.ImageBytes = null;
                Form.ImageLink = null;
            }
            else if (imageBytes != null)
            {
                Form.ImageBytes = imageBytes;
            }
            DisplayPhoto();
        }

        private void DisplayPhoto()
        {
            var bytes = Form.ImageBytes;
            // The stream factory makes a new MemoryStream over the same bytes on each load.
            // Without bytes the placeholder icon shows, even when a link exists.
            Display.ImageIcon = bytes != null
                ? ImageSource.FromStream(() => new MemoryStream(bytes))
                : ImageSource.FromFile("editsensorphoto.png");
        }

        /// <summary>
        /// The photo handed to the image editor; its changes come back through PropertyChanged.
        /// </summary>
        private class SensorPhoto : ObservableObject, EditImageDataStore
        {
            private byte[] _imageBytes;
            private bool _isToDelete;
            private string _imageLink;

            public byte[] ImageBytes
            {
                get => _imageBytes;
                set => SetProperty(ref _imageBytes, value);
            }

            public bool isToDelete
            {
                get => _isToDelete;
                set => SetProperty(ref _isToDelete, value);
            }

            public string ImageLink
            {
                get => _imageLink;
                set => SetProperty(ref _imageLink, value);
            }
        }
        #endregion

        #region Save and cancel
        public void Save()
        {
            // Only the name is required here; an empty name or a missing form reports that fields
            // cannot be empty.
            if (Form == null || string.IsNullOrWhiteSpace(Form.Name))
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("error_fields_cannot_be_empty"));
                return;
            }

            bool saved = OpenFor == OpenType.Edit ? UpdateSensor() : CreateSensor();
            if (!saved)
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("new_sensor_save_failed"));
                return;
            }

            // The link is closed only after a successful save; on failure the form stays connected
            // for another try.
            DisconnectSensor();
            // The sensor list reloads from the database.
            MessagingCenter.Send<object, object>(this, "sensors_load_data", CreatedSensor);

            // A new sensor may go on to the tagging tutorial, while an edit goes straight back.
            if (OpenFor == OpenType.Create)
            {
                Presenter?.DisplaySuccess(StringService.GetLocalizedString("new_sensor_add_success"));
                ShowTagTutorialOrClose();
            }
            else
            {
                Presenter?.DisplaySuccess(StringService.GetLocalizedString("new_sensor_update_success"));
                Router?.RouteBack();
            }
        }

        /// <summary>
        /// After the first sensors are tagged the tagging tutorial of the sensor type follows,
        /// until the user chose not to see it again; the form closes when it returns.
        /// </summary>
        private void ShowTagTutorialOrClose()
        {
            bool isSR3 = Display.IsSR3;
            // The tutorial key follows the SR3 flag, and a key found in the preferences list means
            // the tutorial is skipped.
            var pageKey = (int)(isSR3 ? TutorialPages.TagSR3PageTutorial : TutorialPages.TagSR2PageTutorial);
            if (!AppProperties.Instance().SR3TutorialPreferences.Contains(pageKey))
            {
                Router?.RouteToTagSensorTutorials(new TutorialsInteractor
                {
                    PageKey = pageKey,
                    Section = Section,
                    SensorType = isSR3 ? SensorType.SR3 : SensorType.SmartRock2,
                    IsComingFromSensor = true
                });
                return;
            }
            Router?.RouteToListSensors(null);
        }

        private bool CreateSensor()
        {
            // Without a section nothing is stored, and Save reports failure.
            if (Section == null)
                return false;

            var sensor = new Sensor
            {
                MacAddress = Form.MacAddress,
                IsRead = true
            };
            ApplyForm(sensor);
            // An unselected interval falls back to 15 minutes. The start time is the moment of
            // saving.
            sensor.LogInterval = Display.SelectedInterval?.Minutes ?? DefaultLogIntervalMinutes;
            sensor.LocalStartTime = DateTime.Now;

            // The connected device is preferred over the scanned one. With neither, the model,
            // versions and device type stay unset.
            var device = _connectedDevice ?? SmartSensorDevice;
            if (device != null)
            {
                sensor.ModelNumber = device.ModelNumber;
                // Stored without dots, as the download stores them (the report puts the dot back).
                sensor.FirmwareVersion = device.FirmwareVersion?.Replace(".", "");
                sensor.HardwareVersion = device.HardwareVersion?.Replace(".", "");
                sensor.SetDeviceType(device.DeviceType);
            }
            sensor.SensorType = (int)(Display.IsSR3 ? SensorType.SR3 : SensorType.SmartRock2);

            bool added;
            lock (ThreadResourceManager.DBLocker)
            {
                // Added under the shared lock; CreatedSensor is published and the photo queued
                // only on success.
                added = _dbwork.AddSensorToSection(sensor, Section);
            }
            if (added)
            {
                CreatedSensor = sensor;
                UploadPhoto(sensor);
            }
            return added;
        }

        private bool UpdateSensor()
        {
            bool updated = false;
            lock (ThreadResourceManager.DBLocker)
            {
                // The first Update opens the write; the form is applied inside it, and
                // CommitTransaction stores the changes.
                if (_dbwork.Update(Sensor, false))
                {
                    ApplyForm(Sensor);
                    // An unselected interval keeps the stored LogInterval. EditedAt is stamped in
                    // UTC seconds.
                    if (Display.SelectedInterval != null)
                    {
                        Sensor.LogInterval = Display.SelectedInterval.Minutes;
                    }
                    Sensor.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                    updated = _dbwork.CommitTransaction();
                }
            }
            if (updated)
            {
                CreatedSensor = Sensor;
                UploadPhoto(Sensor);
            }
            return updated;
        }

        /// <summary>
        /// Copies the form onto the sensor. A mix or threshold picked here is the sensor's own
        /// (inheritance "0").
        /// </summary>
        private void ApplyForm(Sensor sensor)
        {
            sensor.Name = Form.Name.Trim();
            sensor.Comment = Form.Comment;
            sensor.CableName = Form.CableName;
            sensor.BodyName = Form.BodyName;
            // An empty chosen user falls back to the current user's name.
            sensor.CreatedBy = string.IsNullOrEmpty(Form.SelectedProjectUser) ? CurrentUserName() : Form.SelectedProjectUser;
            // These are reference checks: only a mix or threshold object other than the stored one
            // is set and marked as the sensor's own. Keeping the same object keeps its
            // inheritance.
            if (!ReferenceEquals(sensor.Mix, Form.ConcreteMix))
            {
                sensor.Mix = Form.ConcreteMix;
                sensor.Mix_Inheritance = 0.ToString();
            }
            if (!ReferenceEquals(sensor.Threshold, Form.Threshold))
            {
                sensor.Threshold = Form.Threshold;
                sensor.Threshold_Inheritance = 0.ToString();
            }
            // An unset pouring time is stored as default(DateTime).
            sensor.LocalPouringTime = IsPouringTimeSet(Form.PouringTime) ? Form.PouringTime : default(DateTime);

            // No bytes and no link removes the image. New bytes (a different array from the stored
            // image's) make a new image with a fresh UUID and creation time. Otherwise the image
            // stays.
            if (Form.ImageBytes == null && string.IsNullOrEmpty(Form.ImageLink))
            {
                sensor.Image = null;
                sensor.ImageLink = null;
            }
            else if (Form.ImageBytes != null && !ReferenceEquals(Form.ImageBytes, sensor.Image?.ImageBytes))
            {
                sensor.Image = new LocalImage
                {
                    UUID = Guid.NewGuid().ToString(),
                    ImageBytes = Form.ImageBytes,
                    CreatedAt = DateTimeTool.GetUTCDateTimeStampInSecond()
                };
            }
        }

        private static void UploadPhoto(Sensor sensor)
        {
            // Only an image with bytes and no link is queued, so an image that already has a link
            // is not sent again.
            if (sensor.Image?.ImageBytes != null && string.IsNullOrEmpty(sensor.Image.ImageLink))
            {
                AzureImageUpladingTaskManager.UploadImage(sensor.Image, true);
            }
        }

        /// <summary>
        /// Leaving with changes asks first; the sensor connection is closed either way.
        /// </summary>
        public async Task CancelAsync()
        {
            // An edit counts as changed when ValuesEqualTo reports a difference. A new sensor
            // counts only when an editable form has a photo, so the default name alone does not
            // prompt. The interval is not compared here.
            bool hasChanges = Form != null && (OpenFor == OpenType.Edit ? !Form.ValuesEqualTo(Sensor) : Display?.IsEditable == true && Form.ImageBytes != null);
            if (hasChanges && Presenter != null)
            {
                if (!await Presenter.DisplayConfirmationAsync(null, StringService.GetLocalizedString("all_msg_unsaved")))
                {
                    return;
                }
            }

            // The form is unhooked and the link closed before leaving, whether or not anything
            // changed.
            UnWatchFormUpdate();
            DisconnectSensor();
            Router?.RouteBack();
        }
        #endregion
    }
}
