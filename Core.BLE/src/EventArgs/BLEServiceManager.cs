using System;

namespace Core.BLE.EventArgs
{
    /// <summary>
    /// Scanning is 4, not 3, so the values read like bit flags even though the enum is not marked
    /// with the Flags attribute.
    /// </summary>
    public enum BLEServiceManagerState
    {
        Unknown = 0,
        Inited = 1,
        ReadyToScan = 2,
        Scanning = 4
    }
    /// <summary>
    /// Explicit 0 and 1 values keep the numbers stable for any stored or compared values.
    /// </summary>
    public enum BluetoothAvailability
    {
        BluetoothDisabled = 0,
        BluetoothEnabled = 1,
        // The Android head's names for the same two values.
        Unpowered = BluetoothDisabled,
        Powered = BluetoothEnabled
    }

    /// <summary>
    /// Device discovery information
    /// </summary>
    public struct DeviceDiscoveryInformation
    {
        /// <summary>
        /// A name of device
        /// </summary>
        public string DeviceName; 
        /// <summary>
        /// A RSSI - signal strength
        /// </summary>
        public int? RSSI;
        /// <summary>
        /// Mac address
        /// </summary>
        public string MacAddress;
        /// <summary>
        /// UUID
        /// </summary>
        public string UUID;
        /// <summary>
        /// Service UUID
        /// </summary>
        public string ServiceUUID;
    }
}
