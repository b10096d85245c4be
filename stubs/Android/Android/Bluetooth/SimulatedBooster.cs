// Stand-in for a SmartBooster (a range extender) among the devices of ble_devices.json: a device with
// "booster": true. Connected, it serves the extender's GATT table: its status (ready and disconnected,
// ready and connected, busy, or the previous action failed, whose error code the data buffer then
// holds), the command / data-buffer pair (set the radio, start and stop scanning, connect to a sensor
// by its MAC address, disconnect it, read its device-information strings), and, while scanning, a
// notification a second of a sensor it hears ("RAWMAC,RSSI": the MAC bytes reversed, as hex). The
// sensors it hears are the file's other devices in range; a connected one's command, data buffer, log
// count, status and live values are relayed through the booster's communication service.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Java.Util;

namespace Android.Bluetooth
{
    internal sealed partial class SimulatedDevice
    {
        internal static readonly UUID ExtenderStatusService = UUID.FromString("5b3153da-6a03-11ea-bc55-0242ac130003");
        internal static readonly UUID ExtenderCommunicationService = UUID.FromString("d7113de8-113d-411d-8c47-d57ce91d2596");
        internal static readonly UUID ExtenderStatus = UUID.FromString("8794d55b-9a74-46af-8061-70c696b3e56a");
        internal static readonly UUID ExtenderBattery = UUID.FromString("5b31561e-6a03-11ea-bc55-0242ac130003");
        internal static readonly UUID ExtenderCommand = UUID.FromString("11af0cfc-376d-492b-9b58-d2a9f2b828cd");
        internal static readonly UUID ExtenderBuffer = UUID.FromString("bebfb842-7a5b-405e-9ec7-8d06e14092a9");
        internal static readonly UUID DiscoveredDevices = UUID.FromString("b411ece6-a4bb-4e1a-a6b9-98c9a58d2edb");
        internal static readonly UUID SensorDataCount = UUID.FromString("7c1816c7-1a8f-437d-ab14-6ae0719ac345");
        internal static readonly UUID SensorStatus = UUID.FromString("9eafc59b-686b-44cb-b0e1-ef379229d4e1");
        internal static readonly UUID Temperature2 = UUID.FromString("aaf501f9-e4fd-453a-935d-2e8f7c5de71e");

        // Extender opcodes, and its status and error codes.
        const byte StopScan = 0xC9, StartScan = 0xCA, SetPhy = 0xCB, ReadSensorCharacteristic = 0xCD, DisconnectSensor = 0xCE, ConnectSensor = 0xCF;
        const byte ReadyDisconnected = 0x00, ReadyConnected = 0x01, ActionFailed = 0xFF;
        const byte ConnectFailed = 0xFF, CommandSendFailed = 0xFD, BadCommand = 0xF8, InvalidPhy = 0xEF, InvalidMacLength = 0xEE;

        bool booster, scanning, failed;
        int heard;
        SimulatedDevice sensor;

        internal bool IsBooster => booster;

        void BoosterConnected()
        {
            scanning = failed = false;
            sensor = null;
        }

        List<BluetoothGattService> BoosterServices()
        {
            var list = new List<BluetoothGattService>();
            if (strings.Count > 0)
                list.Add(Service(DeviceInformationService, strings.Keys.Select(u => (u, GattProperty.Read)).ToArray()));
            var state = new List<(UUID, GattProperty)> { (ExtenderStatus, GattProperty.Read) };
            if (battery != null) state.Add((ExtenderBattery, GattProperty.Read));
            list.Add(Service(ExtenderStatusService, state.ToArray()));
            list.Add(Service(ExtenderCommunicationService, (ExtenderCommand, GattProperty.Write), (ExtenderBuffer, GattProperty.Read | GattProperty.Write),
                (DiscoveredDevices, GattProperty.Notify)));
            list.Add(Service(CommunicationService, (Command, GattProperty.Write), (DataBuffer, GattProperty.Read | GattProperty.Write),
                (SensorDataCount, GattProperty.Read), (SensorStatus, GattProperty.Read),
                (Temperature1, GattProperty.Read | GattProperty.Notify), (Temperature2, GattProperty.Read | GattProperty.Notify)));
            return list;
        }

