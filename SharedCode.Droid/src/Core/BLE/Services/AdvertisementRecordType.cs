namespace Core.BLE.Services
{
    /// <summary>
    /// Types of the length-type-data structures of an advertisement (the Bluetooth GAP
    /// advertising data types).
    /// </summary>
    public enum AdvertisementRecordType
    {
        IncompleteUuids128Bit = 0x06,
        CompleteUuid128Bit = 0x07,
        ShortLocalName = 0x08,
        CompleteLocalName = 0x09,
        TxPowerLevel = 0x0A,
        ServiceData16Bit = 0x16,
        ManufacturerSpecificData = 0xFF
    }
}
