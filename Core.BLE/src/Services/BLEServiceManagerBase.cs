using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BLE.Enum;
using Core.BLE.EventArgs;
using Core.Utility;
using Core.Utility.Exceptions;

namespace Core.BLE.Services
{
    /// <summary>
    /// Platform-neutral half of the Bluetooth service: it keeps the scan settings, runs the scan
    /// start and stop sequence and raises the IBLEServiceManager events. A platform subclass talks
    /// to the radio (ScanNative, StopNative, the stop timer, connecting) and reports back through
    /// the On... methods.
    /// </summary>
    public abstract class BLEServiceManagerBase : IBLEServiceManager
    {
        private bool discoveredDuringScan;

        #region Events

        public event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceConnected;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionError;
        public event EventHandler<BluetoothAvailabilityChangedEventArgs> BluetoothAvailabilityChanged;
        public event EventHandler<BLEServiceStateChangedEventArgs> BLEServiceStateChanged;

        #endregion Events

        #region Scan settings

        /// <summary>
        /// Service UUIDs of the current scan; null unless it filters by service.
        /// </summary>
        public Guid[] ServiceIds { get; protected set; }

        /// <summary>
        /// Lower-case name prefixes (the part of a name before '-') of the current scan; empty
        /// when names are not filtered.
        /// </summary>
        public List<string> NameFilter { get; protected set; } = new List<string>();

        public ScanFilterMode ScanFilterMode { get; protected set; }

        /// <summary>
        /// Length of the current scan in seconds; the stop timer ends the scan after it.
        /// </summary>
        public int? ScanPeriod { get; protected set; }

        #endregion Scan settings

        #region Platform part

        public abstract void InitializeBluetooth();

        public abstract bool IsBluetoothInitialized { get; }

        public abstract void EnableBluetooth();

        public abstract bool IsEnabled { get; }

        public abstract bool IsUnknown { get; }

        public abstract bool IsScanning { get; }

        public abstract void ScanNative();

        public abstract void StopNative();

        public abstract void SetupStopTimer();

        public abstract void CancelStopTimer();

        /// <summary>
        /// Builds the platform's scan filters from ServiceIds; called before every ScanNative.
        /// </summary>
        protected abstract void PopulateNativeServiceIds();

        public abstract IBLEDevice GetDeviceFromIdentity(string identity);

        public abstract Task<bool> ConnectDeviceAsync(IBLEDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default);

        #endregion Platform part

        public bool IsReadyToScan => IsBluetoothInitialized && IsEnabled;

        #region Scanning

