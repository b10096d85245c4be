/*
 * Stands in for the platform Bluetooth manager, replacing native scanning, enabling and connecting
 * with public flags and lists that callers set directly. Discovery walks mockGTDevices and raises
 * one DeviceDiscovered event per entry, copying its name, MAC address, RSSI and UUID. Enabling or
 * disabling flips MockIsEnabled and raises the availability event, while scanning only toggles
 * MockIsScanning. Connecting and identity lookup both go through connectIBLEDevice, which must be
 * assigned before either is called.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.BLE.EventArgs;
using Core.Utility;

namespace Core.BLE.Services.Mock
{
    public class BLEServiceManagerMock : BLEServiceManagerBase
    {
        public List<IBLEDevice> mockBLEDevices;
        /// <summary>
        /// Source for both discovery methods; when it is null, discovery raises no events.
        /// </summary>
        public List<Models.LannelorDevice> mockGTDevices;
        public Models.LannelorDevice connectGTDevice;
        /// <summary>
        /// Returned for any identity by GetDeviceFromIdentity and marked connected by
        /// ConnectDeviceAsync. It must be set before either is used, or ConnectDeviceAsync throws a
        /// NullReferenceException.
        /// </summary>
        public IBLEDevice connectIBLEDevice;

        #region Device Scanning

        public void resetService()
        {
        }

        /// <summary>
        /// Raises one DeviceDiscovered event per entry in mockGTDevices, in list order. An empty or
        /// null list raises none.
        /// </summary>
        public void discoverScanDevices()

        {
            if (mockGTDevices != null)
            {
                foreach (var device in mockGTDevices)
                {
                    DeviceDiscoveryInformation discoveryInformation = new()
                    {
                        DeviceName = device.DeviceName,
                        MacAddress = device.MacAddress,
                        RSSI = device.RSSI,
                        UUID = device.UUID,
                    };

                    OnDeviceDiscovered(this, new DeviceDiscoveredEventArgs() { DeviceDiscoveryInformation = discoveryInformation });
                }
            }
        }

        /// <summary>
        /// Raises the same events as discoverScanDevices, from the same list.
        /// </summary>
        public void discoverDevices()

        {
            if (mockGTDevices != null)
            {
                foreach (var device in mockGTDevices)
                {
                    DeviceDiscoveryInformation discoveryInformation = new()
                    {
                        DeviceName = device.DeviceName,
                        MacAddress = device.MacAddress,
                        RSSI = device.RSSI,
                        UUID = device.UUID,
                    };

                    OnDeviceDiscovered(this, new DeviceDiscoveredEventArgs() { DeviceDiscoveryInformation = discoveryInformation });
                }
            }
        }

        #endregion Device Scanning

        #region Bluetooth Status and Enable/Disable

        public bool MockIsInited { get; set; } = false;

        public override bool IsBluetoothInitialized
        {
            get
            {
                return MockIsInited;
            }
        }

        /// <summary>
        /// Only sets the flag read by IsBluetoothInitialized; no event is raised.
        /// </summary>
        public override void InitializeBluetooth()
        {
            MockIsInited = true;
        }

        public bool MockIsEnabled { get; set; } = false;

        public override bool IsEnabled
        {
            get
            {
                return MockIsEnabled;
            }
        }

        /// <summary>
        /// Reports the same flag as IsEnabled.
        /// </summary>
        public override bool IsUnknown
        {
            get
            {
                return MockIsEnabled;
            }
        }

        /// <summary>
        /// The flag is set before the event is raised, so handlers reading IsEnabled already see
        /// true.
        /// </summary>
        public override void EnableBluetooth()
        {
            MockIsEnabled = true;

            OnBluetoothAvailabilityChanged(EventArgs.BluetoothAvailability.BluetoothEnabled);
        }

        /// <summary>
        /// The flag is cleared before the event is raised, so handlers reading IsEnabled see false.
        /// </summary>
        public void DisableBluetooth()
        {
            MockIsEnabled = false;

            OnBluetoothAvailabilityChanged(EventArgs.BluetoothAvailability.BluetoothDisabled);
        }

        #endregion Bluetooth Status and Enable/Disable

        #region Device Scanning

        public override bool IsScanning
        {
            get
            {
                return MockIsScanning;
            }
        }

        public bool MockIsScanning { get; set; } = false;

        /// <summary>
        /// Only marks scanning as active. Devices are reported only when discoverScanDevices or
        /// discoverDevices is called.
        /// </summary>
        public override void ScanNative()
        {
            MockIsScanning = true;
        }

        protected override void PopulateNativeServiceIds()
        {
        }

        /// <summary>
        /// The timer hooks do nothing, so scanning stops only through StopNative.
        /// </summary>
        public override void SetupStopTimer()
        {
        }

        public override void CancelStopTimer()
        {
        }

        public override void StopNative()
        {
            MockIsScanning = false;
        }

        #endregion Device Scanning

        #region Connecting, Disconnecting

        /// <summary>
        /// The state change goes to connectIBLEDevice, while the event carries the passed device.
        /// The result is true whenever the call does not throw.
        /// </summary>
        public override async Task<bool> ConnectDeviceAsync(IBLEDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            connectIBLEDevice.SetDeviceState(Enum.DeviceState.Connected);
            OnDeviceConnected(this, new DeviceEventArgs() { Device = device });

            return true;
        }

        #endregion Connecting, Disconnecting

        #region Querry Devices

        /// <summary>
        /// The identity argument is ignored.
        /// </summary>
        public override IBLEDevice GetDeviceFromIdentity(string identity)
        {
            return connectIBLEDevice;
        }

        #endregion Querry Devices
    }
}
