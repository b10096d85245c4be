/*
 * Chooses how a characteristic write is sent: default, with response or without response.
 */
namespace Core.BLE.Enum
{
    public enum CharacteristicWriteType
    {
        Default,
        WithResponse,
        WithoutResponse
    }
}
