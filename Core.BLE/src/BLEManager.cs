using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BLE.Enum;
using Core.BLE.EventArgs;
using Core.BLE.Models;
using Core.BLE.Services;
using Core.Utility;
using Core.Utility.Exceptions;

namespace Core.BLE
{
    /// <summary>
    /// Scans through the app's Bluetooth service (IBLEServiceManager from the ServiceLocator),
    /// keeps the devices found in DevicesResult keyed by upper-case MAC address, and connects one
    /// sensor at a time (CurrentSensor). Subclasses decide which devices a scan keeps in
    /// UpdateBLEDeviceHashMap.
    /// </summary>
    public class BLEManager
    {
        private IBLEServiceManager bleService;
        private CancellationTokenSource connectCancellationTokenSource;
        private SmartSensorDevice connectingSensor;

        public BLEManager()
        {
            // Looked up now so that callers can subscribe to its events right after construction.
            _ = BLEService;
        }

        /// <summary>
        /// Devices found by the scans so far, keyed by upper-case MAC address.
        /// </summary>
        protected Dictionary<string, LannelorDevice> DevicesResult { get; } = new Dictionary<string, LannelorDevice>();

        /// <summary>
        /// The device added to DevicesResult by the advertisement being handled; null when the
        /// advertisement only refreshed a known device or was filtered out.
        /// </summary>
        protected LannelorDevice NewDevice { get; set; }

        /// <summary>
        /// The app's Bluetooth service; null until the platform has registered one.
        /// </summary>
        public IBLEServiceManager BLEService
        {
            get
            {
                if (bleService == null)
                {
                    bleService = ServiceLocator.GetService<IBLEServiceManager>();
                    if (bleService != null)
                    {
                        bleService.DeviceDiscovered += BLEService_DeviceDiscovered;
                    }
                }
                return bleService;
            }
        }

        /// <summary>
        /// Raised after every advertisement with all devices found so far and the new one, if any.
        /// </summary>
        public event EventHandler<DevicesDiscoveredEventArgs> DeviceDiscovered;

        /// <summary>
        /// The sensor connected last; it stays set after a disconnect so its download can be
        /// looked at.
        /// </summary>
        public SmartSensorDevice CurrentSensor { get; private set; }

        public bool IsCancelledConnectToDeviceAsync { get; private set; }

        #region Scanning

        /// <summary>
        /// Starts a scan of scanPeriod seconds; the results arrive through DeviceDiscovered.
        /// Throws BluetoothNotAvailableException when Bluetooth cannot scan.
        /// </summary>
        public Task ScanAsync(ScanFilterMode filterMode, List<string> nameFilter, Guid[] serviceIds, int scanPeriod)
        {
            if (BLEService == null)
            {
                throw new BluetoothNotAvailableException();
            }

            return BLEService.ScanAsync(scanPeriod, filterMode, nameFilter, serviceIds);
        }

        public void StopScanning()
        {
            BLEService?.StopScanning();
        }

        /// <summary>
        /// A copy of the devices found so far.
        /// </summary>
        public List<LannelorDevice> GetBLEDevices()
        {
            return DevicesResult.Values.ToList();
        }

        /// <summary>
        /// Adds the advertised device to DevicesResult, or refreshes the known one.
        /// </summary>
        public virtual void UpdateBLEDeviceHashMap(DeviceDiscoveryInformation deviceDiscoveryInformation)
        {
            var macAddress = deviceDiscoveryInformation.MacAddress?.ToUpper();
            if (string.IsNullOrEmpty(macAddress))
                return;

            if (DevicesResult.TryGetValue(macAddress, out LannelorDevice device))
            {
                device.RSSI = deviceDiscoveryInformation.RSSI;
                device.UUID = deviceDiscoveryInformation.UUID;
                device.DeviceName = deviceDiscoveryInformation.DeviceName;
                return;
            }

            NewDevice = LannelorDevice.From(deviceDiscoveryInformation);
            DevicesResult.Add(macAddress, NewDevice);
        }

        private void BLEService_DeviceDiscovered(object sender, DeviceDiscoveredEventArgs e)
        {
            DevicesDiscoveredEventArgs args;
            lock (DevicesResult)
            {
                NewDevice = null;
                UpdateBLEDeviceHashMap(e.DeviceDiscoveryInformation);
                args = new DevicesDiscoveredEventArgs() { DiscoveredDevices = DevicesResult, NewDevice = NewDevice };
            }
            DeviceDiscovered?.Invoke(this, args);
        }

        #endregion Scanning

        #region Connecting

        /// <summary>
        /// Connects the sensor and loads its services, then subscribes its live readings. The
        /// sensor is found by its platform identity (UUID, the address seen in the scan) or, for a
        /// sensor not scanned yet, its MAC address. On success it becomes CurrentSensor.
        /// </summary>
        public async Task<bool> ConnectToDeviceAsync(SmartSensorDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            if (device == null || BLEService == null)
            {
                return false;
            }

            IsCancelledConnectToDeviceAsync = false;
            connectCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            var token = connectCancellationTokenSource.Token;
            connectingSensor = device;

            try
            {
                // A link left from an earlier connection is dropped first.
                if (device.Device != null)
                {
                    device.Disconnect();
                }

                // A sensor found by its MAC address (a QR code) may come before any scan set up
                // the adapter, as ScanAsync does.
                if (!BLEService.IsBluetoothInitialized)
                {
                    BLEService.InitializeBluetooth();
                }

                var bleDevice = BLEService.GetDeviceFromIdentity(device.UUID ?? device.MacAddress);
                if (bleDevice == null)
                {
                    return false;
                }

                device.Device = bleDevice;
                bleDevice.SetDeviceState(DeviceState.Connecting);

                bool connected = await BLEService.ConnectDeviceAsync(bleDevice, connectParameters, token);
                if (connected)
                {
                    connected = await bleDevice.LoadServicesAsync(token);
                }

                if (!connected || token.IsCancellationRequested)
                {
                    IsCancelledConnectToDeviceAsync = token.IsCancellationRequested;
                    if (!IsCancelledConnectToDeviceAsync)
                    {
                        bleDevice.SetDeviceState(DeviceState.ConnectionFailed);
                    }
                    device.Disconnect();
                    return false;
                }

                CurrentSensor = device;
                await device.OnConnectedAsync();
                return true;
            }
            catch (Exception ex)
            {
                IsCancelledConnectToDeviceAsync = token.IsCancellationRequested;
                if (ex is OperationCanceledException)
                {
                    Logger.Message(ex.Message);
                }
                else
                {
                    Logger.Debug(ex);
                }
                device.Disconnect();
                return false;
            }
            finally
            {
                connectingSensor = null;
            }
        }

        /// <summary>
        /// Stops a connection attempt in progress and drops the current sensor's link.
        /// </summary>
        public void CancelConnectSensor()
        {
            IsCancelledConnectToDeviceAsync = true;
            connectCancellationTokenSource?.Cancel();
            connectingSensor?.Disconnect();
            CurrentSensor?.Disconnect();
        }

        #endregion Connecting
    }
}
