/*
 * Bridges Android's GATT callbacks for one BLEDevice into .NET events and BLEServiceManager
 * notifications. Android calls the overrides, and each one forwards to the base first; most then
 * raise an event wrapping the characteristic, descriptor or profile state, and write statuses are
 * turned into an Exception. Connection changes also update the service manager: a disconnect
 * closes the GATT objects and reports the loss, while a Connected state with a failing status is
 * reported as a failed connection. The device and service manager are fixed at construction and
 * used by every callback.
 */
using System;
using Android.Bluetooth;
using Android.Runtime;
using Core.BLE.EventArgs.Droid;
using Core.Utility;
using Core.Utility.Extentions;

namespace Core.BLE.Services.Droid {
    public partial class GattCallback : BluetoothGattCallback, IGattCallback {
        private readonly BLEServiceManager _bleService;
        private readonly BLEDevice _device;

        /// <summary>
        /// Each event starts with an empty delegate, so raising it never finds null, even when
        /// there are no subscribers.
        /// </summary>
        public event EventHandler<ServicesDiscoveredCallbackEventArgs> ServicesDiscovered = delegate {

        };

        public event EventHandler<CharacteristicReadCallbackEventArgs> CharacteristicValueUpdated = delegate {

        };

        public event EventHandler<CharacteristicReadCallbackEventArgs> CharacteristicValueRead = delegate {

        };

        public event EventHandler<CharacteristicWriteCallbackEventArgs> CharacteristicValueWritten = delegate {

        };

        public event EventHandler<DescriptorWriteCallBackEventArgs> DescriptorValueWritten = delegate {

        };

        public event EventHandler ConnectionInterrupted = delegate {

        };

        public event EventHandler<DeviceConnectionProfileStateChangedEventArgs> ConnectionStateChanged = delegate {

        };

        public GattCallback(BLEDevice device, BLEServiceManager serviceManager) {
            _device = device;
            _bleService = serviceManager;
        }

        public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState) {
            base.OnConnectionStateChange(gatt, status, newState);

            Logger.Message($"OnConnectionStateChange: GattStatus: {status}");
            switch (newState) {
                case ProfileState.Disconnected:
                    // The GATT objects are closed first, then the disconnect is reported to the
                    // service manager and ConnectionInterrupted is raised. ConnectionStateChanged
                    // still fires after the switch, so a disconnect raises both events.
                    CloseGattInstances(gatt);
                    Logger.Message("Disconnected '" + _device.Name + "' by lost connection");
                    _bleService.OnDeviceDisconnected(_device);
                    ConnectionInterrupted?.Invoke(this, System.EventArgs.Empty);
                    break;
                case ProfileState.Connecting:
                    Logger.Message("Connecting");
                    break;
                case ProfileState.Connected:
                    Logger.Message("Connected");
                    // A Connected state that arrives with a non-success status is treated as a
                    // failed connection: it is reported to the service manager and the GATT
                    // objects are closed instead of the device being marked connected.
                    if (status != GattStatus.Success) {
                        Logger.Debug($"Error while connecting '{_device.Name}'. GattStatus: {status}. ");
                        _bleService.OnConnectionFailed(_device, $"GattCallback error: {status}");
                        CloseGattInstances(gatt);
                    } else {
                        _bleService.OnDeviceConnected(_device);
                    }
                    break;
                case ProfileState.Disconnecting:
                    Logger.Message("Disconnecting");
                    break;
            }

            // Raised for every state, including Connecting and Disconnecting, which otherwise only
            // log.
            ConnectionStateChanged.Invoke(this, new DeviceConnectionProfileStateChangedEventArgs { ProfileState = newState });
        }

        private void CloseGattInstances(BluetoothGatt gatt) {
            // The callback's gatt is closed here only when it differs from the device's stored
            // GattServer; the device's CloseGatt runs in both cases.
            if (gatt != _device.GattServer) {
                gatt.Close();
            }

            _device.CloseGatt();
        }

        public override void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor,
                                               [GeneratedEnum] GattStatus status) {
            base.OnDescriptorWrite(gatt, descriptor, status);
            // The status reaches subscribers as an Exception built by GetExceptionFromGattStatus,
            // not as a raw status code.
            DescriptorValueWritten?.Invoke(this,
                                           new DescriptorWriteCallBackEventArgs {
                                                                                    Descriptor = descriptor,
                                                                                    Exception = GetExceptionFromGattStatus(status)
            });
        }

        public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status) {
            base.OnServicesDiscovered(gatt, status);
            // The status is only logged. The event carries no data, so subscribers are not told
            // whether discovery failed.
            Logger.Message("OnServicesDiscovered: {0}", status.ToString());
            ServicesDiscovered?.Invoke(this, new ServicesDiscoveredCallbackEventArgs());
        }

        public override void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) {
            base.OnCharacteristicRead(gatt, characteristic, status);
            // The value is logged as hex. The read status is only logged, because the event args
            // carry just the characteristic.
            Logger.Message("OnCharacteristicRead: value {0}; status {1}", BytesValue.ToHexString(characteristic.GetValue()), status);
            CharacteristicValueRead?.Invoke(this, new CharacteristicReadCallbackEventArgs { Characteristic = characteristic });
        }

        /// <summary>
        /// Fires for notifications and indications. It shares the read args type with
        /// CharacteristicValueRead but uses its own event, so subscribers tell the two apart by
        /// which event fired.
        /// </summary>
        public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic) {
            base.OnCharacteristicChanged(gatt, characteristic);
            CharacteristicValueUpdated?.Invoke(this,
                                               new CharacteristicReadCallbackEventArgs {
                                                                                           Characteristic =
                                                                                               characteristic
            });
        }

        public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) {
            base.OnCharacteristicWrite(gatt, characteristic, status);
            CharacteristicValueWritten?.Invoke(this,
                                               new CharacteristicWriteCallbackEventArgs {
                                                                                            Characteristic
                                                                                                = characteristic,
                                                                                            Exception =
                                                                                                GetExceptionFromGattStatus(
                                                                                                                           status)
            });
        }

        public override void OnReliableWriteCompleted(BluetoothGatt gatt, GattStatus status) {
            // Only forwards to the base; no event is raised when a reliable write completes.
            base.OnReliableWriteCompleted(gatt, status);
        }
    }
}
