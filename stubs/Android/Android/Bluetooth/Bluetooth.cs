// Stand-in for Mono.Android's Android.Bluetooth: the headless device's Bluetooth LE radio. It is
// on and works, but no device is in range yet: scans find nothing and a connection attempt fails
// as it does on Android when the device does not answer (status 133 after the 30 s timeout).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.Bluetooth.LE;
using Android.Content;
using Java.Util;

namespace Android.Bluetooth
{
    public enum State
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3,
        Off = 10,
        TurningOn = 11,
        On = 12,
        TurningOff = 13,
    }

    public enum ProfileState
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3,
    }

    public enum GattStatus
    {
        Success = 0,
        ReadNotPermitted = 2,
        WriteNotPermitted = 3,
        InsufficientAuthentication = 5,
        RequestNotSupported = 6,
        InvalidOffset = 7,
        InvalidAttributeLength = 13,
        InsufficientEncryption = 15,
        ConnectionCongested = 143,
        Failure = 257,
    }

    public enum GattWriteType
    {
        NoResponse = 1,
        Default = 2,
        Signed = 4,
    }

    [Flags]
    public enum GattProperty
    {
        Broadcast = 1,
        Read = 2,
        WriteNoResponse = 4,
        Write = 8,
        Notify = 16,
        Indicate = 32,
        SignedWrite = 64,
        ExtendedProps = 128,
    }

    public enum BluetoothTransport
    {
        Auto = 0,
        Bredr = 1,
        Le = 2,
    }

    public class BluetoothManager : Java.Lang.Object
    {
        public BluetoothAdapter Adapter { get; } = new BluetoothAdapter();
    }

    public class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
        public const string ExtraState = "android.bluetooth.adapter.extra.STATE";

        static readonly Regex address = new Regex("^[0-9A-F]{2}(:[0-9A-F]{2}){5}$");

        readonly BluetoothLeScanner scanner = new BluetoothLeScanner();
        readonly List<ILeScanCallback> leScans = new List<ILeScanCallback>();

        internal BluetoothAdapter() { }

        public State State { get; private set; } = State.On;

        public bool IsEnabled => State == State.On;

        // Null while the radio is off, as on Android.
        public BluetoothLeScanner BluetoothLeScanner => IsEnabled ? scanner : null;

        // Turning the radio on is announced with STATE_CHANGED broadcasts.
        public bool Enable()
        {
            if (State != State.Off) return State == State.On || State == State.TurningOn;
            SetState(State.TurningOn);
            SetState(State.On);
            return true;
        }

        void SetState(State state)
        {
            State = state;
            Android.App.Application.Context.SendBroadcast(new Intent(ActionStateChanged).PutExtra(ExtraState, (int)state));
        }

        // Upper-case "00:11:22:AA:BB:CC" only, as Android checks it.
        public BluetoothDevice GetRemoteDevice(string address)
        {
            if (address == null || !BluetoothAdapter.address.IsMatch(address))
                throw new Java.Lang.IllegalArgumentException(address + " is not a valid Bluetooth address");
            return new BluetoothDevice(address);
        }

        public bool StartLeScan(ILeScanCallback callback) => StartLeScan(null, callback);

        public bool StartLeScan(UUID[] serviceUuids, ILeScanCallback callback)
        {
            if (!IsEnabled) return false;
            lock (leScans) if (!leScans.Contains(callback)) leScans.Add(callback);
            return true;
        }

        public void StopLeScan(ILeScanCallback callback)
        {
            lock (leScans) leScans.Remove(callback);
        }

        public interface ILeScanCallback
        {
            void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord);
        }
    }

    public class BluetoothDevice : Java.Lang.Object
    {
        // How long Android waits for a device to answer a direct connection.
        static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(30);

        internal BluetoothDevice(string address)
        {
            Address = address;
        }

        public string Address { get; }

        // Only a device that has advertised has a known name.
        public string Name => null;

        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback)
            => ConnectGatt(context, autoConnect, callback, BluetoothTransport.Auto);

        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback, BluetoothTransport transport)
        {
            var gatt = new BluetoothGatt(this, callback);
            gatt.Connect(autoConnect ? Timeout.InfiniteTimeSpan : ConnectTimeout);
            return gatt;
        }

        public override bool Equals(object obj) => obj is BluetoothDevice other && other.Address == Address;

        public override int GetHashCode() => Address.GetHashCode();

        public override string ToString() => Address;
    }

    public class BluetoothGatt : Java.Lang.Object
    {
        // Android's status when a connection attempt gets no answer (GATT_ERROR).
        const GattStatus GattError = (GattStatus)133;

        readonly BluetoothGattCallback callback;
        readonly List<BluetoothGattService> services = new List<BluetoothGattService>();
        CancellationTokenSource attempt;
        bool closed;

        internal BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback)
        {
            Device = device;
            this.callback = callback;
        }

        public BluetoothDevice Device { get; }

        public IList<BluetoothGattService> Services => services.ToList();

        // No device answers yet, so an attempt ends in a failed, disconnected state.
        internal void Connect(TimeSpan timeout)
        {
            attempt?.Cancel();
            var cts = attempt = new CancellationTokenSource();
            if (timeout == Timeout.InfiniteTimeSpan) return;
            Task.Delay(timeout, cts.Token).ContinueWith(t =>
            {
                if (!t.IsCanceled && !closed) callback?.OnConnectionStateChange(this, GattError, ProfileState.Disconnected);
            }, TaskScheduler.Default);
        }

        public bool Connect()
        {
            if (closed) return false;
            Connect(Timeout.InfiniteTimeSpan);
            return true;
        }

        // Stops a pending attempt; the callback hears of the disconnection.
        public void Disconnect()
        {
            if (closed || attempt == null) return;
            attempt.Cancel();
            attempt = null;
            Task.Run(() => callback?.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected));
        }

        public void Close()
        {
            closed = true;
            attempt?.Cancel();
            attempt = null;
        }

        // Every GATT operation needs a connection, which no device gives yet.
        public bool DiscoverServices() => false;

        public BluetoothGattService GetService(UUID uuid) => services.FirstOrDefault(s => Equals(s.Uuid, uuid));

        public bool ReadCharacteristic(BluetoothGattCharacteristic characteristic) => false;

        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic) => false;

        public bool WriteDescriptor(BluetoothGattDescriptor descriptor) => false;

        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable) => false;

        public bool RequestMtu(int mtu) => false;
    }

    public abstract class BluetoothGattCallback : Java.Lang.Object
    {
        public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState) { }
        public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status) { }
        public virtual void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) { }
        public virtual void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) { }
        public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic) { }
        public virtual void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status) { }
        public virtual void OnReliableWriteCompleted(BluetoothGatt gatt, GattStatus status) { }
        public virtual void OnMtuChanged(BluetoothGatt gatt, int mtu, GattStatus status) { }
    }

    public class BluetoothGattService : Java.Lang.Object
    {
        readonly List<BluetoothGattCharacteristic> characteristics = new List<BluetoothGattCharacteristic>();

        public BluetoothGattService(UUID uuid)
        {
            Uuid = uuid;
        }

        public UUID Uuid { get; }

        public IList<BluetoothGattCharacteristic> Characteristics => characteristics.ToList();

        public bool AddCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            characteristics.Add(characteristic);
            characteristic.Service = this;
            return true;
        }

        public BluetoothGattCharacteristic GetCharacteristic(UUID uuid) => characteristics.FirstOrDefault(c => Equals(c.Uuid, uuid));
    }

    public class BluetoothGattCharacteristic : Java.Lang.Object
    {
        readonly List<BluetoothGattDescriptor> descriptors = new List<BluetoothGattDescriptor>();
        byte[] value;

        public BluetoothGattCharacteristic(UUID uuid, GattProperty properties)
        {
            Uuid = uuid;
            Properties = properties;
            WriteType = properties.HasFlag(GattProperty.WriteNoResponse) ? GattWriteType.NoResponse : GattWriteType.Default;
        }

        public UUID Uuid { get; }

        public GattProperty Properties { get; }

        public GattWriteType WriteType { get; set; }

        public BluetoothGattService Service { get; internal set; }

        public IList<BluetoothGattDescriptor> Descriptors => descriptors.ToList();

        public byte[] GetValue() => value;

        public bool SetValue(byte[] value)
        {
            this.value = value;
            return true;
        }

        public bool AddDescriptor(BluetoothGattDescriptor descriptor)
        {
            descriptors.Add(descriptor);
            descriptor.Characteristic = this;
            return true;
        }

        public BluetoothGattDescriptor GetDescriptor(UUID uuid) => descriptors.FirstOrDefault(d => Equals(d.Uuid, uuid));
    }

    public class BluetoothGattDescriptor : Java.Lang.Object
    {
        public static readonly byte[] EnableNotificationValue = { 0x01, 0x00 };
        public static readonly byte[] EnableIndicationValue = { 0x02, 0x00 };
        public static readonly byte[] DisableNotificationValue = { 0x00, 0x00 };

        byte[] value;

        public BluetoothGattDescriptor(UUID uuid)
        {
            Uuid = uuid;
        }

        public UUID Uuid { get; }

        public BluetoothGattCharacteristic Characteristic { get; internal set; }

        public byte[] GetValue() => value;

        public bool SetValue(byte[] value)
        {
            this.value = value;
            return true;
        }
    }
}
