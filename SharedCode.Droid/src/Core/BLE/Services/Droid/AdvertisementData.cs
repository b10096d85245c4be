/*
 * Wraps raw scan-record bytes and parses them only once, on the first read of either property.
 */
using System;
using Android.Bluetooth.LE;

namespace Core.BLE.Services.Droid
{
    public class AdvertisementData : IAdvertisementData
    {
        readonly Lazy<InternalScanRecord> lazyParse;

        public AdvertisementData(byte[] scanRecord)
        {
            lazyParse = new Lazy<InternalScanRecord>(() => InternalScanRecord.Parse(scanRecord));
        }

        public byte[] ManufacturerData => lazyParse.Value.ManufacturerData;

        public byte[] ServiceUuids => lazyParse.Value.ServiceUuids;
    }
}
