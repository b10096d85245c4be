/*
 * Backs the older sensor form in two modes: Create tags a new sensor into a section by MAC
 * address, and Edit changes a copy of a stored sensor that is compared with the original when
 * saving. Every setter writes straight into Entity, raises change notifications for the values
 * shown from it and calls ReEvaluateExecutionOfCommands, so the command and save states follow.
 * The mix and threshold pickers open other pages that call back through ApplyMix and
 * SelectedThreshold, while the pouring time comes back through a message callback. SaveAsync
 * writes under the database lock, announces the result and leaves the page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.BLE.Models;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Messages;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    /// <summary>
    /// View model of the sensor form of the older pages (NewSensorPage, NewSensorTestingPage):
    /// tag a found sensor in a section, or edit a stored sensor (name, comment, log interval,
    /// pouring time, mix, threshold and photo).
    /// </summary>
    public class NewSensorViewModel : DetailViewModelBase<Sensor>
    {
        #region variables
        /// <summary>
        /// In Create mode this is the section the sensor is tagged into, and in Edit mode it is the
        /// stored sensor's own section. It also supplies Project.
        /// </summary>
        private readonly Section _section;
        private ICommand _pickPouringTimeCommand;
        private ICommand _pickMixCommand;
        private ICommand _pickThresholdCommand;
        private ICommand _photoAction;
        private string _buttonText;
        private FormattedString _activationStatusText;
        private FormattedString _connectionStatusText;
        #endregion

        #region Constructors
        /// <summary>
        /// Tags the sensor found over Bluetooth in the section.
        /// </summary>
        public NewSensorViewModel(Page page, SmartSensorDevice device, Section section) : this(page, device?.MacAddress, section)
        {
            // This constructor chains to the MAC constructor first, so Entity already exists. The
            // device's log interval replaces the default only when it is positive, so 0 keeps 15.
            if (device != null)
            {
                Entity.ModelNumber = device.ModelNumber;
                if (device.LogInterval > 0)
                {
                    Entity.LogInterval = device.LogInterval;
                }
            }
        }

        /// <summary>
        /// Tags the sensor with that MAC address in the section.
        /// </summary>
        public NewSensorViewModel(Page page, string macAddress, Section section) : base(page)
        {
            _section = section;
            // New sensors start at the first offered interval, 15.
            Entity = new Sensor
            {
                MacAddress = macAddress,
                LogInterval = Intervals[0]
            };
            // Only the UUID is set on the original, matching the new entity's UUID.
            OriginalEntity = new Sensor { UUID = Entity.UUID };
            OpenPageFor = DetailPageOpenType.Create;
            InitializeToolBar(StringService.GetLocalizedString("sensors_new"));
            Init();
        }

        /// <summary>
        /// Edits a copy of the stored sensor.
        /// </summary>
        public NewSensorViewModel(Page page, Sensor sensor) : base(page)
        {
            _section = sensor.Section;
            OriginalEntity = sensor;
            // The form edits a copy, so the stored sensor changes only on save, where the copy is
            // compared with OriginalEntity.
            Entity = sensor.Copy();
            OpenPageFor = DetailPageOpenType.Edit;
            IsOptionalSettingsVisible = true;
            InitializeToolBar(sensor.Name ?? StringService.GetLocalizedString("all_edit"));
            Init();
            // Image loading starts after Init has set the add-photo text and the commands.
            LoadImageAsync();
        }

        private void Init()
        {
            ButtonText = StringService.GetLocalizedString("save_text");
            TextAddImage = StringService.GetLocalizedString("new_section_set_photo");
            // CanEdit is the can-execute test of these three pickers and is asked again whenever
            // ReEvaluateExecutionOfCommands runs.
            _pickPouringTimeCommand = new Command(PickPouringTime, CanEdit);
            _pickMixCommand = new Command(PickMix, CanEdit);
            _pickThresholdCommand = new Command(PickThreshold, CanEdit);
            _photoAction = new Command(() =>
            {
                if (CanEdit())
                {
                    // The photo command has no can-execute test, so CanEdit is checked when it
                    // runs. The second argument says whether the sensor already has an image, as
                    // bytes or as a link.
                    imagePickerInstance.showImagePickerDialogAsync(hostPage, Entity.Image != null || !string.IsNullOrEmpty(Entity.ImageLink));
                }
            });
        }

        protected override Project Project => _section?.Project;
        #endregion

        #region Fields
        /// <summary>
        /// The log intervals offered, where the first is the default for new sensors.
        /// </summary>
        public List<int> Intervals { get; } = new List<int> { 15, 30, 60 };

        public int SelectedInterval
        {
            get { return Entity.LogInterval; }
            set
            {
                Entity.LogInterval = value;
                OnPropertyChanged(nameof(SelectedInterval));
                ReEvaluateExecutionOfCommands();
            }
        }

        /// <summary>
        /// The log interval shows when creating, and in the Connect app it shows in either mode.
        /// </summary>
        public bool IsLogIntervalAvaiable => OpenPageFor == DetailPageOpenType.Create || GlobalValues.App == AppType.Connect;

        public bool IsLogIntervalEditable => IsLogIntervalAvaiable && CanEdit();

        public bool IsEditingEnabled => CanEdit();

        public string Comment
        {
            get { return Entity.Comment; }
            set
            {
                Entity.Comment = value;
                OnPropertyChanged(nameof(Comment));
                ReEvaluateExecutionOfCommands();
            }
        }

        public string TaggedBy
        {
            get { return LoggedInAccount?.UserName; }
            // The setter ignores its value and only raises the change, so the view re-reads the
            // signed-in user's name.
            set { OnPropertyChanged(nameof(TaggedBy)); }
        }

        public string MacAddress => Entity.MacAddress;

        /// <summary>
        /// Until a name is set, the MAC address stands in, the same fallback SaveData stores for
        /// new sensors.
        /// </summary>
        public string FriendlyName => Entity.Name ?? Entity.MacAddress;

        public DateTime LocalStartTime => Entity.LocalStartTime;

        public ImageSource ImageIcon => PickedImage;

        public bool IsPouringTimeAvailable => true;

        public string TextSelectedDate => Entity.LocalPouringTimeString;

        /// <summary>
        /// Mixes are hidden in the Connect app.
        /// </summary>
        public bool IsMixAvailable => GlobalValues.App != AppType.Connect;

        public string MixName => Entity.Mix?.Name ?? StringService.GetLocalizedString("new_sensor_set_mix");

        public bool IsThresholdAvailable => true;

        public string ThresholdName => Entity.Threshold?.Name ?? StringService.GetLocalizedString("new_sensor_set_threshold");

        /// <summary>
        /// The name spans the whole row when no limits are shown beside it.
        /// </summary>
        public int ThresholdNameColspan => Entity.Threshold == null ? 2 : 1;

        /// <summary>
        /// With a threshold this reads "lower - upper" from its local strings, and without one it
        /// is empty.
        /// </summary>
        public string ThresholdTemperatureLimits => Entity.Threshold == null
            ? string.Empty
            : Entity.Threshold.LocalTempLimitLowerString + " - " + Entity.Threshold.LocalTempLimitUpperString;

        public string ThresholdStrengthLimit => Entity.Threshold?.LocalStrengthLimitString ?? string.Empty;

        public bool IsSaveButtonEnabled => Executable();

        public string ButtonText
        {
            get { return _buttonText; }
            set
            {
                _buttonText = value;
                OnPropertyChanged(nameof(ButtonText));
            }
        }

        public FormattedString ActivationStatusText
        {
            get { return _activationStatusText; }
            set
            {
                _activationStatusText = value;
                OnPropertyChanged(nameof(ActivationStatusText));
            }
        }

        public FormattedString ConnectionStatusText
        {
            get { return _connectionStatusText; }
            set
            {
                _connectionStatusText = value;
                OnPropertyChanged(nameof(ConnectionStatusText));
            }
        }

        public override byte[] PickedImageBytes
        {
            get => base.PickedImageBytes;
            set
            {
                // A picked image becomes a new local image. Clearing also blanks ImageLink, so
                // removing the photo drops the stored link as well as the bytes.
                if (value != null)
                {
                    Entity.Image = new LocalImage { ImageBytes = value };
                }
                else
                {
                    Entity.ImageLink = string.Empty;
                    Entity.Image = null;
                }
                base.PickedImageBytes = value;
                // ImageIcon reads PickedImage from the base class, so it is announced again after
                // the base setter runs.
                OnPropertyChanged(nameof(ImageIcon));
                ReEvaluateExecutionOfCommands();
            }
        }
        #endregion

        #region Pickers
        public ICommand PickPouringTimeCommand => _pickPouringTimeCommand;
        public ICommand PickMixCommand => _pickMixCommand;
        public ICommand PickThresholdCommand => _pickThresholdCommand;
        public ICommand PhotoAction => _photoAction;

        private void PickPouringTime()
        {
            // The page handles this message and shows the date picker. The picker opens at the
            // current time when no pouring time is set (PouringTimeAt is 0), and at the stored
            // local time otherwise.
            MessagingCenter.Send<object, Message>(this, Message.KeyMessage, new Message
            {
                Type = MessageType.SetPouringTime,
                SelectedDateTime = Entity.PouringTimeAt == 0 ? DateTime.Now : Entity.LocalPouringTime,
                MinimumDateTime = DateTime.MinValue,
                ActionWithResultDateTime = picked =>
                {
                    // A default DateTime means nothing was picked, so the stored time is kept.
                    if (picked == default(DateTime))
                    {
                        return;
                    }
                    Entity.LocalPouringTime = picked;
                    OnPropertyChanged(nameof(TextSelectedDate));
                    ReEvaluateExecutionOfCommands();
                }
            });
        }

        private async void PickMix()
        {
            // Passing this lets the mixes page call ApplyMix on this model, and PickThreshold does
            // the same through SelectedThreshold.
            await ServiceLocator.GetService<INavigationService>().NavigateAsync("SRMixes", this, SRMixesPageOpenType.Selection);
        }

        private async void PickThreshold()
        {
            await ServiceLocator.GetService<INavigationService>().NavigateAsync("Thresholds", this, ThresholdsPageOpenType.Selection);
        }

        /// <summary>
        /// Called by the mixes page with the picked mix.
        /// </summary>
        public void ApplyMix(ConcreteMix mix)
        {
            // A null mix leaves the current one in place.
            if (mix == null)
            {
                return;
            }
            Entity.Mix = mix;
            OnPropertyChanged(nameof(MixName));
            ReEvaluateExecutionOfCommands();
        }

        /// <summary>
        /// Set by the thresholds page with the picked threshold.
        /// </summary>
        public ParameterThreshold SelectedThreshold
        {
            set
            {
                if (value == null)
                {
                    return;
                }
                // All four threshold values shown on the form come from Entity.Threshold, so each
                // is announced again.
                Entity.Threshold = value;
                OnPropertyChanged(nameof(ThresholdName));
                OnPropertyChanged(nameof(ThresholdNameColspan));
                OnPropertyChanged(nameof(ThresholdTemperatureLimits));
                OnPropertyChanged(nameof(ThresholdStrengthLimit));
                ReEvaluateExecutionOfCommands();
            }
        }
        #endregion

        #region Save
        /// <summary>
        /// A new sensor needs its MAC address and section; an edited one needs a change.
        /// </summary>
        public override bool CanUpdate => OpenPageFor == DetailPageOpenType.Create
            ? !string.IsNullOrEmpty(Entity.MacAddress) && _section != null
            : IsEntityValuesChanged();

        public bool SaveData()
        {
            // Both the insert and the update run under the shared database lock.
            lock (ThreadResourceManager.DBLocker)
            {
                if (OpenPageFor == DetailPageOpenType.Create)
                {
                    // A new sensor without a name is stored under its MAC address.
                    if (string.IsNullOrEmpty(Entity.Name))
                    {
                        Entity.Name = Entity.MacAddress;
                    }
                    return DalServiceManager.AddSensorToSection(Entity, _section);
                }
                // Update receives the edited copy and the original the form started from.
                return DalServiceManager.Update(Entity, OriginalEntity);
            }
        }

        public override async Task SaveAsync()
        {
            IsDataSaved = SaveData();
            // On failure an error message is sent and the page stays open in its current mode.
            if (!IsDataSaved)
            {
                MessagingCenter.Send<object, Message>(this, Message.KeyMessage, new Message { Type = MessageType.ERROR, Text = StringService.GetLocalizedString("all_save_fail") });
                return;
            }
            // Broadcasts the save so other views refresh their data.
            MessagingCenter.Send<object, object>(this, "i_update_data", null);
            MessagingCenter.Send<object, Message>(this, Message.KeyMessage, new Message
            {
                Type = MessageType.INFO,
                Text = StringService.GetLocalizedString(OpenPageFor == DetailPageOpenType.Create ? "new_sensor_add_success" : "new_sensor_update_success")
            });
            // The image is uploaded only after a successful save.
            if (Entity.Image != null)
            {
                SyncTasks.AzureImageUpladingTaskManager.UploadImage(Entity.Image, true);
            }
            // Switches to View mode before leaving the page.
            OpenPageFor = DetailPageOpenType.View;
            await ServiceLocator.GetService<INavigationService>().GoBack();
        }
        #endregion
    }
}
