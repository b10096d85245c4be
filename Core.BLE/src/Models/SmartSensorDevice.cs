using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.BLE.Enum;
using Core.BLE.EventArgs;
using Core.BLE.Services;
using Core.Utility;
using Core.Utility.Extentions;

namespace Core.BLE.Models
{
    /// <summary>
    /// A logging sensor: what the app shows about it (SensorName, SensorPath), its live readings,
    /// and the download of its log. LogData holds the raw log bytes as read; the device classes
    /// turn them into Data (temperatures) and DataHumidity (second series) in
    /// CalculateDataFromLogData.
    /// </summary>
    public class SmartSensorDevice : LannelorDevice
    {
        public SmartSensorDevice()
        {
        }

        public SmartSensorDevice(string deviceName) : base(deviceName)
        {
        }

        public SmartSensorDevice(IBLEDevice device) : base(device)
        {
        }

        public SmartSensorDevice(DeviceDiscoveryInformation deviceDiscoveryInformation) : base(deviceDiscoveryInformation)
        {
        }

        #region Properties

        private string sensorName;
        public string SensorName
        {
            get => sensorName;
            set
            {
                sensorName = value;
                OnPropertyChanged();
            }
        }

        private string sensorPath;
        /// <summary>
        /// Where the sensor sits in the app, e.g. "Project > Section".
        /// </summary>
        public string SensorPath
        {
            get => sensorPath;
            set
            {
                sensorPath = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Bluetooth service of the app, for availability changes.
        /// </summary>
        protected IBLEServiceManager BLEService => ServiceLocator.GetService<IBLEServiceManager>();

        private float temperature;
        /// <summary>
        /// Live cable temperature in °C.
        /// </summary>
        public float Temperature
        {
            get => temperature;
            protected set
            {
                temperature = value;
                OnPropertyChanged();
            }
        }

        private float onBoardTemperature;
        /// <summary>
        /// Live on-board temperature in °C (SR3 sensors).
        /// </summary>
        public float OnBoardTemperature
        {
            get => onBoardTemperature;
            protected set
            {
                onBoardTemperature = value;
                OnPropertyChanged();
            }
        }

        public SensorStatus SensorStatus { get; protected set; } = SensorStatus.Unknown;

        /// <summary>
        /// Minutes between two log records.
        /// </summary>
        public int LogInterval { get; protected set; }

        /// <summary>
        /// Minutes since the sensor wrote its last log record.
        /// </summary>
        public int TimeTick { get; protected set; }

        /// <summary>
        /// Battery voltage.
        /// </summary>
        public double Battery { get; protected set; }

        public int? ResetCount { get; protected set; }

        public int? ResetCause { get; protected set; }

        public int? ErrorCause { get; protected set; }

        private int logCount;
        /// <summary>
        /// Number of records the sensor holds.
        /// </summary>
        public int LogCount
        {
            get => logCount;
            protected set
            {
                logCount = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Index of the first record of this download: 0 for a full download, the number of
        /// records the app already has for a partial one.
        /// </summary>
        public int StartingLogCount { get; protected set; }

        /// <summary>
        /// Records read so far, counted from the start of the log, so a download is complete when
        /// it reaches LogCount. Raise PropertyChanged for it when LogData grows.
        /// </summary>
        public int DownloadCount => SampleSize > 0 ? StartingLogCount + LogData.Count / SampleSize : StartingLogCount;

        private int sampleSize = 2;
        /// <summary>
        /// Bytes per log record.
        /// </summary>
        public virtual int SampleSize
        {
            get => sampleSize;
            set => sampleSize = value;
        }

        public virtual int MaximumSampleCount => GlobalValues.IsSR3Sensor(ModelNumber) ? 2500 : 2800;

        /// <summary>
        /// Whether the sensor can send its log from a given record on.
        /// </summary>
        public virtual bool SupportsPartialDownloading { get; set; }

        public List<byte> LogData { get; } = new List<byte>();

        public List<float> Data { get; } = new List<float>();

        public List<float> DataHumidity { get; } = new List<float>();

        /// <summary>
        /// How the last download ended, with a short description; Complete when the whole log
        /// was read.
        /// </summary>
        public Dictionary<DownloadResponseType, string> DownloadResponse { get; } = new Dictionary<DownloadResponseType, string>();

        public bool IsCancelledReadSensorDataAsync { get; protected set; }

        #endregion Properties

        #region To override by device type

        /// <summary>
        /// Turns LogData into Data and DataHumidity, appending to them.
        /// </summary>
        public virtual void CalculateDataFromLogData()
        {
        }

        /// <summary>
        /// Subscribes the live readings after a connection; nothing by default.
        /// </summary>
        protected virtual Task SubscribeCharacteristicsAsync()
        {
            return Task.CompletedTask;
        }

        #endregion To override by device type

        #region Connection

        /// <summary>
        /// Called by BLEManager once the device is connected and its services are loaded. The
        /// device information comes first, as the live values are decoded by model. A failing
        /// read or subscription is logged; the connection stays usable for downloads.
        /// </summary>
        internal async Task OnConnectedAsync()
        {
            try
            {
                await ReadDeviceInformationAsync();
                await SubscribeCharacteristicsAsync();
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }
        }

        /// <summary>
        /// When Bluetooth goes off, pending operations are cancelled and the device counts as
        /// disconnected.
        /// </summary>
        protected void BluetoothAvailabilityChanged(object sender, BluetoothAvailabilityChangedEventArgs e)
        {
            if (e.BluetoothAvailability == BluetoothAvailability.BluetoothDisabled)
            {
                Device?.CancelEverythingAndReInitialize();
                Device?.SetDeviceState(DeviceState.Disconnected);
            }
        }

        #endregion Connection

        #region Commands

        /// <summary>
        /// Sensors accept commands only after this unlock.
        /// </summary>
        protected async Task<bool> UnlockAsync(CancellationToken cancellationToken = default)
        {
            Device.SetDeviceState(DeviceState.Unlocking);
            var unlocked = await Device.WriteCharacteristicAsync(GTDeviceServices.CommunicationService,
                GTDeviceCharacteristics.GattClientCommand, GTDeviceCommands.UnlockV40, cancellationToken);
            if (unlocked)
            {
                Device.SetDeviceState(DeviceState.Unlocked);
            }
            return unlocked;
        }

        /// <summary>
        /// Reads the status byte into SensorStatus.
        /// </summary>
        protected async Task<SensorStatus> ReadSensorStatusAsync(CancellationToken cancellationToken = default)
        {
            var status = await Device.GetByteValueAsync(GTDeviceServices.DeviceStatusService,
                GTDeviceCharacteristics.DeviceStatus, cancellationToken);
            SensorStatus = (SensorStatus)status;
            return SensorStatus;
        }

        /// <summary>
        /// Writes a command and reads its reply from the data buffer as a little-endian number.
        /// </summary>
        private async Task<int?> ReadCommandReplyAsync(byte[] command, CancellationToken cancellationToken)
        {
            if (!await Device.WriteCharacteristicAsync(GTDeviceServices.CommunicationService,
                GTDeviceCharacteristics.GattClientCommand, command, cancellationToken))
            {
                return null;
            }
            return await Device.GetIntValueAsync(GTDeviceServices.CommunicationService,
                GTDeviceCharacteristics.DataBuffer, cancellationToken);
        }

        #endregion Commands

        #region Download

        /// <summary>
        /// Downloads the log over a direct connection (the device must be connected). With
        /// previousLogCount above 0, the records the app already has, a sensor that supports it
        /// sends only the newer ones. characteristics may hold ModelNumber, HardwareVersion and
        /// LogInterval known from the database. Returns true when the whole log was read; Data and
        /// DataHumidity then hold the new readings. On false, LogData keeps what arrived.
        /// </summary>
        public async Task<bool> ReadSensorDataAsync(ushort previousLogCount = 0, CancellationToken cancellationToken = default, Dictionary<string, string> characteristics = null)
        {
            var token = Device?.GetCombinedSource(cancellationToken)?.Token ?? cancellationToken;

            IsCancelledReadSensorDataAsync = false;
            DownloadResponse.Clear();
            LogData.Clear();
            Data.Clear();
            DataHumidity.Clear();
            StartingLogCount = 0;

            try
            {
                if (Device == null)
                {
                    return false;
                }

                UseKnownCharacteristics(characteristics);

                await UnlockAsync(token);

                Device.SetDeviceState(DeviceState.ReadingDeviceInformation);
                await ReadDeviceInformationAsync(token);
                await ReadLogInformationAsync(token);

                if (LogCount > 0)
                {
                    Device.SetDeviceState(DeviceState.DownloadingData);
                    await ReadLogDataAsync(previousLogCount, token);
                }

                if (DownloadCount >= LogCount)
                {
                    CalculateDataFromLogData();
                    DownloadResponse[DownloadResponseType.Complete] = $"{DownloadCount - StartingLogCount} records read, {LogCount} on the sensor";
                    Device.SetDeviceState(DeviceState.DataReadCompleted);
                    return true;
                }

                if (!DownloadResponse.ContainsKey(DownloadResponseType.BAD_DATA))
                {
                    DownloadResponse[DownloadResponseType.INCOMPLETE_DOWNLOAD] = $"{DownloadCount} of {LogCount} records read";
                }
            }
            catch (OperationCanceledException ex)
            {
                IsCancelledReadSensorDataAsync = token.IsCancellationRequested;
                if (!IsCancelledReadSensorDataAsync)
                {
                    // Cancelled by the link or a timeout, not by the app.
                    DownloadResponse[DownloadResponseType.CANCELLATION_NOT_REQUESTED] = ex.Message;
                }
                Logger.Message(ex.Message);
            }
            catch (Exception ex)
            {
                IsCancelledReadSensorDataAsync = token.IsCancellationRequested;
                DownloadResponse[DownloadResponseType.INCOMPLETE_DOWNLOAD] = ex.Message;
                Logger.Debug(ex);
            }

            return false;
        }

        /// <summary>
        /// Takes values the caller already knows. The stored firmware version has no dots, so it
        /// is not taken; the device's own is read instead.
        /// </summary>
        private void UseKnownCharacteristics(Dictionary<string, string> characteristics)
        {
            if (characteristics == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(ModelNumber) &&
                characteristics.TryGetValue(CommunicationCharacteristics.ModelNumber.ToString(), out var modelNumber) &&
                !string.IsNullOrEmpty(modelNumber))
            {
                ModelNumber = modelNumber;
            }
            if (string.IsNullOrEmpty(HardwareVersion) &&
                characteristics.TryGetValue(CommunicationCharacteristics.HardwareVersion.ToString(), out var hardwareVersion) &&
                !string.IsNullOrEmpty(hardwareVersion))
            {
                HardwareVersion = hardwareVersion;
            }
            if (characteristics.TryGetValue(GTConstant.LogInterval, out var logInterval) &&
                int.TryParse(logInterval, out var minutes))
            {
                LogInterval = minutes;
            }
        }

        /// <summary>
        /// Log interval, record count, time since the last record, status, battery and error
        /// counters, in that order. The count comes in bytes and is divided by SampleSize, which
        /// depends on the model number read before.
        /// </summary>
        private async Task ReadLogInformationAsync(CancellationToken token)
        {
            try
            {
                var interval = await ReadCommandReplyAsync(GTDeviceCommands.ReadInterval, token);
                if (interval > 0)
                {
                    LogInterval = interval.Value;
                }
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                Logger.Debug(ex);
            }
            if (LogInterval <= 0)
            {
                LogInterval = GlobalValues.IsSR3Sensor(ModelNumber) ? 15 : 30;
            }

            var loggedBytes = await Device.GetIntValueAsync(GTDeviceServices.DeviceStatusService,
                GTDeviceCharacteristics.InternalLoggerCounter, token);
            LogCount = SampleSize > 0 ? loggedBytes / SampleSize : 0;

            TimeTick = await ReadCommandReplyAsync(GTDeviceCommands.TimerTick, token) ?? 0;

            await ReadSensorStatusAsync(token);

            try
            {
                var batteryRaw = await Device.GetIntValueAsync(GTDeviceServices.DeviceStatusService,
                    GTDeviceCharacteristics.BatteryLevel, token);
                Battery = GlobalValues.IsSR3Sensor(ModelNumber)
                    ? Equation.calculateSmartRock3BatteryLevel(batteryRaw)
                    : Equation.calculateBatteryLevel(batteryRaw);
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                Logger.Debug(ex);
            }

            try
            {
                // Reply bytes, lowest first: reset count, reset cause, error cause.
                var errorStatus = await ReadCommandReplyAsync(GTDeviceCommands.ReadErrorStatus, token);
                if (errorStatus.HasValue)
                {
                    ResetCount = errorStatus.Value & 0xFF;
                    ResetCause = (errorStatus.Value >> 8) & 0xFF;
                    ErrorCause = (errorStatus.Value >> 16) & 0xFF;
                }
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                Logger.Debug(ex);
            }
        }

        /// <summary>
        /// Sends ReadLog (and the byte offset of the first wanted record for a partial download),
        /// then reads the data buffer until the log is complete or the sensor sends nothing more.
        /// A chunk that is not a whole number of records ends the read as bad data.
        /// </summary>
        private async Task ReadLogDataAsync(ushort previousLogCount, CancellationToken token)
        {
            bool partial = SupportsPartialDownloading && previousLogCount > 0 && previousLogCount <= LogCount;
            StartingLogCount = partial ? previousLogCount : 0;

            if (!await Device.WriteCharacteristicAsync(GTDeviceServices.CommunicationService,
                GTDeviceCharacteristics.GattClientCommand, GTDeviceCommands.ReadLog, token))
            {
                return;
            }

            if (partial)
            {
                var startIndex = ((ushort)(StartingLogCount * SampleSize)).ToLittleEndianBytes();
                if (!await Device.WriteCharacteristicAsync(GTDeviceServices.CommunicationService,
                    GTDeviceCharacteristics.DataBuffer, startIndex, token))
                {
                    // Without the offset the sensor sends its whole log.
                    StartingLogCount = 0;
                }
            }

            Device.SetDeviceState(DeviceState.ReadingLogData);
            while (DownloadCount < LogCount)
            {
                token.ThrowIfCancellationRequested();

                var chunk = await Device.ReadCharacteristicAsync(GTDeviceServices.CommunicationService,
                    GTDeviceCharacteristics.DataBuffer, token);
                if (chunk == null || chunk.Length == 0)
                {
                    break;
                }
                if (chunk.Length % SampleSize != 0)
                {
                    DownloadResponse[DownloadResponseType.BAD_DATA] = $"Chunk of {chunk.Length} bytes for records of {SampleSize}";
                    break;
                }

                // Records past LogCount are not kept.
                int wanted = (LogCount - DownloadCount) * SampleSize;
                LogData.AddRange(chunk.Length > wanted ? chunk.AsSpan(0, wanted).ToArray() : chunk);
                OnPropertyChanged(nameof(DownloadCount));
            }
        }

        #endregion Download
    }
}
