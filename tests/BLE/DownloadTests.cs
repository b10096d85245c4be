/*
 * Drives the download flow end to end against a described device. WriteDevice puts the sensor
 * description in ble_devices.json in the data folder. ScanForAsync runs a scan on the shared
 * GTBLEManager and waits for one MAC address. TagSensor stores a project, a section and the sensor
 * in the "Production" DAL, and DownloadAsync chains these steps and reads the stored sensor back.
 * The tests share process-wide state: the service locator, the GTBLEManager instance and the data
 * folder. Each download is therefore followed by CancelConnectSensor on that shared manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.BLE;
using Core.BLE.Enum;
using Core.BLE.EventArgs;
using Core.BLE.Models;
using Core.BLE.Services;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.SyncTasks;
using Core.Utility;
using Core.Utility.Extentions;
using Core.Utility.Services;
using Xunit;

namespace Tests.BLE
{
    /// <summary>
    /// The download job on the Android head's Bluetooth service: a device file in the data folder
    /// describes the sensor, the app scans for it, downloads its log and stores the readings.
    /// </summary>
    public class DownloadTests
    {
        /// <summary>
        /// Guards the check-then-register in the constructor, so instances created at the same time
        /// cannot each register their own BLEServiceManager.
        /// </summary>
        static readonly object ServiceLock = new object();

        static DownloadTests()
        {
            // The DAL makes its Realm configurations once per process, in the data folder of that
            // moment; the DAL tests choose that folder, whichever test runs first.
            RuntimeHelpers.RunClassConstructor(typeof(Tests.CoreDAL.DALTests).TypeHandle);
        }

        /// <summary>
        /// xUnit builds a new instance for every Fact, so this setup runs before each test and
        /// restores the same globals: not mockup, the SmartRock app and an anonymous account copied
        /// into Account.Current.
        /// </summary>
        public DownloadTests()
        {
            TestSetup.Services();
            GlobalValues.IsMockup = false;
            GlobalValues.App = AppType.SmartRock;
            Account.Current.CopyFrom(new Account(AccountType.Anonymous));
            lock (ServiceLock)
            {
                // GTBLEManager keeps the service it found first, so one instance serves every test.
                if (!(ServiceLocator.GetService<IBLEServiceManager>() is BLEServiceManager))
                {
                    // Registers only when the located service is not already a BLEServiceManager,
                    // whether it is missing or another implementation; later tests keep the first
                    // registered instance.
                    ServiceLocator.RegisterService<IBLEServiceManager>(new BLEServiceManager());
                }
            }
        }

        /// <summary>
        /// Replaces the whole file on each call. The argument is one or more device objects
        /// separated by commas, wrapped here in a "devices" array, so a second call drops every
        /// device written before.
        /// </summary>
        static void WriteDevice(string json)
        {
            File.WriteAllText(Path.Combine(TestSetup.DataFolder, "ble_devices.json"), "{ \"devices\": [ " + json + " ] }");
        }

        /// <summary>
        /// Scans until the device with this MAC address is heard; null when it is not heard in time.
        /// </summary>
        static async Task<SmartSensorDevice> ScanForAsync(string mac, int milliseconds = 5000)
        {
            // The same manager instance serves all tests, so anything attached to it must be
            // removed again in the finally block.
            var manager = GTBLEManager.Instance();
            manager.SetDevicesExcludedByProject(new List<string>());
            // RunContinuationsAsynchronously keeps the awaiting test from resuming inline on the
            // thread that raises the discovery event.
            var heard = new TaskCompletionSource<SmartSensorDevice>(TaskCreationOptions.RunContinuationsAsynchronously);
            EventHandler<DevicesDiscoveredEventArgs> onDiscovered = (sender, e) =>
            {
                // One event can carry many devices keyed by MAC. Only a SmartSensorDevice under
                // the asked MAC completes the wait, and TrySetResult ignores any later sightings
                // once the first has been taken.
                if (e.DiscoveredDevices.TryGetValue(mac, out var device) && device is SmartSensorDevice sensor)
                    heard.TrySetResult(sensor);
            };
            manager.DeviceDiscovered += onDiscovered;
            try
            {
                // The handler is attached before ScanAsync, so a device reported during that call
                // is not lost; the timed wait starts only after ScanAsync returns.
                await manager.ScanAsync(ScanFilterMode.None, null, null, 60);
                // When the delay wins, the result is null (5000 ms by default). Reading Result is
                // non-blocking here because WhenAny only returns heard.Task once it has completed.
                return await Task.WhenAny(heard.Task, Task.Delay(milliseconds)) == heard.Task ? heard.Task.Result : null;
            }
            finally
            {
                // Runs even when the scan or the wait throws, so no handler or running scan
                // carries over into the next test.
                manager.DeviceDiscovered -= onDiscovered;
                manager.StopScanning();
            }
        }

        /// <summary>
        /// Each Add is asserted, so a DAL failure stops the test here. The returned sensor's UUID
        /// is the key for both the download and the read-back.
        /// </summary>
        static Sensor TagSensor(string mac)
        {
            var dal = new DALServiceManager("Production");
            var project = new Project { Name = "Bridge" };
            Assert.True(dal.Add(project));
            var section = new Section { Name = "Deck" };
            Assert.True(dal.AddSectionToProject(section, project));
            var sensor = new Sensor { Name = "Pier " + mac, MacAddress = mac };
            Assert.True(dal.AddSensorToSection(sensor, section));
            return sensor;
        }

        /// <summary>
        /// Returns a fresh read through a new DALServiceManager, so the assertions see what was
        /// saved rather than the in-memory Sensor object.
        /// </summary>
        static async Task<Sensor> DownloadAsync(string mac)
        {
            var sensor = TagSensor(mac);
            var device = await ScanForAsync(mac);
            Assert.NotNull(device);
            Assert.True(await BLEDataDowloadingTaskManager.DownloadDataAndSaveToBDAsync(sensor.UUID, device));
            GTBLEManager.Instance().CancelConnectSensor();
            return new DALServiceManager("Production").GetSensorByUUID(sensor.UUID);
        }

        /// <summary>
        /// Start-time trace: three records at interval 30 with timerTick 10 give now − 10·60 −
        /// 2·30·60 = now − 4200 s, checked within ±60 s.
        /// </summary>
        [Fact]
        public async Task SmartRock2RecordsAreTwoLittleEndianBytes()
        {
            WriteDevice(@"{ ""name"": ""SmartRock2-0B0001"", ""address"": ""C4:4F:33:0B:00:01"", ""rssi"": -60,
                ""manufacturerData"": ""FFFF C44F330B0001"", ""modelNumber"": ""900120"", ""firmwareVersion"": ""5.2"",
                ""hardwareVersion"": ""1.0"", ""status"": 1, ""interval"": 30, ""timerTick"": 10,
                ""records"": [""FF03"", ""2003"", ""B004""] }");

            var stored = await DownloadAsync("C4:4F:33:0B:00:01");

            Assert.Equal(new[] { 25.01f, 35.43f, 17.21f }, stored.TemperaturesData.ToArray());
            Assert.Equal(30, stored.LogInterval);
            Assert.Equal("900120", stored.ModelNumber);
            // The last record was written 10 minutes ago, the others 30 minutes apart.
            var expectedStart = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 10 * 60 - 2 * 30 * 60;
            Assert.InRange(stored.StartTimeAt, expectedStart - 60, expectedStart + 60);
        }

        /// <summary>
        /// Also covers resuming: the second download must add only the records the first one did
        /// not store.
        /// </summary>
        [Fact]
        public async Task SmartRock3RecordsAreOnBoardThenCableLittleEndian()
        {
            WriteDevice(@"{ ""name"": ""SR3-0B0002"", ""address"": ""C4:4F:33:0B:00:02"", ""rssi"": -55,
                ""manufacturerData"": ""FFFF C44F330B0002"", ""modelNumber"": ""900130"", ""firmwareVersion"": ""5.1"",
                ""hardwareVersion"": ""2.0"", ""status"": 1, ""interval"": 15, ""timerTick"": 4,
                ""records"": [""FF7F FF7F"", ""3075 D084"", ""A08C 606D""] }");

            var stored = await DownloadAsync("C4:4F:33:0B:00:02");

            Assert.Equal(new[] { 24.99f, 23.28f, 31.81f }, stored.TemperaturesData.ToArray());
            Assert.Equal(new[] { 25.02f, 29.6f, 19.81f }, stored.HumiditiesData.ToArray());
            Assert.Equal(15, stored.LogInterval);

            // A later download asks for the records after the stored ones only (a byte offset).
            WriteDevice(@"{ ""name"": ""SR3-0B0002"", ""address"": ""C4:4F:33:0B:00:02"", ""rssi"": -55,
                ""manufacturerData"": ""FFFF C44F330B0002"", ""modelNumber"": ""900130"", ""firmwareVersion"": ""5.1"",
                ""hardwareVersion"": ""2.0"", ""status"": 1, ""interval"": 15, ""timerTick"": 4,
                ""records"": [""0000 0000"", ""0000 0000"", ""0000 0000"", ""FF7F FF7F""] }");
            var device = await ScanForAsync("C4:4F:33:0B:00:02");
            Assert.True(await BLEDataDowloadingTaskManager.DownloadDataAndSaveToBDAsync(stored.UUID, device));
            GTBLEManager.Instance().CancelConnectSensor();

            // StartingLogCount 3 equals the three records already stored, so the three zero
            // records at positions 0–2 are skipped. Only the fourth record is appended; it repeats
            // the first record's bytes and so adds 24.99.
            Assert.Equal(3, device.StartingLogCount);
            stored = new DALServiceManager("Production").GetSensorByUUID(stored.UUID);
            Assert.Equal(new[] { 24.99f, 23.28f, 31.81f, 24.99f }, stored.TemperaturesData.ToArray());
        }

        /// <summary>
        /// The sensor found by its advertised service is downloaded first. Both devices carry the
        /// same records, so their humidities must match.
        /// </summary>
        [Fact]
        public async Task EvraVelRecordsAreTemperatureThenHumidityBigEndian()
        {
            // The second one has a name that no filter knows: a fresh install's generic scan knows
            // it by its advertised service.
            WriteDevice(@"{ ""name"": ""EvraVel-0B0003"", ""address"": ""C4:4F:33:0B:00:03"", ""rssi"": -70,
                ""manufacturerData"": ""FFFF C44F330B0003"", ""modelNumber"": ""900100"", ""firmwareVersion"": ""1.0"",
                ""hardwareVersion"": ""1.0"", ""status"": 1, ""interval"": 60, ""timerTick"": 0,
                ""records"": [""6666 8000"", ""5000 A000""] },
                { ""name"": ""Probe-0B0007"", ""address"": ""C4:4F:33:0B:00:07"", ""rssi"": -70,
                ""manufacturerData"": ""FFFF C44F330B0007"", ""serviceUuids"": [""e3cc78d7-de67-4264-6999-e143957be71f""],
                ""modelNumber"": ""900100"", ""firmwareVersion"": ""1.0"", ""hardwareVersion"": ""1.0"", ""status"": 1,
                ""interval"": 60, ""timerTick"": 0, ""records"": [""6666 8000"", ""5000 A000""] }");

            var byService = await DownloadAsync("C4:4F:33:0B:00:07");
            var stored = await DownloadAsync("C4:4F:33:0B:00:03");

            Assert.Equal(new[] { 23.44f, 8.06f }, stored.TemperaturesData.ToArray());
            Assert.Equal(new[] { 56.5f, 72.13f }, stored.HumiditiesData.ToArray());
            Assert.Equal(new[] { 56.5f, 72.13f }, byService.HumiditiesData.ToArray());
        }

        [Fact]
        public async Task BoosterSetUpRelaysTheSensorsItHearsAndTheirLog()
        {
            WriteDevice(@"{ ""name"": ""SR3-0B0005"", ""address"": ""C4:4F:33:0B:00:05"", ""rssi"": -62,
                ""manufacturerData"": ""FFFF C44F330B0005"", ""modelNumber"": ""900130"", ""firmwareVersion"": ""5.1"",
                ""hardwareVersion"": ""2.0"", ""status"": 1, ""interval"": 15, ""timerTick"": 4,
                ""records"": [""FF7F FF7F"", ""3075 D084"", ""A08C 606D""] },
                { ""name"": ""SmartBooster-0B0006"", ""address"": ""D0:4F:33:0B:00:06"", ""rssi"": -50,
                ""manufacturerData"": ""FFFF D04F330B0006"", ""booster"": true }");

            // As the sensor list pairs it: connect to the booster, set it up, listen to what it hears.
            var booster = await ScanForAsync("D0:4F:33:0B:00:06");
            Assert.IsType<BoosterDevice>(booster);
            // Connecting goes through the concrete BLEManager, because the connect call is used
            // through that type here.
            Assert.True(await ((BLEManager)GTBLEManager.Instance()).ConnectToDeviceAsync(booster));
            // The relay is a new BoosterDevice, separate from the scanned one; SetUp gets the
            // scanned booster's underlying Device.
            var relay = new BoosterDevice();
            var heard = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            relay.DeviceDiscovered += (sender, e) => heard.TrySetResult(e.ToCharacters());
            try
            {
                Assert.True(await relay.SetUp(booster.Device));
                Assert.True(await Task.WhenAny(heard.Task, Task.Delay(5000)) == heard.Task);
                var sighting = heard.Task.Result.Split(',');
                Assert.Equal("C4:4F:33:0B:00:05", sighting[0].ReverseConvertToMacAddress());
                Assert.Equal(DeviceState.Scanning, relay.BoosterState);

                // The sensor's log, downloaded through the booster.
                Assert.True(await relay.ConnectSensor("C4:4F:33:0B:00:05".ConvertToRawMacAddress(), CancellationToken.None));
                Assert.True(await relay.DownloadSensorData(0, CancellationToken.None, null));
                Assert.Equal("900130", relay.ModelNumber);
                Assert.Equal(new[] { 24.99f, 23.28f, 31.81f }, relay.Data.ToArray());
                // A second download on the same link reads the log again, from the count given.
                Assert.True(await relay.DownloadSensorData(2, CancellationToken.None, null));
                Assert.Equal(new[] { 31.81f }, relay.Data.ToArray());
                Assert.True(await relay.DisconnectSensor(CancellationToken.None));

                // A scan asked for while a sensor is connected lets the sensor go first.
                Assert.True(await relay.ConnectSensor("C4:4F:33:0B:00:05".ConvertToRawMacAddress(), CancellationToken.None));
                // The scan is started while the sensor is still connected. Assert.Same checks that
                // it completes within 5 s instead of hanging behind the connection.
                var scan = relay.ScanSensor();
                Assert.Same(scan, await Task.WhenAny(scan, Task.Delay(5000)));
            }
            finally
            {
                // Always run, so a failed assertion does not leave the relay or the shared manager
                // connected for later tests.
                relay.Disconnect();
                GTBLEManager.Instance().CancelConnectSensor();
            }
        }

        [Fact]
        public async Task SensorOutOfRangeIsNotHeardAndItsDownloadGetsNothing()
        {
            WriteDevice(@"{ ""name"": ""SR3-0B0004"", ""address"": ""C4:4F:33:0B:00:04"", ""inRange"": false,
                ""manufacturerData"": ""FFFF C44F330B0004"", ""modelNumber"": ""900130"", ""status"": 1, ""interval"": 15,
                ""records"": [""FF7F FF7F""] }");
            var sensor = TagSensor("C4:4F:33:0B:00:04");

            // A shorter 2500 ms wait, since the device is written with "inRange": false and the
            // scan is expected to come back empty.
            Assert.Null(await ScanForAsync("C4:4F:33:0B:00:04", 2500));

            // The list's device for a tagged sensor that was not heard; the user gives up waiting.
            var device = new SmartRockDevice { MacAddress = sensor.MacAddress };
            // The download is started but not awaited. After 1500 ms the test cancels it, as a
            // user giving up would. It then expects false, no signal and no temperatures saved for
            // the sensor.
            var download = BLEDataDowloadingTaskManager.DownloadDataAndSaveToBDAsync(sensor.UUID, device);
            await Task.Delay(1500);
            BLEDataDowloadingTaskManager.CancelConnectSensor();

            Assert.False(await download);
            Assert.False(device.HasSignal);
            Assert.Empty(new DALServiceManager("Production").GetSensorByUUID(sensor.UUID).TemperaturesData);
        }
    }
}
