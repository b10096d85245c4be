using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.BLE.Services
{
    /// <summary>
    /// A single GATT service discovered on a connected device.
    /// </summary>
    public interface IBLEService : IDisposable
    {
        /// <summary>
        /// Gets a service identity
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Secondary services are usually reached through a primary service rather than directly.
        /// </summary>
        bool IsPrimary { get; }

        /// <summary>
        /// Back-reference to the device that owns this service.
        /// </summary>
        IBLEDevice Device { get; }

        /// <summary>
        /// Get service charactristics asynchronous
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<IList<IBLECharacteristic>> GetCharacteristicsAsync(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets charactristic of service asynchronous
        /// </summary>
        /// <param name="id">A charactristic identity</param>
        /// <param name="cancellationToken">cancelation token</param>
        /// <returns></returns>
        Task<IBLECharacteristic> GetCharacteristicAsync(Guid id, System.Threading.CancellationToken cancellationToken = default);
    }
}
