// Stand-in for Mono.Android's Android.Bluetooth: the headless device's Bluetooth LE radio. It is
// on and works with the devices of ble_devices.json in the data folder (SimulatedDevices.cs): scans
// hear the ones in range, and a GATT connection to one of them connects, discovers its services and
// reads, writes and notifies its characteristics, each answer coming later on a binder thread as on
// Android. A device that is not in range does not answer: the attempt fails as on Android (status 133
// after the 30 s timeout).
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

        internal BluetoothAdapter() { }

        public State State { get; private set; } = State.On;

        public bool IsEnabled => State == State.On;

        // Null while the radio is off, as on Android.
        public BluetoothLeScanner BluetoothLeScanner => IsEnabled ? scanner : null;

        // Turning the radio on is announced with STATE_CHANGED broadcasts.
        public bool Enable()
        {
            if (State != State.Off) return State == State.On || State == State.TurningOn;
            // Both broadcasts go out before Enable returns, while Android changes the state later
            // and asynchronously.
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
            SimulatedRadio.Listen(callback, d => serviceUuids == null || serviceUuids.Length == 0 || serviceUuids.Any(d.Advertises),
                (device, rssi, record) => callback.OnLeScan(device, rssi, record));
            return true;
        }

        public void StopLeScan(ILeScanCallback callback)
        {
            SimulatedRadio.Stop(callback);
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

        // The name the device advertises.
        public string Name => SimulatedRadio.Find(Address)?.Name;

        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback)
            => ConnectGatt(context, autoConnect, callback, BluetoothTransport.Auto);

        /// <summary>
        /// transport is ignored here, while Android uses it to choose between an LE and a classic
        /// link.
        /// </summary>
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
        readonly object gate = new object();
        List<BluetoothGattService> services = new List<BluetoothGattService>();
        readonly HashSet<BluetoothGattCharacteristic> notifying = new HashSet<BluetoothGattCharacteristic>();
        Task answers = Task.CompletedTask;
        CancellationTokenSource attempt;
        SimulatedDevice connected;
        Timer notifications;
        bool closed;

        internal BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback)
        {
            Device = device;
            this.callback = callback;
        }

        public BluetoothDevice Device { get; }

        public IList<BluetoothGattService> Services => services.ToList();

        // A device in range answers at once; otherwise the attempt ends after the timeout in a
        // failed, disconnected state.
        internal void Connect(TimeSpan timeout)
        {
            attempt?.Cancel();
            var cts = attempt = new CancellationTokenSource();
            var device = SimulatedRadio.Find(Device.Address);
            if (device != null && device.InRange)
            {
                Answer(() =>
                {
                    if (cts.IsCancellationRequested) return;
                    device.OnConnected();
                    connected = device;
                    callback?.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Connected);
                });
                return;
            }
            // A device that is out of range with no timeout leaves the attempt ended silently, and
            // nothing connects it later, while Android's autoConnect keeps waiting and connects
            // when the device appears.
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

        // Drops the link or stops a pending attempt; the callback hears of the disconnection.
        public void Disconnect()
        {
            if (closed || attempt == null) return;
            attempt.Cancel();
            attempt = null;
            StopNotifications();
            Answer(() =>
            {
                connected = null;
                callback?.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected);
            });
        }

        public void Close()
        {
            closed = true;
            attempt?.Cancel();
            attempt = null;
            connected = null;
            StopNotifications();
        }

        public bool DiscoverServices()
        {
            var device = connected;
            if (closed || device == null) return false;
            Answer(() =>
            {
                services = device.CreateServices();
                callback?.OnServicesDiscovered(this, GattStatus.Success);
            });
            return true;
        }

        public BluetoothGattService GetService(UUID uuid) => services.FirstOrDefault(s => Equals(s.Uuid, uuid));

        public bool ReadCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            var device = connected;
            // Android returns false while another GATT request is still pending, but here any
            // number of requests are queued and answered in turn.
            if (closed || device == null || characteristic == null || !characteristic.Properties.HasFlag(GattProperty.Read)) return false;
            Answer(() =>
            {
                var status = device.Read(characteristic.Uuid, out var value);
                if (status == GattStatus.Success) characteristic.SetValue(value);
                callback?.OnCharacteristicRead(this, characteristic, status);
            });
            return true;
        }

        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            var device = connected;
            if (closed || device == null || characteristic == null
                || (characteristic.Properties & (GattProperty.Write | GattProperty.WriteNoResponse)) == 0) return false;
            var value = characteristic.GetValue();
            Answer(() => callback?.OnCharacteristicWrite(this, characteristic, device.Write(characteristic.Uuid, value)));
            return true;
        }

        // Only the phone's side: whether notifications of this characteristic reach the callback.
        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable)
        {
            if (closed || connected == null || characteristic == null
                || (characteristic.Properties & (GattProperty.Notify | GattProperty.Indicate)) == 0) return false;
            // enable is ignored: notifications reach the callback once the descriptor turns them
            // on, even if this was never called or was called with false, while Android delivers
            // them only after it has been enabled.
            return true;
        }

        // The device's side: the client configuration descriptor turns its notifications on or off.
        // A notifying characteristic sends its value at once and then every second.
        public bool WriteDescriptor(BluetoothGattDescriptor descriptor)
        {
            var device = connected;
            if (closed || device == null || descriptor?.Characteristic == null) return false;
            var value = descriptor.GetValue();
            Answer(() =>
            {
                var characteristic = descriptor.Characteristic;
                var on = Equals(descriptor.Uuid, SimulatedDevice.ClientConfiguration) && value != null && value.Length > 0 && value[0] != 0;
                lock (gate)
                {
                    if (on) notifying.Add(characteristic); else notifying.Remove(characteristic);
                    if (on && notifications == null) notifications = new Timer(_ => Answer(Notify), null, 1000, 1000);
                }
                callback?.OnDescriptorWrite(this, descriptor, GattStatus.Success);
                if (on) Notify();
            });
            return true;
        }

        /// <summary>
        /// This always returns false and OnMtuChanged is never called, while Android sends the
        /// request and reports the result through OnMtuChanged.
        /// </summary>
        public bool RequestMtu(int mtu) => false;

        void Notify()
        {
            var device = connected;
            if (device == null) return;
            List<BluetoothGattCharacteristic> list;
            lock (gate) list = notifying.ToList();
            foreach (var characteristic in list)
            {
                // A device with nothing to send sends nothing.
                var value = device.Live(characteristic.Uuid);
                if (value == null) continue;
                characteristic.SetValue(value);
                callback?.OnCharacteristicChanged(this, characteristic);
            }
        }

        void StopNotifications()
        {
            lock (gate)
            {
                notifying.Clear();
                notifications?.Dispose();
                notifications = null;
            }
        }

        // The device's answers, one after another in the order asked, after the request has
        // returned; none after Close. An exception thrown by the app's callback ends the process,
        // as it does on Android.
        void Answer(Action action)
        {
            lock (gate)
                answers = answers.ContinueWith(_ =>
                {
                    if (closed) return;
                    try { action(); }
                    catch (Exception e)
                    {
                        var error = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e);
                        new Thread(() => error.Throw()).Start();
                    }
                }, TaskScheduler.Default);
        }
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
