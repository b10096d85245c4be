/*
 * Simulates a sensor device in memory, answering reads and writes against characteristic IDs from
 * public properties rather than a radio link. A write to the data buffer sets DataIndex from the
 * written offset. Each later read of the buffer returns the next DataBytes entry until Data.Length
 * is reached; it then resets and copies SensorFinalStatus into SensorCurrentStatus. Writing the
 * read-log command marks the sensor Active, so the status seen through GetByteValueAsync moves
 * from Active to the final status as the data is drained. Callers fill Data, DataBytes and the
 * version and status properties before use.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.BLE.Enum;
using Core.BLE.EventArgs;
using Core.BLE.Models;
using Core.Utility.Extentions;

namespace Core.BLE.Services.Mock
{
    public class IDeviceMock : IBLEDevice
    {
        /// <summary>
        /// Starts as Limited. It is changed only by SetDeviceState and by the Connect and
        /// Disconnect methods that call it.
        /// </summary>
        private DeviceState deviceState = DeviceState.Limited;
        private bool disposedValue;

        /// <summary>
        /// Entries returned in turn by buffer reads, indexed by DataIndex. It must hold at least
        /// Data.Length entries, because reads stop only when DataIndex reaches Data.Length.
        /// </summary>
        public List<byte[]> DataBytes { get; set; } = new();

        public IDeviceMock()
        {
            Id = new Guid();
        }

        public int SampleSize { get; set; }
        public Guid Id { get; set; }
        public string Name { get; set; }
        public float[] Data { get; set; }
        public int TimeTick { get; set; }
        public int LogInterval { get; set; }
        /// <summary>
        /// Next DataBytes entry that a buffer read returns. A buffer write sets it, and it is reset
        /// to 0 when Data.Length is reached.
        /// </summary>
        public int DataIndex { get; set; }
        public string ModelNumber { get; set; }
        public string HardwareVersion { get; set; }
        public string FirewareVersion { get; set; }
        public float Temperature { get; set; }

        public object NativeDevice { get; set; }

        public byte SensorCurrentStatus { get; set; }
        public Models.SensorStatus SensorFinalStatus { get; set; }
        public float liveTemperature { get; set; }
        public byte[] liveTemperatureBytes { get; set; }

        public int StartingIndex { get; set; }
        public Guid writeID { get; set; }
        /// <summary>
        /// Last payload written. GetIntValueAsync uses it to choose which value a DataBuffer read
        /// reports.
        /// </summary>
        public byte[] writeCommand { get; set; }
        public CancellationTokenSource TokenSource { get; set; }

        public DeviceState DeviceState
        {
            get
            {
                return deviceState;
            }

            private set
            {
                deviceState = value;
            }
        }

        /// <summary>
        /// Starts with an empty handler, so changeState can raise the event with no subscribers and
        /// without a null check.
        /// </summary>
        public event EventHandler<DeviceStateChangedEventArgs> DeviceStateChanged = delegate { };

        #region AI Changes

        public Models.SensorStatus DeviceOnlineStatus
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Only records disposal. Nothing is released, and repeated calls do nothing further.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        /// <summary>
        /// Raises DeviceStateChanged with the new state but leaves DeviceState unchanged;
        /// SetDeviceState does the reverse.
        /// </summary>
        public void changeState(DeviceState newState)
        {
            DeviceStateChanged(this, new DeviceStateChangedEventArgs() { deviceState = newState });
        }

        public void readData(float[] logData)
        {
            int size = 0;
            for (var i = 0; i < logData.Length; i++)
            {
                if (i + 1 < logData.Length)
                {
                    size++;
                }
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }

        public void Connect(ConnectParameters connectParameters)
        {
            SetDeviceState(DeviceState.Connected);
        }

        public void Connect(ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            SetDeviceState(DeviceState.Connected);
        }

        public void Disconnect()
        {
            SetDeviceState(DeviceState.Disconnected);
        }

        public async Task<bool> LoadServicesAsync(CancellationToken cancellationToken)
        {
            return true;
        }

        /// <summary>
        /// Changes the state without raising DeviceStateChanged.
        /// </summary>
        public void SetDeviceState(DeviceState state)
        {
            deviceState = state;
        }

        public void SetCancellationToken(CancellationToken token)
        {
            throw new NotImplementedException();
        }

        public async Task ReadDataAsync(CancellationToken cancellationToken)
        {
            // Delegates to ReadAsync, which walks Data and throws if Data is null.
            await ReadAsync();
        }

        public async Task ReadAsync()
        {
            int size = 0;
            for (var i = 0; i < Data.Length; i++)
            {
                if (i + 1 < Data.Length)
                {
                    size++;
                }
            }
        }

        /// <summary>
        /// serviceId is ignored. The value is chosen by characteristic ID alone, and any other ID
        /// gives null.
        /// </summary>
        public async Task<string> GetStringValueAsync(Guid serviceId, Guid characteristicId, CancellationToken cancellationToken)
        {
            if (characteristicId == GTDeviceCharacteristics.FirmwareVersion)
            {
                return FirewareVersion;
            }
            else if (characteristicId == GTDeviceCharacteristics.ModelNumber)
            {
                return ModelNumber;
            }
            else if (characteristicId == GTDeviceCharacteristics.HardwareVersion)
            {
                return HardwareVersion;
            }

            return null;
        }

        public async Task<int> GetIntValueAsync(Guid serviceId, Guid characteristicId, CancellationToken cancellationToken)
        {
            if (characteristicId == GTDeviceCharacteristics.InternalLoggerCounter)
            {
                // Reports the logged count as Data.Length * SampleSize. For example, 50 values
                // with SampleSize 2 give 100.
                return Data.Length * SampleSize;
            }
            else if (characteristicId == GTDeviceCharacteristics.DataBuffer && writeCommand == GTDeviceCommands.ReadInterval)
            {
                return LogInterval;
            }
            else if (characteristicId == GTDeviceCharacteristics.DataBuffer && writeCommand == GTDeviceCommands.TimerTick)
            {
                return TimeTick;
            }

            // Unknown IDs, or commands other than those two, give 0.
            return 0;
        }

        public async Task<byte> GetByteValueAsync(Guid serviceId, Guid characteristicId, CancellationToken cancellationToken)
        {
            if (characteristicId == GTDeviceCharacteristics.DeviceStatus)
            {
                return SensorCurrentStatus;
            }

            return 0;
        }

        public async Task<byte[]> ReadCharacteristicAsync(Guid serviceId, Guid characteristicId, CancellationToken cancellationToken = default)
        {
            if (characteristicId == GTDeviceCharacteristics.DataBuffer)
            {
                // With Data of length 3 and DataIndex 1, successive reads return DataBytes[1],
                // DataBytes[2], then null. The null read resets DataIndex to 0 and moves the
                // status to SensorFinalStatus.
                if (DataIndex >= Data.Length)
                {
                    DataIndex = 0;
                    SensorCurrentStatus = (byte)SensorFinalStatus;
                    return null;
                }

                return DataBytes[DataIndex++];
            }
            else
            {
                // Other characteristics return the four bytes of an int zero.
                return BitConverter.GetBytes(0);
            }
        }

        public async Task<bool> WriteCharacteristicAsync(Guid serviceId, Guid characteristicId, object data, CancellationToken cancellationToken = default)
        {
            writeID = characteristicId;
            // Throws InvalidCastException if data is not a byte array; by then only writeID has
            // changed.
            writeCommand = (byte[])data;
            // This compares references, so only the ReadLog array instance itself sets the sensor
            // Active.
            if (data == GTDeviceCommands.ReadLog)
            {
                SensorCurrentStatus = (byte)Models.SensorStatus.Active;
            }

            if (characteristicId == GTDeviceCharacteristics.DataBuffer)
            {
                var value = (byte[])data;
                // The written offset is halved with integer division. An offset of 8 starts
                // reading at DataBytes[4], and 7 rounds down to 3.
                StartingIndex = value.ToIntFromLittleEndian() / 2;
                DataIndex = StartingIndex;
            }

            return true;
        }

        /// <summary>
        /// Calls the callback once, immediately, with liveTemperatureBytes when the ID is
        /// TemperatureSensor1. No subscription is kept, and other IDs do nothing.
        /// </summary>
        public async Task SubscribeCharacteristicAsync(Guid serviceId, Guid characteristicId, Action<byte[]> callback)
        {
            if (characteristicId == GTDeviceCharacteristics.TemperatureSensor1)
            {
                callback.Invoke(liveTemperatureBytes);
            }
        }

        public Task UnSubscribeCharacteristicAsync(Guid characteristicId, Action<byte[]> callback)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Calls made through the IBLEDevice interface reach this explicit implementation and
        /// throw. Calls on IDeviceMock itself use the public void Connect overloads.
        /// </summary>
        Task<bool> IBLEDevice.Connect(ConnectParameters connectParameters, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        #endregion AI Changes
    }
}
