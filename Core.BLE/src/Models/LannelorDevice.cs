/*
 * Models a Bluetooth LE device found by scanning, as an object whose property changes can be
 * observed through PropertyChanged. The static From factory picks the device subclass from the
 * advertised service UUID or from the device name, and the constructors copy the discovery data
 * into properties. Assigning Device attaches a live connection and forwards its state-change
 * events with this model as the sender. Setting DeviceName or FirmwareVersion runs
 * ParseFirmwareVersion to refresh the major and minor version numbers. RSSI and HasSignal share
 * the last-update timestamp to decide when a signal counts as lost.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Core.BLE.Enum;
using Core.BLE.EventArgs;
using Core.BLE.Services;
using Core.Utility;
using Core.Utility.Extentions;
using Xamarin.Forms;

namespace Core.BLE.Models
{
    public class LannelorDevice : INotifyPropertyChanged
    {
        #region To override by device type

        /// <summary>
        /// The base class reports SmartRock2; the property is virtual so each subclass built by
        /// From can report its own kind.
        /// </summary>
        public virtual DeviceType DeviceType => DeviceType.SmartRock2;

        #endregion

        /// <summary>
        /// A service UUID is matched only in generic scanning mode and takes priority over the
        /// name. The name prefix is checked after that, and the earlier list wins if a prefix is in
        /// several. Anything unmatched becomes a plain LannelorDevice.
        /// </summary>
        public static LannelorDevice From(DeviceDiscoveryInformation deviceDiscoveryInformation)
        {
            if (deviceDiscoveryInformation.ServiceUUID!=null && AppSettingValues.GetScanningType() == ScanningType.Generic)
            {
                // The UUID is lowercased before it is parsed; the Guid constructor throws
                // FormatException on a string that is not a GUID, and that exception leaves From.
                Guid serviceUUID = new Guid(deviceDiscoveryInformation.ServiceUUID.ToLowerInvariant());
                if (SmartRockDevice.ServiceIdentifiers.Contains(serviceUUID))
                {
                    return new SmartRockDevice(deviceDiscoveryInformation);
                }
                if (SmartConcreteDevice.ServiceIdentifiers.Contains(serviceUUID))
                {
                    return new SmartConcreteDevice(deviceDiscoveryInformation);
                }
                if (EvraVelDevice.ServiceIdentifiers.Contains(serviceUUID))
                {
                    return new EvraVelDevice(deviceDiscoveryInformation);
                }
            }

            if (deviceDiscoveryInformation.DeviceName != null)
            {
                // The filter is the lowercased text before the first hyphen, so "AB-123" gives
                // "ab", and a name with no hyphen is used whole.
                var filter = deviceDiscoveryInformation.DeviceName?.ToLowerInvariant()?.Split('-')[0];
                if (GTConstant.BoosterDeviceFilters.Contains(filter))
                {
                    return new BoosterDevice(deviceDiscoveryInformation);
                }

                if (GTConstant.SmartRockFilters.Contains(filter))
                {
                    return new SmartRockDevice(deviceDiscoveryInformation);
                }
                if (GTConstant.SmartConcreteFilters.Contains(filter))
                {
                    return new SmartConcreteDevice(deviceDiscoveryInformation);
                }
                if (GTConstant.EvraVelFilters.Contains(filter))
                {
                    return new EvraVelDevice(deviceDiscoveryInformation);
                }
            }
            return new LannelorDevice(deviceDiscoveryInformation);
        }

        public LannelorDevice() { }

        public LannelorDevice(string deviceName)
        {
            DeviceName = deviceName;
        }

        internal LannelorDevice(IBLEDevice device)
        {
            Device = device;
        }

        public LannelorDevice(DeviceDiscoveryInformation deviceDiscoveryInformation)
        {
            // DeviceName runs ParseFirmwareVersion here, so a name ending in "V2.5" gives major 2,
            // minor 5 at once. For a new object the last-update timestamp is 0, so the throttled
            // RSSI setter stores any non-null value.
            DeviceName = deviceDiscoveryInformation.DeviceName;
            RSSI = deviceDiscoveryInformation.RSSI;
            MacAddress = deviceDiscoveryInformation.MacAddress;
            UUID = deviceDiscoveryInformation.UUID;
        }

        private IBLEDevice device;
        public IBLEDevice Device
        {
            get => device;
            set
            {
                // The handler is removed from the old connection first; otherwise a replaced
                // connection would keep raising DeviceStateChanged on this model.
                if (device != null)
                {
                    Device.DeviceStateChanged -= Device_DeviceStateChanged;
                }

                device = value;
                OnPropertyChanged();

                if (device != null)
                {
                    // The connection's name replaces the discovered one, which also re-parses the
                    // version from the name when FirmwareVersion is empty.
                    DeviceName = Device.Name;

                    Device.DeviceStateChanged += Device_DeviceStateChanged;
                }
            }
        }

        public bool IsConnected
        {
            get
            {
                if (device == null)
                {
                    return false;
                }

                // Any state other than Disconnected or Limited counts as connected. No
                // PropertyChanged is raised for this property, so it only reflects the state at
                // the moment it is read.
                switch (device.DeviceState)
                {
                    case DeviceState.Disconnected:
                    case DeviceState.Limited:
                        return false;
                    default:
                        return true;
                }
            }
        }

        private string uuid;
        public string UUID
        {
            get => uuid;
            set
            {
                uuid = value;
                OnPropertyChanged();
            }
        }

        private string deviceName;
        public string DeviceName
        {
            get => deviceName;
            set
            {
                deviceName = value;
                OnPropertyChanged();
                ParseFirmwareVersion();
            }
        }

        private string macAddress;
        public string MacAddress
        {
            get => macAddress;
            set
            {
                macAddress = value;
                OnPropertyChanged();
            }
        }

        private int? rssi;
        public int? RSSI
        {
            get
            {
                return rssi;
            }
            set
            {
                // Within the same whole second as the last accepted change, a new value is
                // dropped. Example: rssi is -60, accepted at t=100. Setting -60 at t=103 does
                // nothing, setting -60 at t=107 clears rssi to null, and setting -60 at t=108 is
                // stored because it differs from null. A steady reading does not refresh the
                // timestamp, so it expires after six seconds. This setter raises no
                // PropertyChanged.
                if (GetSecondsSinceLastSignalUpdate() > 0)
                {
                    if (value == rssi && GetSecondsSinceLastSignalUpdate() > 6)
                    {
                        rssi = null;
                        return;
                    }

                    if (value != rssi && value != null)
                    {
                        rssi = value;
                        signalLastUpdatedAt = DateTimeTool.GetLocalDateTimeStampInSecond();
                    }
                }
            }
        }

        private string modelNumber;
        public string ModelNumber
        {
            get => modelNumber;
            set
            {
                modelNumber = value;
                OnPropertyChanged();
            }
        }

        private string hardwareVersion;
        public string HardwareVersion
        {
            get => hardwareVersion;
            set
            {
                hardwareVersion = value;
                OnPropertyChanged();
            }
        }

        private string firmwareVersion;
        public string FirmwareVersion
        {
            get => firmwareVersion;
            set
            {
                firmwareVersion = value;
                // The version is parsed before FirmwareVersion raises its own event, so listeners
                // see the new major and minor numbers first.
                ParseFirmwareVersion();
                OnPropertyChanged();
            }
        }

        private int firmwareMajorVersion;
        public int FirmwareMajorVersion
        {
            get => firmwareMajorVersion;
            // Only ParseFirmwareVersion and subclasses set this, so the number stays tied to the
            // parsed firmware string or name.
            protected set
            {
                firmwareMajorVersion = value;
                OnPropertyChanged();
            }
        }

        private int firmwareMinorVersion;
        public int FirmwareMinorVersion
        {
            get => firmwareMinorVersion;
            protected set
            {
                firmwareMinorVersion = value;
                OnPropertyChanged();
            }
        }

        public bool HasSignal
        {
            get
            {
                // A signal is lost six seconds after the last accepted RSSI change; otherwise it
                // needs a non-null reading above -200.
                if (GetSecondsSinceLastSignalUpdate() > 6)
                {
                    return false;
                }
                else
                {
                    return rssi != null && rssi > -200;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<DeviceStateChangedEventArgs> DeviceStateChanged;

        /// <summary>
        /// Anchored at the end, so "1.2.3" gives major 2, minor 3.
        /// </summary>
        private static Regex FirmwareVersionPattern = new Regex(@"(\d+)\.(\d+)$");
        /// <summary>
        /// Needs a capital V directly before the numbers at the end of the name; "v1.2" does not
        /// match.
        /// </summary>
        private static Regex FirmwareNamePattern = new Regex(@"V(\d+)\.(\d+)$");
        public void ParseFirmwareVersion()
        {
            try
            {
                // The firmware string wins when it is present. If it is empty and DeviceName is
                // null, Regex.Match throws ArgumentNullException. That exception, and an int.Parse
                // overflow from a very long digit run, are caught below.
                Match match = string.IsNullOrEmpty(FirmwareVersion) ? FirmwareNamePattern.Match(DeviceName) : FirmwareVersionPattern.Match(FirmwareVersion);
                if (match.Success)
                {
                    FirmwareMajorVersion = int.Parse(match.Groups[1].Value);
                    FirmwareMinorVersion = int.Parse(match.Groups[2].Value);
                    return;
                }
            }
            catch (Exception error)
            {
                Logger.Message("Invalid firmware version " + error.Message);
            }
            // Reached on no match or on any caught exception, so a stale version never survives a
            // failed parse.
            FirmwareMajorVersion = 0;
            FirmwareMinorVersion = 0;
        }

        private long signalLastUpdatedAt;
        public long SignalLastUpdatedAt { get { return signalLastUpdatedAt; } }

        /// <summary>
        /// Before any reading is accepted the timestamp is 0, so this returns the full current
        /// timestamp, which is far above six.
        /// </summary>
        public long GetSecondsSinceLastSignalUpdate()
        {
            return DateTimeTool.GetLocalDateTimeStampInSecond() - signalLastUpdatedAt;
        }

        private void Device_DeviceStateChanged(object sender, DeviceStateChangedEventArgs e)
        {
            // The event is raised again with this model as the sender, so subscribers never need
            // the underlying connection.
            DeviceStateChanged?.Invoke(this, e);
        }

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Device must be set before this is called. Only empty fields are read, one at a time in
        /// order, so earlier values are kept. Setting FirmwareVersion also re-parses the major and
        /// minor numbers from the string that was read.
        /// </summary>
        protected async Task ReadDeviceInformationAsync(CancellationToken cancellationToken = default)
        {
            // Read model number if null
            if (string.IsNullOrEmpty(ModelNumber))
            {
                ModelNumber = await Device.GetStringValueAsync(GTDeviceServices.DeviceInformationService,
                                                                GTDeviceCharacteristics.ModelNumber,
                                                                     cancellationToken);
            }

            // Read hardware version if null
            if (string.IsNullOrEmpty(HardwareVersion))
            {
                HardwareVersion = await Device.GetStringValueAsync(GTDeviceServices.DeviceInformationService,
                                                                    GTDeviceCharacteristics.HardwareVersion,
                                                                         cancellationToken);
            }

            // Read firmware version if null
            if (string.IsNullOrEmpty(FirmwareVersion))
            {
                FirmwareVersion = await Device.GetStringValueAsync(GTDeviceServices.DeviceInformationService,
                                                                    GTDeviceCharacteristics.FirmwareVersion,
                                                                         cancellationToken);
            }
        }

        public virtual FirmwareSupportStatus GetFirmwareSupportStatus()
        {
            return FirmwareSupportStatus.Supported;
        }

        /// <summary>
        /// Pending operations are cancelled before the disconnect. The field is assigned directly
        /// rather than through Device, so no PropertyChanged is raised for Device.
        /// </summary>
        public virtual void Disconnect()
        {
            device?.CancelEverythingAndReInitialize();
            device?.Disconnect();
            device = null;
        }
    }
}
