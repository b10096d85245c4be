/*
 * Declares a manager that receives an IBLEDevice through SetUp or SetDevice, then scans for,
 * connects to, disconnects from and downloads logs from sensors. It reports each discovery as a
 * raw byte array and exposes its own DeviceState.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.BLE.Enum;
using Core.BLE.Services;

namespace Core.BLE
{
    public interface BoosterManagerInterface
    {
        Task<bool> SetUp(IBLEDevice device);
        Task ScanSensor();
        Task<bool> StopScanningForSensors(CancellationToken cancellationToken = default);
        event EventHandler<byte[]> DeviceDiscovered;
        DeviceState BoosterState { get; }
        Task<bool> ConnectSensor(string macAddress, CancellationToken token);
        Task<bool> DisconnectSensor(CancellationToken token);
        Task<bool> DownloadSensorData(int previousLogCount, CancellationToken token,
            System.Collections.Generic.Dictionary<string, string> characteristics);
        Task ReadLiveTemperature();
        Task SubscribeDiscoveredDevices();
        Task UnsubscribeDiscoveredDevices();
        Task UnsubscribeToLiveTemperatures();
        Task SetDevice(IBLEDevice device);
        void Disconnect();
    }
}
