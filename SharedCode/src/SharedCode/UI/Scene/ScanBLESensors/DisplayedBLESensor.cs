using Core.Authentication.Model;
using Core.BLE.Models;
using Core.DAL.DBModel;
using Core.UI.Utility;
using Core.Utility;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ScanBLESensors
{
    /// <summary>
    /// Displayed BLE sensor.
    /// </summary>
    public class DisplayedBLESensor : DisplayedListDBItemBase<Sensor>
    {
        /// <summary>
        /// The BLE sensor.
        /// </summary>
        public SmartSensorDevice Device { get; set; }

        /// <summary>
        /// The title.
        /// </summary>
        private string _title;

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public virtual string Title
        {
            get
            {
                return _title;
            }

            set
            {
                SetProperty(ref _title, value);
            }
        }

        /// <summary>
        /// Gets the color of the title.
        /// </summary>
        /// <value>The color of the title.</value>
        public Xamarin.Forms.Color TitleColor
        {
            get
            {
                return ThemeManager.Current.TitleColor;
            }
        }

        /// <summary>
        /// Gets the color of the separator.
        /// </summary>
        /// <value>The color of the separator.</value>
        public Xamarin.Forms.Color SeparatorColor
        {
            get
            {
                return ThemeManager.Current.SeparatorColor;
            }
        }

        /// <summary>
        /// The sub title.
        /// </summary>
        private FormattedString _subTitle;

        /// <summary>
        /// Gets or sets the sub title.
        /// </summary>
        /// <value>The sub title.</value>
        public virtual FormattedString Subtitle
        {
            get
            {
                return _subTitle;
            }

            set
            {
                SetProperty(ref _subTitle, value);
            }
        }

        /// <summary>
        /// The last updated.
        /// </summary>
        private string _lastUpdated;

        /// <summary>
        /// Gets or sets the last updated.
        /// </summary>
        /// <value>The last updated.</value>
        public virtual string LastUpdated
        {
            get
            {
                return _lastUpdated;
            }

            set
            {
                SetProperty(ref _lastUpdated, value);
            }
        }

        /// <summary>
        /// Notifies the rssi updated.
        /// </summary>
        public void NotifyRSSIUpdated()
        {
            // RightImage has no backing field, so bindings only re-read it when this notification
            // is raised.
            OnPropertyChanged(nameof(RightImage));
        }

        /// <summary>
        /// Sets the displayed values.
        /// </summary>
        public override void SetDisplayedValues()
        {
            Title = Device?.SensorName;
            // The path is preferred; the hardware address is shown only when the path is null.
            Subtitle = Device?.SensorPath ?? Device?.MacAddress;
            // Unlike the lines above, this line does not guard against null, so DBEntity has to be
            // set before display values are computed.
            LastUpdated = DBEntity.LastUpdateString;
            NotifyRSSIUpdated();
        }

        /// <summary>
        /// Gets or sets the database entity.
        /// </summary>
        /// <value>The database entity.</value>
        public override Sensor DBEntity
        {
            get
            {
                return base.DBEntity;
            }

            set
            {
                // Device is rebuilt from the entity before the base setter runs, so anything the
                // base setter triggers already sees the matching device.
                Device = value.ToSmartSensor();
                base.DBEntity = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the device.
        /// </summary>
        /// <value>The name of the device.</value>
        public string DeviceName
        {
            get
            {
                return Device?.DeviceName;
            }

            set
            {
                // Writes SensorName even though the getter reads DeviceName, and it needs a
                // non-null Device.
                Device.SensorName = value;
                OnPropertyChanged(nameof(DeviceName));
            }
        }

        /// <summary>
        /// Gets or sets the mac address.
        /// </summary>
        /// <value>The mac address.</value>
        public string MacAddress
        {
            get
            {
                return Device?.MacAddress;
            }

            set
            {
                Device.MacAddress = value;
                OnPropertyChanged(nameof(MacAddress));
            }
        }

        /// <summary>
        /// Gets or sets the rssi.
        /// </summary>
        /// <value>The rssi.</value>
        public int? Rssi
        {
            get
            {
                return Device?.RSSI;
            }

            set
            {
                // Device is dereferenced before any null check, so setting Rssi needs Device to be
                // assigned first, normally through DBEntity.
                Device.RSSI = value;
                // Right after the assignment the two values match in most cases, so the icon,
                // subtitle and title bindings are refreshed on each set.
                if (value == Device.RSSI)
                {
                    OnPropertyChanged(nameof(RightImage));
                    OnPropertyChanged(nameof(Subtitle));
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        /// <summary>
        /// Gets the right image.
        /// </summary>
        /// <value>The right image.</value>
        public ImageSource RightImage
        {
            get
            {
                if (Device != null)
                {
                    // The signal icon is shown only when the current account allows connecting;
                    // otherwise the no-signal icon is returned whatever the RSSI.
                    if (Account.Current.AppConnectGranted)
                    {
                        if (Device.RSSI != null)
                        {
                            // Signal bands in dBm: above -60 is strong, -60 down to just above -80
                            // is medium, -80 down to just above -200 is weak. For example, -59 is
                            // strong, -60 is medium, -80 is weak.
                            if (Device.RSSI > -60)
                            {
                                return ResourceManager.GetIconOfStrongSignal();
                            }
                            else if (Device.RSSI <= -60 && Device.RSSI > -80)
                            {
                                return ResourceManager.GetIconOfMediumSignal();
                            }
                            else if (Device.RSSI <= -80 && Device.RSSI > -200)
                            {
                                return ResourceManager.GetIconOfWeakSignal();
                            }
                        }
                    }
                }
                // Reached when there is no device, the account lacks connect permission, RSSI is
                // null, or RSSI is -200 or lower.
                return ResourceManager.GetIconOfNoSignal();
            }
        }
    }
}