        byte[] BoosterRead(UUID uuid)
        {
            if (strings.TryGetValue(uuid, out var text)) return Encoding.UTF8.GetBytes(text);
            if (Equals(uuid, ExtenderStatus)) return new[] { failed ? ActionFailed : sensor != null ? ReadyConnected : ReadyDisconnected };
            if (Equals(uuid, ExtenderBattery)) return battery != null ? U16(battery.Value) : null;
            if (Equals(uuid, ExtenderBuffer))
            {
                // Reading the error code clears the failure.
                failed = false;
                return buffer;
            }
            if (sensor == null) return null;
            var relayed = Equals(uuid, SensorDataCount) ? LoggerCounter : Equals(uuid, SensorStatus) ? Status : uuid;
            return sensor.Read(relayed, out var value) == GattStatus.Success ? value : null;
        }

        GattStatus BoosterWrite(UUID uuid, byte[] value)
        {
            if (Equals(uuid, ExtenderCommand)) return BoosterRun(value[0]);
            if (Equals(uuid, ExtenderBuffer))
            {
                switch (pending)
                {
                    case SetPhy:
                        pending = 0;
                        if (value[0] != 0x01) Fail(InvalidPhy);
                        return GattStatus.Success;
                    case ConnectSensor:
                        pending = 0;
                        if (value.Length != 6) Fail(InvalidMacLength);
                        else
                        {
                            var address = string.Join(":", value.Reverse().Select(b => b.ToString("X2")));
                            sensor = Heard().FirstOrDefault(d => d.Address == address);
                            if (sensor == null) Fail(ConnectFailed);
                            else sensor.OnConnected();
                        }
                        return GattStatus.Success;
                    case ReadSensorCharacteristic:
                        // A 16-bit characteristic id, lowest byte first: the sensor's string for it.
                        if (value.Length == 2 && sensor != null && sensor.strings.TryGetValue(Uuid16(value[0] | value[1] << 8), out var text))
                            buffer = Encoding.UTF8.GetBytes(text);
                        else Fail(CommandSendFailed);
                        return GattStatus.Success;
                }
                buffer = value;
                return GattStatus.Success;
            }
            if (sensor == null) return GattStatus.WriteNotPermitted;
            return sensor.Write(uuid, value);
        }

        GattStatus BoosterRun(byte opcode)
        {
            pending = 0;
            failed = false;
            switch (opcode)
            {
                case SetPhy:
                case ConnectSensor:
                    pending = opcode;
                    break;
                case ReadSensorCharacteristic:
                    if (sensor == null) Fail(CommandSendFailed);
                    else pending = opcode;
                    break;
                case StartScan:
                    scanning = true;
                    break;
                case StopScan:
                    scanning = false;
                    break;
                case DisconnectSensor:
                    sensor = null;
                    break;
                default:
                    Fail(BadCommand);
                    break;
            }
            return GattStatus.Success;
        }

        void Fail(byte error)
        {
            failed = true;
            buffer = new[] { error };
        }

        // The file's sensors in range.
        static List<SimulatedDevice> Heard() => SimulatedRadio.Devices.Where(d => d.InRange && !d.booster).ToList();

        byte[] BoosterLive(UUID uuid)
        {
            if (Equals(uuid, DiscoveredDevices))
            {
                if (!scanning) return null;
                var sensors = Heard();
                if (sensors.Count == 0) return null;
                var next = sensors[heard++ % sensors.Count];
                var raw = string.Concat(next.Address.Split(':').Reverse());
                return Encoding.ASCII.GetBytes(raw + "," + next.NextRssi());
            }
            return sensor?.Live(Equals(uuid, Temperature2) ? Humidity : uuid);
        }
    }
}
