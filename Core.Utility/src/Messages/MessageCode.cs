namespace Core.Utility.Messages
{
    /// <summary>
    /// Codes of the Bluetooth scanning messages, sent as Message.Code. The numbers follow the
    /// fixed codes used elsewhere (up to 44) so they do not collide with them.
    /// </summary>
    public enum MessageCode
    {
        LocationRequired = 50,
        CantUseBluetooth = 51,
        SensorFirmwareTooOld = 52,
        SensorFirmwareTooNew = 53,
        SensorNoData = 54,
        SensorNotTag = 55,
    }

    /// <summary>
    /// Sensor check codes of the sensor list; the same numbers as the matching MessageCode names.
    /// </summary>
    public enum MessageCodeType
    {
        SensorFirmwareTooOld = MessageCode.SensorFirmwareTooOld,
        SensorFirmwareTooNew = MessageCode.SensorFirmwareTooNew,
        SensorNoData = MessageCode.SensorNoData,
    }
}
