using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.BLE.Enum;
using Core.BLE.EventArgs;

namespace Core.BLE.Services
{
    /// <summary>
    /// Process-wide entry point for Bluetooth setup, scanning and connections; devices found by a
    /// scan are reported through DeviceDiscovered.
    /// </summary>
    public interface IBLEServiceManager
    {
        /// <summary>
        /// Raised once for each device found while ScanAsync is running.
        /// </summary>
        event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered;
        event EventHandler<DeviceEventArgs> DeviceConnected;
        /// <summary>
        /// Lost means a connected link dropped; ConnectionError means the connection attempt
        /// failed.
        /// </summary>
        event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        event EventHandler<DeviceErrorEventArgs> DeviceConnectionError;

        /// <summary>
        /// Initializes Bluetooth
        /// </summary>
        void InitializeBluetooth();

        /// <summary>
        /// Gets value indicating whether the Bluetooth manager is initialized
        /// </summary>
        bool IsBluetoothInitialized { get; }
        
        /// <summary>
        /// Request to enable Bluetooth on device
        /// </summary>
        void EnableBluetooth();
        
        /// <summary>
        /// Listen here to learn when the user turns Bluetooth on or off, then check IsReadyToScan
        /// before scanning.
        /// </summary>
        event EventHandler<BluetoothAvailabilityChangedEventArgs> BluetoothAvailabilityChanged;
        event EventHandler<BLEServiceStateChangedEventArgs> BLEServiceStateChanged;

        /// <summary>
        /// Gets value indicating whether Bluetooth is enabled
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Gets value indicating whether the device has Bluetooth enabled and is ready to scan
        /// </summary>
        bool IsReadyToScan { get; }

        /// <summary>
        /// Scan for devices asynchronous for given duration
        /// </summary>
        /// <param name="duration">scan durtion</param>
        /// <returns></returns>
        Task ScanAsync(int duration, ScanFilterMode filterMode, List<string> nameFilter = null, Guid[] serviceIds = null);

        /// <summary>
        /// Gets value indicating whether the device is currently scanning for ble devices
        /// </summary>
        bool IsScanning { get; }

        /// <summary>
        /// Ends a scan early, before the duration given to ScanAsync has passed.
        /// </summary>
        void StopScanning();

        /// <summary>
        /// Get device by identity
        /// </summary>
        /// <param name="identity">A device identity</param>
        /// <returns></returns>
        IBLEDevice GetDeviceFromIdentity(string identity);

        /// <summary>
        /// Connect device asynchronous
        /// </summary>
        /// <param name="device">A device object</param>
        /// <param name="connectParameters">parameters</param>
        /// <param name="cancellationToken">cancelation token</param>
        /// <returns></returns>
        Task<bool> ConnectDeviceAsync(IBLEDevice device, ConnectParameters connectParameters = default, System.Threading.CancellationToken cancellationToken = default);
    }
}
