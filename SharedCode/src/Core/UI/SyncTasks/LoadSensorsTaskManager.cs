using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.BLE;
using Core.BLE.EventArgs;
using Core.BLE.Models;
using Core.Utility;
using Core.Utility.Properties;
using SharedCode.UI.Scene.ListSensors;
using Xamarin.Forms;

namespace Core.UI.SyncTasks
{
    /// <summary>
    /// Bluetooth work of the sensor list: scans, copies the signal of every sensor heard onto its
    /// row, and reports a SmartBooster when one is heard. Each list interactor owns one.
    /// </summary>
    public class LoadSensorsTaskManager
    {
        private readonly GTBLEManager gtBLEManagerInstance;
        private ListSensorsInteractor _interactor;
        private bool _isSubscribed;

        /// <summary>
        /// Raised for every sighting of a booster that is the paired one, or of any booster while
        /// none is paired (so the list can offer pairing).
        /// </summary>
        public event EventHandler<LannelorDevice> BoosterFound;

        /// <summary>
        /// True once the paired booster was heard; the list clears it when the booster connection
        /// is lost.
        /// </summary>
        public bool IsPairedSeen { get; set; }

        public LoadSensorsTaskManager()
        {
            gtBLEManagerInstance = GTBLEManager.Instance();
        }

        /// <summary>
        /// Starts a scan with the app's scanning settings; the scan runs on after this returns.
        /// </summary>
        public async Task StartScanning()
        {
            // Every device heard is kept (nothing is excluded), so boosters are found as well as
            // the sensors of the list.
            gtBLEManagerInstance?.SetDevicesExcludedByProject(new List<string>());
            await BLEScanningTaskManager.StartScanningAsync();
        }

        public void StopScanning()
        {
            gtBLEManagerInstance?.StopScanning();
        }

        /// <summary>
        /// Feeds the signals heard to the rows of the given list. Calling it again replaces the
        /// list, so the handler is attached once.
        /// </summary>
        public void SubscribeBleEvents(ListSensorsInteractor interactor)
        {
            _interactor = interactor;
            if (_isSubscribed || gtBLEManagerInstance == null)
                return;

            gtBLEManagerInstance.DeviceDiscovered += OnBLEDeviceDiscovered;
            _isSubscribed = true;
        }

        public void UnSubscribeBleEvents()
        {
            if (_isSubscribed && gtBLEManagerInstance != null)
            {
                gtBLEManagerInstance.DeviceDiscovered -= OnBLEDeviceDiscovered;
            }
            _isSubscribed = false;
            _interactor = null;
        }

        private void OnBLEDeviceDiscovered(object sender, DevicesDiscoveredEventArgs e)
        {
            List<LannelorDevice> devices;
            try
            {
                devices = e.DiscoveredDevices?.Values.ToList();
            }
            catch (InvalidOperationException)
            {
                // The scan changed the map meanwhile; the next advertisement brings it again.
                return;
            }
            if (devices == null || devices.Count == 0)
                return;

            var interactor = _interactor;
            Device.BeginInvokeOnMainThread(() =>
            {
                UpdateRows(interactor, devices);
                ReportBoosters(devices);
            });
        }

        /// <summary>
        /// Rows and devices are matched by MAC address, whatever its letter case.
        /// </summary>
        private static void UpdateRows(ListSensorsInteractor interactor, List<LannelorDevice> devices)
        {
            var rows = interactor?.Presenter?.AllItems;
            if (rows == null)
                return;

            foreach (var row in rows.ToList())
            {
                var macAddress = row.Device?.MacAddress;
                if (string.IsNullOrEmpty(macAddress))
                    continue;

                var heard = devices.FirstOrDefault(d => string.Equals(d.MacAddress, macAddress, StringComparison.OrdinalIgnoreCase));
                if (heard == null || ReferenceEquals(heard, row.Device))
                {
                    row.NotifyRSSIUpdated();
                    continue;
                }
                row.Rssi = heard.RSSI;
                row.NotifyRSSIUpdated();
            }
        }

        private void ReportBoosters(List<LannelorDevice> devices)
        {
            var pairedMacAddress = AppProperties.Instance().BoosterMacAddress;
            foreach (var booster in devices.OfType<BoosterDevice>())
            {
                bool isPaired = !string.IsNullOrEmpty(pairedMacAddress) &&
                                string.Equals(booster.MacAddress, pairedMacAddress, StringComparison.OrdinalIgnoreCase);
                if (isPaired)
                {
                    IsPairedSeen = true;
                }
                if (isPaired || string.IsNullOrEmpty(pairedMacAddress))
                {
                    BoosterFound?.Invoke(this, booster);
                }
            }
        }
    }
}
