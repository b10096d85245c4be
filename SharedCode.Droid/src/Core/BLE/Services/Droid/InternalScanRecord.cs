/*
 * Walks a raw BLE advertisement payload as a series of length-prefixed records and keeps the
 * payloads of two record types. Parse stops at the first zero length, the first zero type, or the
 * first record that would run past the end of the array, and returns whatever it has found so far.
 * Manufacturer-specific data and the incomplete 128-bit UUID list are stored as raw byte arrays;
 * every other type is dropped.
 */
using System;

namespace Core.BLE.Services.Droid {
    public class InternalScanRecord {
        public InternalScanRecord() {
        }

        /// <summary>
        /// A null scanRecord throws when its Length is read.
        /// </summary>
        public static InternalScanRecord Parse(byte[] scanRecord) {
            var record = new InternalScanRecord();
            byte[] bytes;

            // i is advanced by hand: once past the length byte, then by the record length, which
            // counts the type byte plus the payload. Example: [3, T, 0xAA, 0xBB, 0] reads length
            // 3, takes type T at index 1, copies the two payload bytes from index 2 and moves i to
            // 4, where the zero length ends the loop.
            for (var i = 0; i < scanRecord.Length;) {
                var recordLength = scanRecord[i++];
                if (recordLength == 0) {
                    break;
                }

                // Stops when the type and payload would overrun the array, so a truncated final
                // record is ignored rather than copied.
                if (i + recordLength > scanRecord.Length) {
                    break;
                }

                var type = scanRecord[i];
                if (type == 0) {
                    break;
                }

                // The payload is the record minus its type byte.
                bytes = new byte[recordLength - 1];
                Array.Copy(scanRecord, i + 1, bytes, 0, recordLength - 1);
                switch ((AdvertisementRecordType)type) {
                    case AdvertisementRecordType.ServiceData16Bit:
                        break;
                    case AdvertisementRecordType.TxPowerLevel:
                        break;
                    case AdvertisementRecordType.CompleteLocalName:
                        break;
                    case AdvertisementRecordType.ShortLocalName:
                        break;
                    case AdvertisementRecordType.ManufacturerSpecificData:
                        // A later record of the same type replaces an earlier one.
                        record.ManufacturerData = bytes;
                        break;
                    case AdvertisementRecordType.CompleteUuid128Bit:
                        break;
                    case AdvertisementRecordType.IncompleteUuids128Bit:
                        record.ServiceUuids = bytes;
                        break;
                }

                i += recordLength;
            }

            return record;
        }

        public byte[] ManufacturerData { get; private set; }

        public byte[] ServiceUuids { get; set; }
    }

    /// <summary>
    /// Pairs an advertisement record type with its payload bytes; both are set only by the
    /// constructor.
    /// </summary>
    public class AdRecord {
        public AdRecord(AdvertisementRecordType type, byte[] data) {
            Data = data;
            Type = type;
        }

        public byte[] Data { get; }

        public AdvertisementRecordType Type { get; }
    }
}
