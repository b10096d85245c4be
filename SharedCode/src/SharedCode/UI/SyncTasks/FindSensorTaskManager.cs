/*
 * Looks for one BLE sensor by MAC address and reports it through DeviceFound. The constructor
 * creates a GTBLEManager and subscribes to its discovery and service-state events, and ScanSensor
 * records the target address before starting a scan. When a discovered device matches, it is
 * stored in Device and scanning is stopped. When the service then reports the Discovered state,
 * both handlers are detached and DeviceFound is raised with the stored device.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Core.BLE;
using Core.BLE.EventArgs;
using Core.BLE.Models;
using Core.BLE.Services;
using Core.Utility;
using Core.UI.SyncTasks;
using Core.Utility.Exceptions;

namespace SharedCode.UI.SyncTasks
{
    public class FindSensorTaskManager
    {
        private GTBLEManager gtBLEManagerInstance;

        private string MacAddress { get; set; }

        private SmartSensorDevice Device { get; set; }

        public event EventHandler<SmartSensorDevice> DeviceFound;

        public FindSensorTaskManager()
        {
            gtBLEManagerInstance = null;
            gtBLEManagerInstance = new GTBLEManager();
            gtBLEManagerInstance.DeviceDiscovered += this.OnBLEDeviceDiscovered;
            gtBLEManagerInstance.BLEService.BLEServiceStateChanged += this.OnBLEServiceStateChanged;
        }

        public async Task ScanSensor(string macAddress, int timeOut = 0)
        {
            MacAddress = macAddress;

            // ScanSensor(mac) passes 2000000 and ScanSensor(mac, 5000) passes 5000; any timeOut of
            // zero or below gets 2000000.
            if (timeOut > 0)
            {
                await BLEScanningTaskManager.StartScanningAsync(timeOut, ScanningType.NotVerification, AppType.SmartRock);
            }
            else
            {
                await BLEScanningTaskManager.StartScanningAsync(2000000, ScanningType.NotVerification, AppType.SmartRock);
            }
        }

        /// <summary>
        /// Occurs when BLE manager state is changed.
        /// </summary>
        public void OnBLEServiceStateChanged(object sender, BLEServiceStateChangedEventArgs e)
        {
            switch (e.BLEServiceState)
            {
                case BLEServiceState.Idle:
                    break;

                case BLEServiceState.Discovered:
                    // The handlers are detached before DeviceFound is raised so no further events
                    // reach this instance, and nothing here reattaches them. Device is null if no
                    // address matched or if the match was not a SmartSensorDevice.
                    StopEventBLEHandlers();
                    DeviceFound?.Invoke(this, Device);

                    break;

                case BLEServiceState.Disabled:
                    break;
            }
        }

        /// <summary>
        /// Occurs when BLE manager find a device.
        /// </summary>
        public void OnBLEDeviceDiscovered(object sender, DevicesDiscoveredEventArgs e)
        {
            var devices = e.DiscoveredDevices;
            if (devices != null && devices.Count > 0)
            {
                var ssd = devices.Values?.ToList();
                foreach (var device in ssd)
                {
                    // This is an exact string comparison and the loop has no break, so with
                    // several matches the last one is kept.
                    if (device.MacAddress == MacAddress)
                    {
                        Device = device as SmartSensorDevice;
                        gtBLEManagerInstance.StopScanning();
                    }
                }
            }
        }

        public void StopEventBLEHandlers()
        {
            gtBLEManagerInstance.DeviceDiscovered -= this.OnBLEDeviceDiscovered;
            gtBLEManagerInstance.BLEService.BLEServiceStateChanged -= this.OnBLEServiceStateChanged;
        }
    }
}
