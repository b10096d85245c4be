// Stand-in for the Bluetooth LE devices near the headless phone: the devices that the file
// ble_devices.json of the data folder describes. A device in range advertises about once a second
// (its name, the 128-bit service UUIDs and the manufacturer data of the file) with an RSSI that moves
// around the file's value. Connected, it serves a sensor's GATT table from its fields: device
// information strings, status, logger counter and battery, live values by notification, and the
// command / data-buffer pair through which it is unlocked, asked for its interval, timer tick or
// error status, given a new interval, started, stopped, erased, and read out record by record. It
// answers only from the file and from what is written to it; changes last until the file changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using Android.OS;
using Java.Util;

namespace Android.Bluetooth
{
    internal sealed partial class SimulatedDevice
    {
        internal static readonly UUID DeviceInformationService = Uuid16(0x180A);
        internal static readonly UUID DeviceDataService = UUID.FromString("7d4e97c0-943f-11e3-9166-0002a5d5c51b");
        internal static readonly UUID DeviceStatusService = UUID.FromString("03b1e89c-0792-4d29-a60e-25a6a4eef23b");
        internal static readonly UUID CommunicationService = UUID.FromString("b0453913-6c30-4821-9940-584ac44c84e1");
        internal static readonly UUID Temperature1 = UUID.FromString("9565d10b-ed0c-447e-add7-e4fbc250860c");
        internal static readonly UUID Humidity = UUID.FromString("48a3ea9d-d0f6-4c05-ab5d-943fbe9f10b6");
        internal static readonly UUID Status = UUID.FromString("0a559d95-fc23-4158-89f9-45f305442aa8");
        internal static readonly UUID LoggerCounter = UUID.FromString("1a622937-385e-49d9-8fa2-11cc0495a6bd");
        internal static readonly UUID BatteryLevel = UUID.FromString("8388c916-0587-4c90-a206-68c5019795e3");
        internal static readonly UUID Command = UUID.FromString("00a3437c-c802-4ace-b7d5-0ad0d1e1d56d");
        internal static readonly UUID DataBuffer = UUID.FromString("073e771d-f8bf-4eed-8da0-54cc77c85f0f");
        internal static readonly UUID ClientConfiguration = Uuid16(0x2902);

        // Opcodes written to the command characteristic.
        const byte StartLogging = 0xD0, StopLogging = 0xD1, ReadLog = 0xD7, SetInterval = 0xDB, TimerTick = 0xDC,
            Unlock = 0xDD, EraseFlash = 0xDE, ReadInterval = 0xDF, ReadErrorStatus = 0xE0;

        // The device's own error answers: an opcode it does not know, a log offset it cannot start at.
        const GattStatus UnrecognizedCommand = (GattStatus)0x80, InvalidStartingLogCount = (GattStatus)0x81;

        // One read of the data buffer carries whole records, at most 20 bytes (the default ATT MTU of
        // 23 less the 3-byte header).
        const int ChunkBytes = 20;

        static readonly int[] RssiSteps = { 0, -1, 1, -2, 2, -1, 1 };

        readonly object gate = new object();
        readonly Dictionary<UUID, string> strings = new Dictionary<UUID, string>();
        readonly List<byte[]> records = new List<byte[]>();
        int advertisements;
        bool unlocked;
        byte pending;
        int? logPosition;
        byte[] buffer = new byte[0];

        public string Name { get; private set; }
        public string Address { get; private set; }
        public bool InRange { get; private set; } = true;
        int rssi = -60;
        byte[] manufacturerData;
        List<UUID> serviceUuids = new List<UUID>();
        byte status;
        int? interval, timerTick, battery;
        byte[] errorStatus, temperature, humidity;

