/*
 * Gives BLE services a shared way to hand out characteristics. Each lookup first awaits the
 * subclass's LoadCharacteristicsAsync, which fills the characteristics dictionary, and then reads
 * from that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Core.BLE.Services
{
    public abstract class BLEServiceBase : IBLEService
    {
        public abstract Guid Id { get; }

        public abstract bool IsPrimary { get; }

        public abstract void Dispose();

        /// <summary>
        /// Keyed by characteristic ID. A subclass fills it in LoadCharacteristicsAsync, and both
        /// lookups read only this map.
        /// </summary>
        protected Dictionary<Guid, IBLECharacteristic> characteristics = new ();

        protected BLEServiceBase(IBLEDevice device)
        {
            Device = device;
        }

        public IBLEDevice Device { get; }

        public async Task<IList<IBLECharacteristic>> GetCharacteristicsAsync(CancellationToken cancellationToken = default)
        {
            await LoadCharacteristicsAsync();

            // Returns a new list, so later changes to the dictionary do not alter a list already
            // handed out.
            return characteristics.Values.ToList();
        }

        public async Task<IBLECharacteristic> GetCharacteristicAsync(Guid id, CancellationToken cancellationToken = default)
        {
            Core.Utility.Logger.Message($"id: {id}");

            await LoadCharacteristicsAsync();

            if (characteristics.TryGetValue(id, out var c))
                return c;

            // An ID not present after loading yields null rather than an exception.
            return null;
        }

        protected abstract Task<bool> LoadCharacteristicsAsync();
    }
}
