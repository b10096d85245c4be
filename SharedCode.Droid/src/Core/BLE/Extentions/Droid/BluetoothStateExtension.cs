/*
 * Maps Android's Bluetooth State to the app's BluetoothState enum. Off, On, TurningOff and
 * TurningOn map by name, and any value outside the listed cases becomes Unknown.
 */
using System;

namespace Core.BLE.Extentions.Droid {
    public static class BluetoothStateExtension {
        public static Enum.BluetoothState ToBluetoothState(this Android.Bluetooth.State state) {
            switch (state) {
                case Android.Bluetooth.State.Off:
                    return Enum.BluetoothState.Off;
                case Android.Bluetooth.State.On:
                    return Enum.BluetoothState.On;
                case Android.Bluetooth.State.TurningOff:
                    return Enum.BluetoothState.TurningOff;
                case Android.Bluetooth.State.TurningOn:
                    return Enum.BluetoothState.TurningOn;
                // All four connection states map to On, so callers cannot tell a connection phase
                // apart from a powered adapter that is idle.
                case Android.Bluetooth.State.Connected:
                    return Enum.BluetoothState.On;
                case Android.Bluetooth.State.Connecting:
                    return Enum.BluetoothState.On;
                case Android.Bluetooth.State.Disconnected:
                    return Enum.BluetoothState.On;
                case Android.Bluetooth.State.Disconnecting:
                    return Enum.BluetoothState.On;
                default:
                    return Enum.BluetoothState.Unknown;
            }
        }
    }
}