        /// <summary>
        /// Starts a scan of duration seconds and returns once it runs; the stop timer or
        /// StopScanning ends it. A scan already running is restarted with the new settings. Throws
        /// BluetoothNotAvailableException when Bluetooth is off or missing.
        /// </summary>
        public Task ScanAsync(int duration, ScanFilterMode filterMode, List<string> nameFilter = null, Guid[] serviceIds = null)
        {
            if (!IsBluetoothInitialized)
            {
                InitializeBluetooth();
            }

            if (!IsReadyToScan)
            {
                throw new BluetoothNotAvailableException();
            }

            if (IsScanning)
            {
                CancelStopTimer();
                StopNative();
            }

            ScanFilterMode = filterMode;
            NameFilter = nameFilter ?? new List<string>();
            ServiceIds = serviceIds;
            ScanPeriod = duration;
            discoveredDuringScan = false;

            PopulateNativeServiceIds();
            ScanNative();

            // The platform leaves IsScanning false when the radio could not start a scan.
            if (!IsScanning)
            {
                throw new BluetoothNotAvailableException();
            }

            SetupStopTimer();
            OnBLEServiceStateChanged(BLEServiceState.StartScanning);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Ends the running scan, if any. StopScanning is reported first and, when the scan found
        /// at least one device, Discovered after it. Calling it again does nothing.
        /// </summary>
        public void StopScanning()
        {
            CancelStopTimer();

            if (!IsScanning)
            {
                return;
            }

            StopNative();

            OnBLEServiceStateChanged(BLEServiceState.StopScanning);
            if (discoveredDuringScan)
            {
                discoveredDuringScan = false;
                OnBLEServiceStateChanged(BLEServiceState.Discovered);
            }
        }

        #endregion Scanning

        #region Reporting

        /// <summary>
        /// One advertisement as the platform read it; address is the platform's identity of the
        /// device (what GetDeviceFromIdentity takes).
        /// </summary>
        protected void OnDeviceDiscovered(string deviceName, int? rssi, string macAddress, string address, string serviceUuid)
        {
            OnDeviceDiscovered(this, new DeviceDiscoveredEventArgs()
            {
                DeviceDiscoveryInformation = new DeviceDiscoveryInformation()
                {
                    DeviceName = deviceName,
                    RSSI = rssi,
                    MacAddress = macAddress,
                    UUID = address,
                    ServiceUUID = serviceUuid
                }
            });
        }

        protected void OnDeviceDiscovered(object sender, DeviceDiscoveredEventArgs e)
        {
            discoveredDuringScan = true;
            DeviceDiscovered?.Invoke(sender, e);
        }

        public void OnDeviceConnected(IBLEDevice device)
        {
            OnDeviceConnected(this, new DeviceEventArgs() { Device = device });
        }

        protected void OnDeviceConnected(object sender, DeviceEventArgs e)
        {
            DeviceConnected?.Invoke(sender, e);
        }

        /// <summary>
        /// The link to a connected device dropped.
        /// </summary>
        public void OnDeviceDisconnected(IBLEDevice device)
        {
            device?.SetDeviceState(DeviceState.Disconnected);
            DeviceConnectionLost?.Invoke(this, new DeviceErrorEventArgs()
            {
                Device = device,
                ErrorMessage = $"Connection to '{device?.Name}' lost"
            });
        }

        /// <summary>
        /// A connection attempt failed.
        /// </summary>
        public void OnConnectionFailed(IBLEDevice device, string errorMessage)
        {
            Logger.Message("Connection failed: {0}", errorMessage);
            device?.SetDeviceState(DeviceState.ConnectionFailed);
            DeviceConnectionError?.Invoke(this, new DeviceErrorEventArgs()
            {
                Device = device,
                ErrorMessage = errorMessage
            });
        }

        /// <summary>
        /// Bluetooth was turned on or off. When it goes off, the service state turns Disabled.
        /// </summary>
        protected void OnBluetoothAvailabilityChanged(BluetoothAvailability bluetoothAvailability)
        {
            BluetoothAvailabilityChanged?.Invoke(this, new BluetoothAvailabilityChangedEventArgs()
            {
                BluetoothAvailability = bluetoothAvailability
            });

            if (bluetoothAvailability == BluetoothAvailability.BluetoothDisabled)
            {
                OnBLEServiceStateChanged(BLEServiceState.Disabled);
            }
        }

        protected void OnBLEServiceStateChanged(BLEServiceState state)
        {
            BLEServiceStateChanged?.Invoke(this, new BLEServiceStateChangedEventArgs() { BLEServiceState = state });
        }

        #endregion Reporting

        #region Advertisement data

        /// <summary>
        /// The sensor's MAC address from the manufacturer data of its advertisement: a 2-byte
        /// company id followed by the six address bytes in display order. For example
        /// FF FF C4 4F 33 1A 2B 3C gives "C4:4F:33:1A:2B:3C". Shorter data gives an empty string.
        /// </summary>
        protected string ReadMacAddressFromBytesData(byte[] manufacturerData)
        {
            if (manufacturerData == null || manufacturerData.Length < 8)
            {
                return string.Empty;
            }

            return string.Join(":", manufacturerData.Skip(2).Take(6).Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// The first 128-bit service UUID of an advertised UUID list. The air format puts the
        /// UUID's bytes lowest first, so they are reversed into the usual text form, e.g.
        /// "e4674086-0d75-11eb-adc1-0242ac120002". Data shorter than 16 bytes gives null.
        /// </summary>
        protected string ReadServiceUuidFromBytesData(byte[] serviceData)
        {
            if (serviceData == null || serviceData.Length < 16)
            {
                return null;
            }

            var hex = string.Concat(serviceData.Take(16).Reverse().Select(b => b.ToString("x2")));
            return $"{hex.Substring(0, 8)}-{hex.Substring(8, 4)}-{hex.Substring(12, 4)}-{hex.Substring(16, 4)}-{hex.Substring(20, 12)}";
        }

        #endregion Advertisement data
    }
}
