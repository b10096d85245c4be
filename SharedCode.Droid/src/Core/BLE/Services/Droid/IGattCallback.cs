using System;
using Core.BLE.EventArgs.Droid;

namespace Core.BLE.Services.Droid
{
    /// <summary>
    /// What a device hears back from its GATT connection: service discovery, characteristic reads,
    /// writes and notified changes, descriptor writes and connection changes.
    /// </summary>
    public interface IGattCallback
    {
        event EventHandler<ServicesDiscoveredCallbackEventArgs> ServicesDiscovered;

        event EventHandler<CharacteristicReadCallbackEventArgs> CharacteristicValueUpdated;

        event EventHandler<CharacteristicReadCallbackEventArgs> CharacteristicValueRead;

        event EventHandler<CharacteristicWriteCallbackEventArgs> CharacteristicValueWritten;

        event EventHandler<DescriptorWriteCallBackEventArgs> DescriptorValueWritten;

        event EventHandler ConnectionInterrupted;

        event EventHandler<DeviceConnectionProfileStateChangedEventArgs> ConnectionStateChanged;
    }
}