        internal static SimulatedDevice Parse(JsonElement e)
        {
            var d = new SimulatedDevice
            {
                Name = Text(e, "name"),
                Address = Text(e, "address")?.ToUpperInvariant(),
                manufacturerData = Hex(e, "manufacturerData"),
                status = (byte)(Number(e, "status") ?? 0),
                interval = Number(e, "interval"),
                timerTick = Number(e, "timerTick"),
                battery = Number(e, "battery"),
                errorStatus = Hex(e, "errorStatus"),
                temperature = Hex(e, "temperature"),
                humidity = Hex(e, "humidity"),
            };
            d.rssi = Number(e, "rssi") ?? d.rssi;
            if (e.TryGetProperty("booster", out var booster)) d.booster = booster.GetBoolean();
            if (e.TryGetProperty("inRange", out var inRange)) d.InRange = inRange.GetBoolean();
            if (e.TryGetProperty("serviceUuids", out var uuids))
                d.serviceUuids = uuids.EnumerateArray().Select(u => UUID.FromString(u.GetString().ToLowerInvariant())).ToList();
            if (e.TryGetProperty("records", out var log))
                d.records.AddRange(log.EnumerateArray().Select(r => FromHex(r.GetString())));
            foreach (var (key, code) in new[] { ("modelNumber", 0x2A24), ("firmwareVersion", 0x2A26), ("hardwareVersion", 0x2A27), ("manufacturerName", 0x2A29) })
            {
                var text = Text(e, key);
                if (text != null) d.strings[Uuid16(code)] = text;
            }
            return d;
        }

        #region Advertising

        internal bool Advertises(UUID service) => serviceUuids.Contains(service);

        internal int NextRssi()
        {
            // The RSSI is not measured but follows a fixed cycle of offsets around the file's
            // value, so a file value of -60 gives -60, -61, -59, -62, -58, -61 and -59, and then
            // repeats. The counter is shared by every caller of this method, so any caller moves
            // every later caller along the cycle.
            lock (gate) return rssi + RssiSteps[advertisements++ % RssiSteps.Length];
        }

        // Flags, complete local name, incomplete list of 128-bit service UUIDs (lowest byte first),
        // manufacturer specific data: each as [length][type][data].
        internal byte[] Advertisement()
        {
            // Nothing cuts the record to the 31 bytes that a legacy Bluetooth LE advertisement
            // carries. A name together with 128-bit service UUIDs and manufacturer data can
            // therefore yield a longer record than a radio sends in one advertisement.
            var ad = new List<byte> { 2, 0x01, 0x06 };
            if (Name != null) Structure(ad, 0x09, Encoding.UTF8.GetBytes(Name));
            if (serviceUuids.Count > 0)
                Structure(ad, 0x06, serviceUuids.SelectMany(u => Convert.FromHexString(u.ToString().Replace("-", "")).Reverse()).ToArray());
            if (manufacturerData != null) Structure(ad, 0xFF, manufacturerData);
            return ad.ToArray();
        }

        static void Structure(List<byte> ad, byte type, byte[] data)
        {
            ad.Add((byte)(data.Length + 1));
            ad.Add(type);
            ad.AddRange(data);
        }

        #endregion

        #region GATT

        // A new connection starts locked, with no command pending.
        internal void OnConnected()
        {
            lock (gate)
            {
                unlocked = false;
                pending = 0;
                logPosition = null;
                buffer = new byte[0];
                if (booster) BoosterConnected();
            }
        }

        internal List<BluetoothGattService> CreateServices()
        {
            if (booster) return BoosterServices();
            var list = new List<BluetoothGattService>();
            if (strings.Count > 0)
                list.Add(Service(DeviceInformationService, strings.Keys.Select(u => (u, GattProperty.Read)).ToArray()));
            var data = new List<(UUID, GattProperty)>();
            if (temperature != null) data.Add((Temperature1, GattProperty.Read | GattProperty.Notify));
            if (humidity != null) data.Add((Humidity, GattProperty.Read | GattProperty.Notify));
            if (data.Count > 0) list.Add(Service(DeviceDataService, data.ToArray()));
            var state = new List<(UUID, GattProperty)> { (Status, GattProperty.Read), (LoggerCounter, GattProperty.Read) };
            if (battery != null) state.Add((BatteryLevel, GattProperty.Read));
            list.Add(Service(DeviceStatusService, state.ToArray()));
            list.Add(Service(CommunicationService, (Command, GattProperty.Write), (DataBuffer, GattProperty.Read | GattProperty.Write)));
            return list;
        }

        static BluetoothGattService Service(UUID uuid, params (UUID uuid, GattProperty properties)[] characteristics)
        {
            var service = new BluetoothGattService(uuid);
            foreach (var (id, properties) in characteristics)
            {
                var characteristic = new BluetoothGattCharacteristic(id, properties);
                if (properties.HasFlag(GattProperty.Notify)) characteristic.AddDescriptor(new BluetoothGattDescriptor(ClientConfiguration));
                service.AddCharacteristic(characteristic);
            }
            return service;
        }

