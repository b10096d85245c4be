/*
 * Drives a BLE range extender, the booster, which relays a sensor. It sets the booster's radio
 * mode, starts the booster scanning and forwards each discovered-device notification as an event.
 * It then connects to a sensor by MAC, unlocks it, reads its device information and log count,
 * downloads the log buffer and converts it to temperature series. Almost every step reads the
 * booster status characteristic into BoosterStatus as a lowercase hex string and compares it with
 * the _boosterStatusValue codes; on the failure code it reads the error buffer through
 * CheckForError before reading the status again. SetUp or SetDevice must supply Device first, and
 * ConnectSensor comes before DownloadSensorData, which relies on ModelNumber, LogCount and
 * SampleSize being filled before the log is read.
 */
using Core.BLE.Enum;
using Core.BLE.EventArgs;
using Core.BLE.Exceptions;
using Core.BLE.Services;
using Core.Utility;
using Core.Utility.Extentions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Core.BLE.Models
{
    public class BoosterDevice : SmartSensorDevice, BoosterManagerInterface
    {
        /// <summary>
        /// Maps status names to the hex text that ReadBoosterStatus builds. For example, a single
        /// status byte 0x01 is read as "01", which matches ReadyConnected; 0xFF reads as "ff",
        /// which matches PreviousActionFailed.
        /// </summary>
        public static Dictionary<string, string> _boosterStatusValue = new Dictionary<string, string>
        {
            {"ReadyDisconnected","00" },
            {"ReadyConnected","01" },
            {"Busy","02" },
            {"PreviousActionFailed","ff" }
        };

        /// <summary>
        /// Error names keyed by the hex text of the booster data buffer. CheckForError looks up the
        /// name by value, so each value must stay unique for that reverse lookup to pick a single
        /// name.
        /// </summary>
        public static Dictionary<string, string> _boosterErrorCodes = new Dictionary<string, string>
        {
            {"ConnectFailed","ff" },
            {"DisconnectFailed","fe" },
            {"CommandSendFailed","fd" },
            {"BufferWriteFailed","fc" },
            {"BufferReadFailed","fb" },
            {"CharReadFailed","fa" },
            {"BadRangeExtenderCommand","f8" },
            {"ExcessiveServices","f7" },
            {"ExcessiveCharacteristics","f6" },
            {"Unrecognized","f5" },
            {"InvalidNumber","f4" },
            {"ServiceDiscoveryFailed","f3" },
            {"CharacteristicDiscoveryFailed","f2" },
            {"ProcedureCompletion","f1" },
            {"ScanNotStop","f0" },
            {"InvalidPhy","ef" },
            {"InvalidMacLength","ee" }
        };

        private bool _readSlaveActivated;
        private string _boosterStatus;
        /// <summary>
        /// The token used by SetBoosterPhy, by the disconnect write in ScanSensor and by
        /// ReadSensorStatus. InitValues replaces it with the device's combined token.
        /// </summary>
        private CancellationToken _token;
        private bool _isReadLogInterval;
        /// <summary>
        /// The outcome of a log download. It is cleared before each download and by
        /// DisconnectSensor, and set true only when the downloaded count equals LogCount.
        /// GetSensorData keeps retrying while it is false.
        /// </summary>
        private bool _isReadSensorData;
        /// <summary>
        /// Filled once by ReadDeviceName. A failed read leaves it empty, so the next call tries
        /// again.
        /// </summary>
        private string _connectedSensorName = "";
        /// <summary>
        /// Gates the switch to the Scanning state inside the discovered-devices callback. It is
        /// cleared by UnsubscribeDiscoveredDevices, by StopScanningForSensors and when subscribing
        /// throws.
        /// </summary>
        private bool _isSubscribedToDiscoveredDevices { get; set; }

        /// <summary>
        /// Raises a property change on every assignment, including when the same code is read again
        /// during polling.
        /// </summary>
        private string BoosterStatus
        {
            get { return _boosterStatus; }
            set
            {
                _boosterStatus = value;
                OnPropertyChanged(nameof(BoosterStatus));
            }
        }
        /// <summary>
        /// Set during SetUp after the PHY step, so ScanSensor goes ahead even when the device is in
        /// neither StoppedScanning nor Disconnected.
        /// </summary>
        private bool isSetUpDone { get; set; }

        public BoosterDevice()
        {

        }

        public BoosterDevice(DeviceDiscoveryInformation deviceDiscoveryInformation) : base(deviceDiscoveryInformation)
        {

        }

        /// <summary>
        /// Only the first call adopts the given device and builds the token. A later call with
        /// another device keeps the existing one but repeats the PHY, scan and subscribe steps. It
        /// returns true once it completes, because each of those three steps catches its own
        /// exceptions.
        /// </summary>
        public async Task<bool> SetUp(IBLEDevice device)
        {
            // BSBLE - Service scanning is taking a very long time and this Change will reduce that time.
            if (Device == null)
            {
                Device = device;
                InitValues(_token);
            }

            await SetBoosterPhy();
            isSetUpDone = true;

            await ScanSensor();

            await SubscribeDiscoveredDevices();
            return isSetUpDone;
        }

        /// <summary>
        /// _token first takes the caller's token and is then replaced by the device's combined
        /// token, or by default when there is no device or no combined source.
        /// </summary>
        private void InitValues(CancellationToken cancellationToken = default)
        {
            _token = cancellationToken;
            IsCancelledReadSensorDataAsync = false;
            _token = Device?.GetCombinedSource(cancellationToken)?.Token ?? default;
            if (BLEService != null)
            {
                // Adds the handler on every call. SetUp only calls this while Device is still
                // null.
                BLEService.BluetoothAvailabilityChanged += BluetoothAvailabilityChanged;
            }
        }

        /// <summary>
        /// Booster commands take two writes: the command code to BoosterCommand, then its argument
        /// to BoosterDataBuffer. A failure in either write is swallowed, so SetUp carries on to
        /// scanning.
        /// </summary>
        private async Task SetBoosterPhy()
        {
            try
            {
                await Device.WriteCharacteristicAsync(GTDeviceServices.RangeExtenderCommunicationService, GTDeviceCharacteristics.BoosterCommand, GTDeviceCommands.SetBoosterPhy, _token);
                await Device.WriteCharacteristicAsync(GTDeviceServices.RangeExtenderCommunicationService, GTDeviceCharacteristics.BoosterDataBuffer, GTDeviceCommands.OneMPhy, _token);
            }
            catch (Exception e)
            {

            }

        }

        /// <summary>
        /// Reads the booster data buffer as hex and returns the matching error name. For example, a
        /// buffer holding 0xF3 gives "f3", which returns "ServiceDiscoveryFailed". It returns ""
        /// for a value not in the table and a fixed message when the read throws. The polling loops
        /// call it for the read and ignore the returned text.
        /// </summary>
        private async Task<string> CheckForError(CancellationToken token = default)
        {
            try
            {
                var value = await ReadErrorValueFromBoosterBuffer(token);
                var reasonForError = value;
                if (_boosterErrorCodes.ContainsValue(reasonForError))
                {
                    return _boosterErrorCodes.FirstOrDefault(x => x.Value == reasonForError).Key;
                }
            }
            catch (Exception e)
            {
                return "Error Reading is not permitted";
            }


            return "";
        }

        public async Task<bool> ConnectSensor(string deviceId, CancellationToken token)
        {
            bool isConnectSensorWritten = false;
            bool isMacAddressWritten = false;
            // This first status read uses no token, while the loop below passes the caller's
            // token.
            await ReadBoosterStatus();
            while (BoosterStatus.Equals(_boosterStatusValue["PreviousActionFailed"]))
            {
                await CheckForError(token);
                await ReadBoosterStatus(token);
            }
            try
            {
                Device.SetDeviceState(DeviceState.Connecting);
                // The MAC is written only after the connect command is accepted. When the command
                // fails, isMacAddressWritten stays false and the result is false.
                isConnectSensorWritten = await Device.WriteCharacteristicAsync(GTDeviceServices.RangeExtenderCommunicationService, GTDeviceCharacteristics.BoosterCommand, GTDeviceCommands.ConnectBoosterWithSensor, token);
                if (isConnectSensorWritten)
                {
                    // The booster expects the target's address as raw bytes in its data buffer,
                    // right after the connect command.
                    byte[] macAddrBytes = deviceId.GetMacAddressInBytes();
                    isMacAddressWritten = await Device.WriteCharacteristicAsync(GTDeviceServices.RangeExtenderCommunicationService, GTDeviceCharacteristics.BoosterDataBuffer, macAddrBytes, token);
                }
                // The state becomes Connected only when both writes report success. If either
                // write fails or throws, the device is left in Connecting.
                if (isConnectSensorWritten & isMacAddressWritten)
                {
                    Device.SetDeviceState(DeviceState.Connected);
                }
                return (isConnectSensorWritten & isMacAddressWritten);
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Scanning starts only from StoppedScanning, from Disconnected, or once SetUp has passed
        /// its PHY step. Other states return without any write.
        /// </summary>
        public async Task ScanSensor()
        {
            try
            {
                if (Device.DeviceState == DeviceState.StoppedScanning ||
                    Device.DeviceState == DeviceState.Disconnected ||
                    isSetUpDone)
                {
                    await ReadBoosterStatus();

                    // Polls until the booster reports ReadyDisconnected. On the failure code it
                    // reads the error, while connected to a sensor it sends a disconnect, and
                    // while Busy it only reads again.
                    while (!BoosterStatus.Equals(_boosterStatusValue["ReadyDisconnected"]))
                    {
                        if (BoosterStatus.Equals(_boosterStatusValue["PreviousActionFailed"]))
                        {
                            await CheckForError();
                        }
                        else if (BoosterStatus.Equals(_boosterStatusValue["ReadyConnected"]))
                        {
                            await Device.WriteCharacteristicAsync(GTDeviceServices.RangeExtenderCommunicationService, GTDeviceCharacteristics.BoosterCommand, GTDeviceCommands.DisconnectConnectSensorFromBooster, _token);
                        }

                        await ReadBoosterStatus();
                    }

                    // The start-scan write uses no token.
                    await Device.WriteCharacteristicAsync(GTDeviceServices.RangeExtenderCommunicationService, GTDeviceCharacteristics.BoosterCommand, GTDeviceCommands.StartSensorScanningFromBooster);
                }
            }
            catch (Exception e)
            {
                Logger.Debug(e.Message, nameof(ScanSensor));
            }
        }

        public async Task SubscribeDiscoveredDevices()
        {
            // The flag is set before subscribing, so the first notifications already move the
            // device into Scanning.
            _isSubscribedToDiscoveredDevices = true;
            try
            {
                await Device.SubscribeCharacteristicAsync(GTDeviceServices.RangeExtenderCommunicationService, GTDeviceCharacteristics.BoosterDiscoveredDevices,
                    value =>
                    {
                        if (_isSubscribedToDiscoveredDevices)
                        {
                            if (Device?.DeviceState != DeviceState.Scanning)
                            {
                                Device.SetDeviceState(DeviceState.Scanning);
                            }
                        }
                        // Every notification is forwarded with its raw bytes, whatever the flag
                        // says. The flag only controls the state change above it.
                        DeviceDiscovered?.Invoke(this, value);
                    }
                );
            }
            catch (Exception ex)
            {
                _isSubscribedToDiscoveredDevices = false;
                Logger.Debug(ex.Message, nameof(SubscribeDiscoveredDevices));
            }
        }

        public async Task UnsubscribeDiscoveredDevices()
        {
            // Clearing the flag first stops notifications that arrive during unsubscribing from
            // switching the state.
            _isSubscribedToDiscoveredDevices = false;
            await Device.UnSubscribeCharacteristicAsync(GTDeviceCharacteristics.BoosterDiscoveredDevices, value => { });
        }

        public event EventHandler<byte[]> DeviceDiscovered;

        /// <summary>
        /// Waits until the booster holds a connected sensor and unlocks it, retrying the unlock
        /// while the booster reports failures. It then fills device information, preferring values
        /// passed in characteristics, and downloads the log when LogCount is above zero. It returns
        /// the download result. With no logs it returns true unless the token was cancelled. Any
        /// exception returns false.
        /// </summary>
        public async Task<bool> DownloadSensorData(int previousLogCount = 0, CancellationToken cancellationToken = default, Dictionary<string, string> characteristics = null)
        {
            var token = Device.GetCombinedSource(cancellationToken)?.Token ?? default;
            try
            {
                await ReadBoosterStatus(token);
                while (!BoosterStatus.Equals(_boosterStatusValue["ReadyConnected"]))
                {
                    if (BoosterStatus.Equals(_boosterStatusValue["PreviousActionFailed"]))
                    {
                        await CheckForError(token);
                    }
                    await ReadBoosterStatus(token);
                }

                // The unlock result is ignored; success is judged by the status reads that follow.
                await UnlockSensor(token);

                await ReadBoosterStatus(token);
                if (BoosterStatus.Equals(_boosterStatusValue["PreviousActionFailed"]))
                {
                    // Each time the booster returns to ReadyConnected after a failure, the unlock
                    // is sent again, since the previous one failed on the booster side.
                    while (BoosterStatus.Equals(_boosterStatusValue["PreviousActionFailed"]))
                    {
                        await CheckForError(token);
                        await ReadBoosterStatus(token);
                        if (BoosterStatus.Equals(_boosterStatusValue["ReadyConnected"]))
                        {
                            await UnlockSensor(token);
                        }
                        await ReadBoosterStatus(token);
                    }
                }
                await ReadBoosterStatus(token);

                // A second wait, because the unlock retries above can leave the booster Busy.
                while (!BoosterStatus.Equals(_boosterStatusValue["ReadyConnected"]))
                {
                    while (BoosterStatus.Equals(_boosterStatusValue["PreviousActionFailed"]))
                    {
                        await CheckForError(token);
                        await ReadBoosterStatus(token);
                    }
                    await ReadBoosterStatus(token);
                }

                if (BoosterStatus.Equals(_boosterStatusValue["ReadyConnected"]))
                {
                    Device.SetDeviceState(DeviceState.Unlocked);
                    Device.SetDeviceState(DeviceState.ReadingDeviceInformation);
                    // Cached values skip the buffer round trips in ReadDeviceInfo, which only
                    // queries fields that are still empty. The keys are the enum names plus
                    // "LogInterval".
                    if (characteristics != null && characteristics.Count > 0)
                    {
                        if (characteristics.ContainsKey(CommunicationCharacteristics.ModelNumber.ToString()))
                        {
                            ModelNumber = characteristics[CommunicationCharacteristics.ModelNumber.ToString()];
                        }
                        if (characteristics.ContainsKey(CommunicationCharacteristics.FirmwareVersion.ToString()))
                        {
                            FirmwareVersion = characteristics[CommunicationCharacteristics.FirmwareVersion.ToString()];
                        }
                        if (characteristics.ContainsKey(CommunicationCharacteristics.HardwareVersion.ToString()))
                        {
                            HardwareVersion = characteristics[CommunicationCharacteristics.HardwareVersion.ToString()];
                        }
                        if (characteristics.ContainsKey("LogInterval"))
                        {
                            // A non-numeric value throws FormatException, which the outer catch
                            // turns into a false result.
                            LogInterval = int.Parse(characteristics["LogInterval"]);
                        }
                    }
                    await ReadDeviceInformation(token);
                    // This compares the status last stored. ReadDeviceInformation refreshes it
                    // only inside its error handling.
                    if (BoosterStatus.Equals(_boosterStatusValue["PreviousActionFailed"]))
                    {
                        while (BoosterStatus.Equals(_boosterStatusValue["PreviousActionFailed"]))
                        {
                            await CheckForError(token);
                            await ReadBoosterStatus(token);
                            if (BoosterStatus.Equals(_boosterStatusValue["ReadyConnected"]))
                            {
                                break;
                            }
                        }
                    }
                    // A zero count triggers one more full information read. This retry runs
                    // without the token.
                    if (LogCount == 0)
                    {
                        await ReadDeviceInformation();
                    }
                    if (LogCount > 0)
                    {
                        Device.SetDeviceState(DeviceState.DownloadingData);
                        _isReadSensorData = false;
                        // GetSensorData leaves its outcome in _isReadSensorData, which is reset
                        // first so an earlier success cannot be reported.
                        await GetSensorData(previousLogCount, token);
                        return _isReadSensorData;
                    }
                }

                // Reached when the status never allowed a download or there were no logs. For
                // example, LogCount 0 with no cancellation returns true while Data stays empty.
                IsCancelledReadSensorDataAsync = token.IsCancellationRequested;
                return !IsCancelledReadSensorDataAsync;
            }
            catch (Exception e)
            {
                IsCancelledReadSensorDataAsync = token.IsCancellationRequested;
                // An invalid sensor status tears down the whole device connection, not just the
                // relayed sensor.
                if (e is InvalidSensorStatusException && Device != null)
                {
                    Device?.SetDeviceState(DeviceState.Disconnected);
                    Device?.CancelEverythingAndReInitialize();
                    Device?.Disconnect();
                }
                if (e is OperationCanceledException)
                {
                    Logger.Message(e.Message);
                }
                else
                {
                    Logger.Debug(e);
                }
                // Cancellation is not an issue... may not even need to report it if the user actively requested the cancellation.
                return false;
            }
        }

        /// <summary>
        /// The unlock goes to the sensor's own communication service through the relay, not to the
        /// booster command characteristic.
        /// </summary>
        private async Task<bool> UnlockSensor(CancellationToken token = default)
        {
            Device.SetDeviceState(DeviceState.Unlocking);

            return await Device.WriteCharacteristicAsync(GTDeviceServices.CommunicationService, GTDeviceCharacteristics.GattClientCommand, GTDeviceCommands.UnlockV40, token);
        }

        /// <summary>
        /// The order matters. Activating the relay read fills ModelNumber, which ReadLogCount needs
        /// to choose the sample size. The first exception skips the remaining steps and is only
        /// logged.
        /// </summary>
        private async Task ReadDeviceInformation(CancellationToken token = default)
        {
            try
            {
                await ActivateReadSlaveCharacteristicForDeviceInfo(token);
                await ReadLogInterval(token);

                await ReadLogCount(token);
                await ReadTimerTick(token);
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }
        }

        /// <summary>
        /// Retries the whole read up to six times until it succeeds, the token is cancelled or the
        /// device is marked disconnected; each try clears the buffers so no partial data is kept.
        /// </summary>
        private async Task GetSensorData(int previousLogCount, CancellationToken token = default)
        {
            // The loop also ends once the device is marked disconnected, or after six tries.
            int readingTryCount = 0;
            // The postfix increment lets the count values 0 through 5 pass the test.
            while (!_isReadSensorData && readingTryCount++ <= 5)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }
                // Each try starts from empty lists, because ReadSensorData appends to LogData and
                // the calculation appends to Data and DataHumidity; a retry would otherwise
                // duplicate samples.
                LogData.Clear();
                Data.Clear();
                DataHumidity.Clear();
                try
                {
                    await ReadBoosterStatus(token);
                    while (BoosterStatus.Equals(_boosterStatusValue["PreviousActionFailed"]))
                    {
                        await CheckForError(token);
                        await ReadBoosterStatus(token);
                        if (BoosterStatus.Equals(_boosterStatusValue["ReadyConnected"]))
                        {
                            break;
                        }
                    }
                    // The return value is not used here; the loop condition reads
                    // _isReadSensorData, which ReadSensorData sets.
                    await ReadSensorData(previousLogCount, token);
                    if (Device.DeviceState == DeviceState.Disconnected)
                    {
                        return;
                    }
                }
                catch(DeviceCharacteristicReadException e)
                {
                    // A characteristic read failure marks the device disconnected and ends the
                    // retry loop.
                    Device.SetDeviceState(DeviceState.Disconnected);
                    return;
                }

            }
        }

        /// <summary>
        /// Handles a failure once, then waits out Busy until ReadyConnected. Temperatures are
        /// subscribed only when the booster ends up connected; in any other status nothing is
        /// subscribed.
        /// </summary>
        public async Task ReadLiveTemperature()
        {
            await ReadBoosterStatus();
            if (BoosterStatus.Equals(_boosterStatusValue["PreviousActionFailed"]))
            {
                await CheckForError();
                await ReadBoosterStatus();
            }
            if (BoosterStatus.Equals(_boosterStatusValue["Busy"]))
            {
                while (!BoosterStatus.Equals(_boosterStatusValue["ReadyConnected"]))
                {
                    await ReadBoosterStatus();
                }
            }
            if (BoosterStatus.Equals(_boosterStatusValue["ReadyConnected"]))
            {
                // BSBLE - Getting the Live Temperature
                await SubscribeToLiveTemperature();
            }
        }

        public async Task UnsubscribeToLiveTemperatures()
        {
            // Both channels are unsubscribed, including the second one that is subscribed only for
            // SR3 models.
            await Device.UnSubscribeCharacteristicAsync(GTDeviceCharacteristics.TemperatureSensor1, value => { });
            await Device.UnSubscribeCharacteristicAsync(GTDeviceCharacteristics.TemperatureSensor2, value => { });
        }

        /// <summary>
        /// Each status byte becomes two lowercase hex digits, for example [0xFF] becomes "ff".
        /// Without a device, BoosterStatus keeps its previous value.
        /// </summary>
        async Task ReadBoosterStatus(CancellationToken token = default)
        {
            if (Device != null)
            {
                var value =  await Device.ReadCharacteristicAsync(GTDeviceServices.RangeExtenderDeviceStatus, GTDeviceCharacteristics.BoosterStatus, token);
                StringBuilder str = new StringBuilder(value.Length * 2);
                foreach (byte by in value)
                    str.AppendFormat("{0:x2}", by);
                str = str.Replace("-", "");
                BoosterStatus = str.ToString();
             }
        }

        /// <summary>
        /// The first channel feeds Temperature, using the formula for the model that is current at
        /// each notification. The second channel, subscribed only for SR3 models, feeds
        /// OnBoardTemperature. Both decode the payload as little-endian.
        /// </summary>
        async Task SubscribeToLiveTemperature()
        {
            await Device.SubscribeCharacteristicAsync(GTDeviceServices.CommunicationService, GTDeviceCharacteristics.TemperatureSensor1,
                (value) =>
                {
                    // BSBLE - turning the temperature value coming from SR3 sensors to celcius
                    if (GlobalValues.IsSR3Sensor(ModelNumber))
                    {
                        Temperature = Equation.CalculateSmartRock3Temperature(value.ToIntFromLittleEndian());
                    }
                    else
                    {
                        Temperature = Equation.CalculateTemperature(value.ToIntFromLittleEndian());
                    }
                }
            );
            if (GlobalValues.IsSR3Sensor(ModelNumber))
            {
                await Device.SubscribeCharacteristicAsync(GTDeviceServices.CommunicationService, GTDeviceCharacteristics.TemperatureSensor2,
                    (value) =>
                    {
                        if (GlobalValues.IsSR3Sensor(ModelNumber))
                        {
                            OnBoardTemperature = Equation.CalculateOnBoardTemperature(value.ToIntFromLittleEndian());
                        }
                    }
                );
            }
        }

        /// <summary>
        /// Sends the read-log command and decides between a full and a partial download. It then
        /// reads data-buffer chunks while the booster stays connected, until DownloadCount reaches
        /// LogCount. Success, meaning the count equals LogCount exactly, converts LogData and sets
        /// _isReadSensorData.
        /// </summary>
        private async Task<bool> ReadSensorData(int previousLogCount = 0, CancellationToken token = default)
        {
            bool isSuccesfullyWrittenSensorData = await Device.WriteCharacteristicAsync(GTDeviceServices.CommunicationService, GTDeviceCharacteristics.GattClientCommand, GTDeviceCommands.ReadLog, token);
            // Firmware text read from the booster is parsed here because the partial-download rule
            // below depends on FirmwareMajorVersion.
            ParseFirmwareVersionFromBooster();
            // BSBLE - does not support partial download if the firmware is less than a given number and the device is not a Smart Rock 3
            SupportsPartialDownloading = GlobalValues.IsSR3Sensor(ModelNumber) || (GlobalValues.App == AppType.PrecisionCollect ? FirmwareMajorVersion >= 2 ? true : false : FirmwareMajorVersion >= 5 ? true : false);
            // A partial download needs a previous count between 1 and LogCount. For example, with
            // previousLogCount 40, LogCount 100 and SampleSize 2, StartingLogCount is 40 and the
            // byte offset written is 80.
            bool isPartialDownloadingRequried = SupportsPartialDownloading && previousLogCount > 0 && previousLogCount <= LogCount;
            if (isPartialDownloadingRequried)
            {
                StartingLogCount = previousLogCount;
            }
            else
            {
                StartingLogCount = 0;
            }

            if (isPartialDownloadingRequried)
            {
                try
                {
                    var startIndex = new byte[0];
                    // The start offset is in bytes, written as a little-endian 16-bit value.
                    startIndex = ((ushort)(StartingLogCount * SampleSize)).ToLittleEndianBytes();
                    await Device.WriteCharacteristicAsync(GTDeviceServices.CommunicationService, GTDeviceCharacteristics.DataBuffer, startIndex, token);
                }
                catch (Exception)
                {
                    // If the offset cannot be written, the download falls back to a start of zero.
                    StartingLogCount = 0;
                }
            }

            // BSBLE - Read the sensor data from the RX characteristic until the total number of bytes that we have read is not equal to the LogCount * SampleSize.
            if (isSuccesfullyWrittenSensorData)
            {
                Device.SetDeviceState(DeviceState.ReadingLogData);
                while (DownloadCount < LogCount)
                {
                    if (token.IsCancellationRequested)
                    {
                        await DisconnectSensor(token);
                        return false;
                    }
                    try
                    {
                        // BSBLE - reading the booster status to check whether the sensor is disconnected
                        await ReadBoosterStatus(token);
                        while (BoosterStatus.Equals(_boosterStatusValue["PreviousActionFailed"]))
                        {
                            if (BoosterStatus.Equals(_boosterStatusValue["ReadyDisconnected"]))
                            {
                                Device.SetDeviceState(DeviceState.Disconnected);
                                return false;
                            }
                            await CheckForError(token);
                            await ReadBoosterStatus(token);
                        }
                        if (BoosterStatus.Equals(_boosterStatusValue["ReadyConnected"]))
                        {
                            var values = await Device.ReadCharacteristicAsync(GTDeviceServices.CommunicationService, GTDeviceCharacteristics.DataBuffer, token);
                            // An empty chunk ends the loop, leaving the result false.
                            if (values.Length == 0)
                            {
                                _isReadSensorData = false;
                                break;
                            }

                            // Only chunks holding whole samples are kept. For example, with
                            // SampleSize 4, a 20-byte chunk is added, while an 18-byte chunk is
                            // dropped and the next pass reads again.
                            if (values.Length > 0 && values.Length % SampleSize == 0 && DownloadCount < LogCount)
                            {
                                LogData.AddRange(values);
                                OnPropertyChanged(nameof(DownloadCount));
                            }
                        }
                        else if (BoosterStatus.Equals(_boosterStatusValue["ReadyDisconnected"]))
                        {
                            Device.SetDeviceState(DeviceState.Disconnected);
                            return false;
                        }
                    }
                    catch (DeviceCharacteristicReadException e)
                    {
                        Device.SetDeviceState(DeviceState.Disconnected);
                        break;
                    }
                    catch (TaskCanceledException e)
                    {
                        // A cancelled task disconnects the sensor through the booster before
                        // giving up. Exceptions thrown by that disconnect propagate to the caller.
                        await DisconnectSensor(token);
                        return false;
                    }
                    catch (Exception e)
                    {
                        _isReadSensorData = false;
                        break;
                    }
                }
                if (DownloadCount == LogCount)
                {
                    CalculateDataFromLogData();
                    _isReadSensorData = true;
                }
            }
            return _isReadSensorData;

        }

        // BSBLE - This is done once we read the sensor data from the booster as the firmware version is read from the booster after that. 
        private void ParseFirmwareVersionFromBooster()
        {
            if (!string.IsNullOrEmpty(FirmwareVersion))
            {
                var firmware = FirmwareVersion.Replace(".", "");
                FirmwareMajorVersion = int.Parse(firmware.Substring(0, 1), CultureInfo.InvariantCulture);
                FirmwareMinorVersion = int.Parse(firmware.Substring(1, 1), CultureInfo.InvariantCulture);
            }
        }


        /// <summary>
        /// The timer tick is read from the data buffer only after the command is accepted.
        /// Otherwise TimeTick keeps its value.
        /// </summary>
        private async Task ReadTimerTick(CancellationToken token = default)
        {
            if (await Device.WriteCharacteristicAsync(GTDeviceServices.CommunicationService, GTDeviceCharacteristics.GattClientCommand, GTDeviceCommands.TimerTick, token))
            {
                TimeTick = await Device.GetIntValueAsync(GTDeviceServices.CommunicationService, GTDeviceCharacteristics.DataBuffer, token);
            }
        }

        // BSBLE - reading the log count
        private async Task ReadLogCount(CancellationToken token = default)
        {
            int samplesize = 0;

            samplesize = GlobalValues.IsSR3Sensor(ModelNumber) ? 4 : 2;

            await Device.ReadCharacteristicAsync(GTDeviceServices.CommunicationService, GTDeviceCharacteristics.BoosterSensorDataCount, token);
            var sensorDataCount = await Device.GetIntValueAsync(GTDeviceServices.CommunicationService, GTDeviceCharacteristics.BoosterSensorDataCount, token);
            LogCount = sensorDataCount / samplesize;
            SampleSize = samplesize;
        }

        /// <summary>
        /// Uses the same hex formatting as ReadBoosterStatus, so its result can be compared with
        /// the _boosterErrorCodes values.
        /// </summary>
        private async Task<string> ReadErrorValueFromBoosterBuffer(CancellationToken token = default)
        {
            var value = await Device.ReadCharacteristicAsync(GTDeviceServices.RangeExtenderCommunicationService, GTDeviceCharacteristics.BoosterDataBuffer, token);
            StringBuilder str = new StringBuilder(value.Length * 2);
            foreach (var b in value)
                str.AppendFormat("{0:x2}", b);
            str = str.Replace("-", "");
            return str.ToString();

        }

        // BSBLE - stopping the iPhone from getting the discovered sensors from the booster
        public async Task<bool> StopScanningForSensors(CancellationToken cancellationToken = default)
        {
            bool isStoppedScanning = false;
            try
            {
                await ReadBoosterStatus(cancellationToken);
                while (BoosterStatus.Equals(_boosterStatusValue["PreviousActionFailed"]))
                {
                    await CheckForError(cancellationToken);
                    await ReadBoosterStatus(cancellationToken);
                }

                // BSBLE - setting the read device characteristic such that we will not have any more scanned devices
                if (Device != null && Device.DeviceState != DeviceState.StoppedScanning)
                {
                    Device.SetDeviceState(DeviceState.StoppedScanning);
                    _isSubscribedToDiscoveredDevices = false;

                    isStoppedScanning = await Device.WriteCharacteristicAsync(GTDeviceServices.RangeExtenderCommunicationService, GTDeviceCharacteristics.BoosterCommand, GTDeviceCommands.StopSensorScanningFromBooster, cancellationToken);
                }
                return isStoppedScanning;
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                return false;
            }
        }

        // Without a device the booster counts as Disconnected, the state the sensor list waits
        // for before it connects to a booster it hears.
        public Enum.DeviceState BoosterState { get => Device?.DeviceState ?? DeviceState.Disconnected; }

        /// <summary>
        /// Returns true at once when the booster already reports ReadyDisconnected. Otherwise,
        /// unless the device is already marked Disconnected, it sends the disconnect and resends it
        /// while the booster still reports ReadyConnected, returning the last write result. A
        /// characteristic read failure counts as disconnected; other exceptions propagate.
        /// </summary>
        public async Task<bool> DisconnectSensor(CancellationToken token = default)
        {
            bool isSensorDisconnected = false;
            try
            {
                // BSBLE - reading the booster status to check whether the sensor is disconnected
                await ReadBoosterStatus(token);
                while (BoosterStatus.Equals(_boosterStatusValue["PreviousActionFailed"]))
                {
                    await CheckForError(token);
                    await ReadBoosterStatus(token);
                }
                if (BoosterStatus.Equals(_boosterStatusValue["ReadyDisconnected"]))
                {
                    Device.SetDeviceState(DeviceState.Disconnected);
                    _isReadSensorData = false;
                    return true;

                }

                // BSBLE - If already disconnected the don't need to disconnect, else we need to disconnect.
                else if (Device.DeviceState != DeviceState.Disconnected)
                {
                    isSensorDisconnected = await Device.WriteCharacteristicAsync(GTDeviceServices.RangeExtenderCommunicationService, GTDeviceCharacteristics.BoosterCommand, GTDeviceCommands.DisconnectConnectSensorFromBooster, token);
                    // A failure after the disconnect command is cleared first, so the loop below
                    // sees the booster's real state.
                    await ReadBoosterStatus(token);
                    while (BoosterStatus.Equals(_boosterStatusValue["PreviousActionFailed"]))
                    {
                        await CheckForError(token);
                        await ReadBoosterStatus(token);
                    }
                    while (BoosterStatus.Equals(_boosterStatusValue["ReadyConnected"]))
                    {
                        isSensorDisconnected = await Device.WriteCharacteristicAsync(GTDeviceServices.RangeExtenderCommunicationService, GTDeviceCharacteristics.BoosterCommand, GTDeviceCommands.DisconnectConnectSensorFromBooster, token);
                        await ReadBoosterStatus(token);
                    }
                    if (BoosterStatus.Equals(_boosterStatusValue["ReadyDisconnected"]))
                    {
                        Device.SetDeviceState(DeviceState.Disconnected);
                        _isReadSensorData = false;
                    }
                }
            }
            catch(DeviceCharacteristicReadException c)
            {
                isSensorDisconnected = true;
            }

            return isSensorDisconnected;
        }

        /// <summary>
        /// The SR3 branch also fills DataHumidity, so only that branch raises its change
        /// notification. Data is notified in both cases.
        /// </summary>
        public override void CalculateDataFromLogData()
        {
            int logDataCount = LogData.Count;
            // BSBLE - Calculating Sensor Data based on the Chip Software Version.
            if (GlobalValues.IsSR3Sensor(ModelNumber))
            {
                CalculateSmartRock3FromLogData(logDataCount);
                OnPropertyChanged(nameof(DataHumidity));
            }
            else
            {
                CalculateSmartRock2FromLogData(logDataCount);
            }
            OnPropertyChanged(nameof(Data));
        }

        // BSBLE - Calculating Sensor Data based on the Chip Software Version.
        private void CalculateSmartRock3FromLogData(int count)
        {
            for (int i = 0; i < count; i += 4)
            {
                if (i + 3 < count)
                {
                    int unixTimeStamp = LogData.GetRange(i, 2).ToIntFromLittleEndian();
                    float data1 = Equation.CalculateSmartRock3Temperature(LogData.GetRange(i + 2, 2).ToIntFromLittleEndian());
                    float data2 = Equation.CalculateOnBoardTemperature(unixTimeStamp);
                    Data.Add((float)Math.Round(data1, 2));
                    if (float.IsNaN(data2))
                    {
                        DataHumidity.Add(data2);
                    }
                    else
                    {
                        DataHumidity.Add((float)Math.Round(data2, 2));
                    }
                }
            }
        }

        // BSBLE - Calculating Sensor Data based on the Chip Software Version.
        private void CalculateSmartRock2FromLogData(int count)
        {
            for (int i = 0; i < count; i += 2)
            {
                if (i + 1 < count)
                {
                    float data1 = Equation.CalculateTemperature(LogData.GetRange(i, 2).ToIntFromLittleEndian());
                    Data.Add((float)Math.Round(data1, 2));
                }
            }
        }

        /// <summary>
        /// The device state is marked before the base teardown runs.
        /// </summary>
        public override void Disconnect()
        {
            Device?.SetDeviceState(DeviceState.Disconnected);
            base.Disconnect();
        }

        // BSBLE - This is the first step to get ModelNumber, Firmware verion, Hardware verion and Log Interval values from the Sensor if it is not already populated.
        private async Task ActivateReadSlaveCharacteristicForDeviceInfo(CancellationToken token = default)
        {
            try
            {
                _readSlaveActivated = await Device.WriteCharacteristicAsync(GTDeviceServices.RangeExtenderCommunicationService, GTDeviceCharacteristics.BoosterCommand, GTDeviceCommands.ReadSensorCharacteristicFromBooster, token);

                if (BoosterStatus.Equals(_boosterStatusValue["Busy"]))
                {
                    await ReadDeviceInfo(token);
                }
                else
                {
                    while (BoosterStatus.Equals(_boosterStatusValue["PreviousActionFailed"]))
                    {
                        await CheckForError(token);
                        await ReadBoosterStatus(token);
                    }
                    await ReadDeviceInfo(token);
                }
                Logger.Debug(BoosterStatus);
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }
        }

        // BSBLE - this is the next step of getting device informations.
        private async Task ReadDeviceInfo(CancellationToken token = default)
        {
            if (string.IsNullOrEmpty(ModelNumber))
            {
                byte[] bytes = GTDeviceCharacteristics.ModelNumberFromBooster.StringToByteArray();
                await WriteCharacteristicToBoosterBuffer(bytes, token);
                await Task.Delay(500);
                await ReadModelNumber(token);
            }
            if (string.IsNullOrEmpty(HardwareVersion))
            {
                await WriteHardwareVersion(token);
                await Task.Delay(500);
                await ReadHardwareVersion(token);
            }
            if (string.IsNullOrEmpty(FirmwareVersion))
            {
                await WriteFirmwareVersion(token);
                await Task.Delay(500);
                await ReadFirmwareVersion(token);
            }
        }

        /// <summary>
        /// Writes the device-name identifier so that a following ReadDeviceName finds the name in
        /// the buffer.
        /// </summary>
        private async Task WriteDeviceNameCharac()
        {
            byte[] bytes = GTDeviceCharacteristics.DeviceNameFromBooster.StringToByteArray();
            await WriteCharacteristicToBoosterBuffer(bytes);
        }
        private async Task ReadDeviceName()
        {
            if (string.IsNullOrEmpty(_connectedSensorName))
            {
                try
                {
                    var value = await ReadValueFromBoosterBuffer();
                    _connectedSensorName = value;
                }
                catch (Exception ex)
                {

                }
            }
        }

        private async Task WriteFirmwareVersion(CancellationToken token = default)
        {
            byte[] bytes = GTDeviceCharacteristics.FirmwareVersionFromBooster.StringToByteArray();
            await WriteCharacteristicToBoosterBuffer(bytes, token);
        }

        /// <summary>
        /// A read error is swallowed and leaves FirmwareVersion empty, so a later ReadDeviceInfo
        /// queries it again.
        /// </summary>
        private async Task ReadFirmwareVersion(CancellationToken token = default)
        {
            if (string.IsNullOrEmpty(FirmwareVersion))
            {
                try
                {
                    FirmwareVersion = await ReadValueFromBoosterBuffer(token);
                    ParseFirmwareVersion();
                }
                catch (Exception ex)
                {

                }
            }
        }

        private async Task WriteHardwareVersion(CancellationToken token = default)
        {
            byte[] bytes = GTDeviceCharacteristics.HardwareVersionFromBooster.StringToByteArray();
            await WriteCharacteristicToBoosterBuffer(bytes, token);
        }

        private async Task ReadHardwareVersion(CancellationToken token = default)
        {
            if (string.IsNullOrEmpty(HardwareVersion))
            {
                try
                {
                    var value = await ReadValueFromBoosterBuffer(token);
                    HardwareVersion = value;
                }
                catch (Exception ex)
                {

                }
            }
        }

        private async Task ReadModelNumber(CancellationToken token = default)
        {

            if (string.IsNullOrEmpty(ModelNumber))
            {
                try
                {
                    var value = await ReadValueFromBoosterBuffer(token);
                    ModelNumber = value;
                }
                catch (Exception ex)
                {

                }
            }
        }

        // BSBLE - Writing Characteristics to the BOOSTERDATABUFFER
        public async Task<bool> WriteCharacteristicToBoosterBuffer(byte[] characteristicUUID, CancellationToken token = default)
        {
            return await Device.WriteCharacteristicAsync(GTDeviceServices.RangeExtenderCommunicationService, GTDeviceCharacteristics.BoosterDataBuffer, characteristicUUID, token);
        }

        // BSBLE - reading the value from the BOOSTERDATABUFFER.
        private async Task<string> ReadValueFromBoosterBuffer(CancellationToken token = default)
        {
            var characteristicValue = await Device.ReadCharacteristicAsync(GTDeviceServices.RangeExtenderCommunicationService, GTDeviceCharacteristics.BoosterDataBuffer, token);
            var value = Encoding.Default.GetString(characteristicValue, 0, characteristicValue.Length);
            if (value.Equals("�"))
            {
                value = "";
            }
            return value;
        }

        /// <summary>
        /// Only a 2-byte reply is accepted, and only its first byte is used. For example, [0x0F,
        /// 0x00] gives an interval of 15. A reply of any other length leaves LogInterval as it was.
        /// </summary>
        private async Task ReadLogInterval(CancellationToken token = default)
        {
            if (await Device.WriteCharacteristicAsync(GTDeviceServices.CommunicationService, GTDeviceCharacteristics.GattClientCommand, GTDeviceCommands.ReadInterval, token))
            {
                try
                {
                    var log = await Device.ReadCharacteristicAsync(GTDeviceServices.CommunicationService, GTDeviceCharacteristics.DataBuffer, token);
                    if (log.Length > 0 && log.Length == 2)
                    {
                        LogInterval = log[0];
                        _isReadLogInterval = true;
                    }
                }
                catch (Exception e)
                {
                    // If there is an issue reading Log Interval, just set it to a default value based on the Sensor type
                    await ReadBoosterStatus(token);
                    await CheckForError(token);
                    // The fallback of 15 for SR3 models and 30 otherwise is used only when the
                    // read throws. If the status or error read in this handler throws, the
                    // exception reaches ReadDeviceInformation.
                    LogInterval = GlobalValues.IsSR3Sensor(ModelNumber) ? 15 : 30;
                    _isReadLogInterval = false;
                }
            }
        }

        /// <summary>
        /// The status byte is cast straight to the SensorStatus enum. The read uses _token.
        /// </summary>
        private async Task ReadSensorStatus()
        {
            var status = await Device.GetByteValueAsync(GTDeviceServices.CommunicationService, GTDeviceCharacteristics.BoosterSensorStatus, _token);
            SensorStatus = (SensorStatus)status;
        }

        /// <summary>
        /// Unlike SetUp, this replaces any existing device and does not rebuild _token or add the
        /// availability handler. A null argument is ignored.
        /// </summary>
        public async Task SetDevice(IBLEDevice device)
        {
            if (device != null)
            {
                Device = device;
            }
        }
    }
}
