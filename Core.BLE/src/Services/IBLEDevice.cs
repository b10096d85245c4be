using System;
using System.Threading;
using System.Threading.Tasks;
using Core.BLE.Enum;
using Core.Utility.Extentions;
using Core.BLE.EventArgs;
using Core.BLE.Services.Mock;

namespace Core.BLE.Services
{
    /// <summary>
    /// Wraps one platform device; disposing it should release its native connection and its token
    /// source.
    /// </summary>
    public interface IBLEDevice : IDisposable, ICancellationMaster
    {
        Guid Id { get; }
        string Name { get; }
        /// <summary>
        /// Platform object behind this wrapper, typed as object so this shared project stays free
        /// of platform references.
        /// </summary>
        object NativeDevice { get; }

        DeviceState DeviceState { get; }

        /// <summary>
        /// Setting the state is expected to raise DeviceStateChanged for listeners.
        /// </summary>
        void SetDeviceState(DeviceState state);

        event EventHandler<DeviceStateChangedEventArgs> DeviceStateChanged;

        /// <summary>
        /// Default parameters and an empty token mean the connection attempt can't be cancelled
        /// from outside.
        /// </summary>
        Task<bool> Connect(ConnectParameters connectParameters = default, CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// Synchronous; callers can't await the link actually dropping.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Load device services asynchronous
        /// </summary>
        /// <param name="cancellationToken">cancelatio token</param>
        /// <returns></returns>

        Task<bool> LoadServicesAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Gets string value from device characteristic
        /// </summary>
        /// <param name="serviceId">A service identity</param>
        /// <param name="characteristicId">A characteristic identity</param>
        /// <param name="cancellationToken">cancelation token</param>
        /// <returns></returns>
        Task<string> GetStringValueAsync(Guid serviceId, Guid characteristicId, CancellationToken cancellationToken);

        /// <summary>
        /// Gets int value from device characteristic
        /// </summary>
        /// <param name="serviceId">A service identity</param>
        /// <param name="characteristicId">A characteristic identity</param>
        /// <param name="cancellationToken">cancelation token</param>
        /// <returns></returns>
        Task<int> GetIntValueAsync(Guid serviceId, Guid characteristicId, CancellationToken cancellationToken);

        /// <summary>
        /// Gets byte value from device characteristic
        /// </summary>
        /// <param name="serviceId">A service identity</param>
        /// <param name="characteristicId">A characteristic identity</param>
        /// <param name="cancellationToken">cancelation token</param>
        /// <returns></returns>
        Task<byte> GetByteValueAsync(Guid serviceId, Guid characteristicId, CancellationToken cancellationToken);

        /// <summary>
        /// Gets raw data from device
        /// </summary>
        /// <param name="serviceId">A service identity</param>
        /// <param name="characteristicId">A characteristic identity</param>
        /// <param name="cancellationToken">cancelation token</param>
        /// <returns></returns>
        Task<byte[]> ReadCharacteristicAsync(Guid serviceId, Guid characteristicId, CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// Write data to device
        /// </summary>
        /// <param name="serviceId">A service identity</param>
        /// <param name="characteristicId">A characteristic identity</param>
        /// <param name="data">data</param>
        /// <param name="cancellationToken">cancelation token</param>
        /// <returns></returns>
        Task<bool> WriteCharacteristicAsync(Guid serviceId, Guid characteristicId, object data, CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// Subscribe to characteristic changed
        /// </summary>
        /// <param name="serviceId">A service identity</param>
        /// <param name="characteristicId">A characteristic identity</param>
        /// <param name="callback">subscribe callback</param>
        /// <returns></returns>
        Task SubscribeCharacteristicAsync(Guid serviceId, Guid characteristicId, Action<byte[]> callback);

        /// <summary>
        /// Unsubscribe to characteristic changed
        /// </summary>
        /// <param name="characteristicId">A characteristic identity</param>
        /// <param name="callback">subscribe callback</param>
        /// <returns></returns>
        Task UnSubscribeCharacteristicAsync(Guid characteristicId, Action<byte[]> callback);
    }
}