        internal GattStatus Read(UUID uuid, out byte[] value)
        {
            lock (gate)
            {
                value = null;
                if (booster) value = BoosterRead(uuid);
                else if (strings.TryGetValue(uuid, out var text)) value = Encoding.UTF8.GetBytes(text);
                else if (Equals(uuid, Status)) value = new[] { status };
                else if (Equals(uuid, LoggerCounter)) value = U16(records.Sum(r => r.Length));
                else if (Equals(uuid, BatteryLevel) && battery != null) value = U16(battery.Value);
                else if (Equals(uuid, DataBuffer)) value = logPosition != null ? NextChunk() : buffer;
                else value = Live(uuid);
                return value != null ? GattStatus.Success : GattStatus.ReadNotPermitted;
            }
        }

        // The value a notifying characteristic sends.
        internal byte[] Live(UUID uuid) => booster ? BoosterLive(uuid) : Equals(uuid, Temperature1) ? temperature : Equals(uuid, Humidity) ? humidity : null;

        internal GattStatus Write(UUID uuid, byte[] value)
        {
            lock (gate)
            {
                if (value == null || value.Length == 0) return GattStatus.InvalidAttributeLength;
                if (booster) return BoosterWrite(uuid, value);
                if (Equals(uuid, Command)) return Run(value[0]);
                if (!Equals(uuid, DataBuffer)) return GattStatus.WriteNotPermitted;

                var argument = pending;
                pending = 0;
                switch (argument)
                {
                    case SetInterval:
                        if (value.Length < 2) return GattStatus.InvalidAttributeLength;
                        interval = value[0] | value[1] << 8;
                        return GattStatus.Success;
                    case ReadLog:
                        if (value.Length < 2) return GattStatus.InvalidAttributeLength;
                        // A byte offset that falls on a record boundary inside the log.
                        int offset = value[0] | value[1] << 8, at = 0, index = 0;
                        while (at < offset && index < records.Count) at += records[index++].Length;
                        if (at != offset) return InvalidStartingLogCount;
                        logPosition = index;
                        return GattStatus.Success;
                }
                buffer = value;
                return GattStatus.Success;
            }
        }

        // A command ends a log read in progress; only Unlock is taken while locked.
        GattStatus Run(byte opcode)
        {
            if (!unlocked && opcode != Unlock) return GattStatus.WriteNotPermitted;
            pending = 0;
            logPosition = null;
            switch (opcode)
            {
                case Unlock:
                    unlocked = true;
                    break;
                case ReadInterval:
                    return Reply(interval == null ? null : U16(interval.Value));
                case TimerTick:
                    return Reply(timerTick == null ? null : U16(timerTick.Value));
                case ReadErrorStatus:
                    return Reply(errorStatus);
                case SetInterval:
                    pending = opcode;
                    break;
                case ReadLog:
                    pending = opcode;
                    logPosition = 0;
                    break;
                case StartLogging:
                    status = 1;
                    break;
                case StopLogging:
                    status = 2;
                    break;
                case EraseFlash:
                    records.Clear();
                    status = 0;
                    break;
                default:
                    return UnrecognizedCommand;
            }
            return GattStatus.Success;
        }

        GattStatus Reply(byte[] reply)
        {
            if (reply == null) return UnrecognizedCommand;
            buffer = reply;
            return GattStatus.Success;
        }

        // The next whole records of the log, empty at its end.
        byte[] NextChunk()
        {
            var chunk = new List<byte>();
            while (logPosition < records.Count && (chunk.Count == 0 || chunk.Count + records[logPosition.Value].Length <= ChunkBytes))
            {
                chunk.AddRange(records[logPosition.Value]);
                logPosition++;
            }
            return chunk.ToArray();
        }

        #endregion

        static UUID Uuid16(int code) => UUID.FromString($"0000{code:x4}-0000-1000-8000-00805f9b34fb");

        static byte[] U16(int value) => new[] { (byte)value, (byte)(value >> 8) };

        static string Text(JsonElement e, string name) => e.TryGetProperty(name, out var p) && p.ValueKind == JsonValueKind.String ? p.GetString() : null;

        static int? Number(JsonElement e, string name) => e.TryGetProperty(name, out var p) && p.ValueKind == JsonValueKind.Number ? p.GetInt32() : (int?)null;

        static byte[] Hex(JsonElement e, string name) => Text(e, name) is string hex ? FromHex(hex) : null;

        // "FFFF C4:4F:33" and the like: separators are left out.
        static byte[] FromHex(string hex) => Convert.FromHexString(new string(hex.Where(Uri.IsHexDigit).ToArray()));
    }

    // The radio's view of the devices around: the file's devices, and the scans that hear them.
    internal static class SimulatedRadio
    {
        const string FileName = "ble_devices.json";
        const int AdvertisingMs = 1000;

        static readonly object gate = new object();
        static readonly Dictionary<object, (Func<SimulatedDevice, bool> accepts, Action<BluetoothDevice, int, byte[]> deliver)> scans
            = new Dictionary<object, (Func<SimulatedDevice, bool>, Action<BluetoothDevice, int, byte[]>)>();
        static Timer advertising;
        static string loadedFrom;
        static DateTime loadedStamp;
        static List<SimulatedDevice> devices = new List<SimulatedDevice>();

        // The file's devices, read again when the file changed.
        internal static List<SimulatedDevice> Devices
        {
            get
            {
                lock (gate)
                {
                    var path = Path.Combine(Runtime.DataFolder.Path, FileName);
                    var stamp = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
                    if (path == loadedFrom && stamp == loadedStamp) return devices;
                    loadedFrom = path;
                    loadedStamp = stamp;
                    devices = new List<SimulatedDevice>();
                    if (stamp == DateTime.MinValue) return devices;
                    try
                    {
                        using var json = JsonDocument.Parse(File.ReadAllText(path));
                        devices = json.RootElement.GetProperty("devices").EnumerateArray().Select(SimulatedDevice.Parse)
                            .Where(d => d.Address != null).ToList();
                    }
                    catch (Exception e) when (e is JsonException || e is FormatException || e is KeyNotFoundException || e is InvalidOperationException || e is Java.Lang.IllegalArgumentException)
                    {
                        Console.Error.WriteLine(FileName + ": " + e.Message);
                    }
                    return devices;
                }
            }
        }

        internal static SimulatedDevice Find(string address) => Devices.FirstOrDefault(d => d.Address == address);

        // Hears the devices that accept() lets through until Stop(key). Results come on the main
        // looper, as Android delivers them, and never before the caller has returned.
        internal static void Listen(object key, Func<SimulatedDevice, bool> accepts, Action<BluetoothDevice, int, byte[]> deliver)
        {
            lock (gate)
            {
                scans[key] = (accepts, deliver);
                // The first round of advertisements comes 100 ms after the first scan starts, then
                // one round every second. The timer runs until the last scan stops.
                advertising ??= new Timer(_ => Advertise(), null, 100, AdvertisingMs);
            }
        }

        internal static void Stop(object key)
        {
            lock (gate)
            {
                scans.Remove(key);
                if (scans.Count > 0) return;
                advertising?.Dispose();
                advertising = null;
            }
        }

        static void Advertise()
        {
            List<KeyValuePair<object, (Func<SimulatedDevice, bool> accepts, Action<BluetoothDevice, int, byte[]> deliver)>> listening;
            lock (gate) listening = scans.ToList();
            // The devices take turns, 50 ms apart, in the order of the file.
            var turn = 0;
            foreach (var device in Devices.Where(d => d.InRange))
            {
                var delay = 50 * turn++;
                var rssi = device.NextRssi();
                var record = device.Advertisement();
                foreach (var scan in listening.Where(s => s.Value.accepts(device)))
                {
                    void Deliver()
                    {
                        bool still;
                        lock (gate) still = scans.ContainsKey(scan.Key);
                        if (still) scan.Value.deliver(new BluetoothDevice(device.Address), rssi, record);
                    }
                    // With no main looper, the result is delivered at once on the timer's
                    // thread-pool thread, without the 50 ms spacing. On Android, by contrast,
                    // BluetoothLeScanner posts scan callbacks to the main looper.
                    if (Looper.MainLooper != null) new Handler(Looper.MainLooper).PostDelayed(Deliver, delay);
                    else Deliver();
                }
            }
        }
    }
}
