/*
 * Models a Bluetooth LE smart sensor that reports temperature and relative humidity, built on
 * SmartSensorDevice. Activation unlocks the sensor and requires its status byte to read zero. It
 * then writes a set-interval command, the interval value and a start-logging command, and reads
 * the status back to confirm the sensor is Active. Reset erases flash only from the Inactive or
 * Active state. Live readings arrive through two characteristic subscriptions, while downloaded
 * log bytes are split into 4-byte samples that fill Data and DataHumidity.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.BLE.Exceptions;
using Core.Utility;
using Core.Utility.Extentions;

namespace Core.BLE.Models
{
    public class EvraVelDevice : SmartSensorDevice
    {

        private float relativeHumidity;

        public EvraVelDevice() : base()
        {
        }

        public EvraVelDevice(string deviceName) : base(deviceName)
        {
        }

        public EvraVelDevice(Services.IBLEDevice device) : base(device)
        {
        }

        public EvraVelDevice(EventArgs.DeviceDiscoveryInformation deviceDiscoveryInformation) : base(deviceDiscoveryInformation)
        {
        }

        #region Properties

        public float RelativeHumidity
        {
            get => relativeHumidity;
            // Within this class only the humidity subscription assigns this, and each assignment
            // raises a change notification for bound views.
            private set
            {
                relativeHumidity = value;
                OnPropertyChanged(nameof(RelativeHumidity));
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// The interval is in minutes, from 0 to 1440 inclusive; 1441 throws ArgumentException
        /// before any Bluetooth traffic, because the check sits outside the try. Every later
        /// failure, including a non-idle sensor, yields false instead of an exception.
        /// </summary>
        public async Task<bool> ActivateSensorAsync(int interval, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (interval < 0 || interval > 1440)//0 - 24hrs
            {
                throw new ArgumentException("Value in minutes must be between 0 and 1440", nameof(interval));
            }

            try
            {
                await UnlockAsync();// Unlocking the Sensor so that we can operate the Sensor  

                // A status byte other than zero means the sensor is not idle; the exception raised
                // here is caught below and becomes a false result.
                if (await Device.GetByteValueAsync(GTDeviceServices.DeviceStatusService, GTDeviceCharacteristics.DeviceStatus, cancellationToken) != 0)
                {
                    throw new InvalidSensorStatusException("Sensor was not idle");
                }
                // The order matters: the command selects what the data buffer means, and logging
                // starts only after the interval is written. Any write that returns false stops
                // the sequence, but earlier writes stay applied on the sensor.
                if (!await Device.WriteCharacteristicAsync(GTDeviceServices.CommunicationService,
                    GTDeviceCharacteristics.GattClientCommand, GTDeviceCommands.SetInterval, cancellationToken))
                {
                    return false;
                }
                if (!await Device.WriteCharacteristicAsync(GTDeviceServices.CommunicationService,
                    GTDeviceCharacteristics.DataBuffer, ((ushort)interval).ToLittleEndianBytes(), cancellationToken))
                {
                    return false;
                }
                if (!await Device.WriteCharacteristicAsync(GTDeviceServices.CommunicationService,
                    GTDeviceCharacteristics.GattClientCommand, GTDeviceCommands.StartLogging, cancellationToken))
                {
                    return false;
                }
                // The sequence commands is complete, let's verify that the status is set
                await ReadSensorStatusAsync();  // read the sensor status after activating
                // Success is judged by the status read back from the sensor, not by whether the
                // writes succeeded.
                return SensorStatus == SensorStatus.Active;
            }
            catch (Exception ex)
            {
                // Cancellation is not logged but still ends in false.
                if (!(ex is OperationCanceledException))
                {
                    Logger.Debug(ex);
                }
            }

            return false;
        }

        public async Task<bool> ResetSensorAsync(CancellationToken cancellationToken = default(CancellationToken))
        {

            try
            {
                await UnlockAsync();
                await ReadSensorStatusAsync();

                //Sensor spec: the sensor allows to reset the sensor only in 2 states: Inactive and Active
                if (SensorStatus != SensorStatus.Inactive && SensorStatus != SensorStatus.Active)
                {
                    // The message carries only the status name, and the catch below turns this
                    // into false.
                    throw new InvalidSensorStatusException($"{SensorStatus}");
                }

                if (await Device.WriteCharacteristicAsync(GTDeviceServices.CommunicationService,
                    GTDeviceCharacteristics.GattClientCommand, GTDeviceCommands.EraseFlash, cancellationToken))
                {
                    // Success requires both that the erase command is accepted and that the status
                    // byte reads 0x00 afterwards.
                    if (await Device.GetByteValueAsync(GTDeviceServices.DeviceStatusService, GTDeviceCharacteristics.DeviceStatus, cancellationToken) == 0x00)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                if (!(ex is OperationCanceledException))
                {
                    Logger.Debug(ex);
                }
            }

            return false;
        }

        public override FirmwareSupportStatus GetFirmwareSupportStatus()
        {
            return FirmwareSupportStatus.Supported;
        }

        public override bool SupportsPartialDownloading => true;

        protected override async Task SubscribeCharacteristicsAsync()
        {
            // Temperature sensor notification
            await Device.SubscribeCharacteristicAsync(GTDeviceServices.DeviceDataService, GTDeviceCharacteristics.TemperatureSensor1, value =>
            {
                // The notification bytes are read as a big-endian integer and converted to degrees
                // by the shared equation.
                var temperatureRawValue = value.ToIntFromBigEndian();
                Temperature = Equation.CalculateEvraVel2Temperature(temperatureRawValue);

            });
            await Device.SubscribeCharacteristicAsync(GTDeviceServices.DeviceDataService, GTDeviceCharacteristics.RelativeHumidity, value =>
            {
                var relativeRawValue = value.ToIntFromBigEndian();
                RelativeHumidity = Equation.CalculateEvraVel2RelativeHumidity(relativeRawValue);

            });
        }
        #endregion

        #region implicit properties

        /// <summary>
        /// This is a public static array, so its contents can be replaced by any caller.
        /// </summary>
        public static Guid[] ServiceIdentifiers = { new Guid("e3cc78d7-de67-4264-6999-e143957be71f") };

        public override DeviceType DeviceType => DeviceType.EvraVel2;

        /// <summary>
        /// Each logged sample holds 2 temperature bytes followed by 2 humidity bytes.
        /// </summary>
        public override int SampleSize => 4;

        public override int MaximumSampleCount => 2500;
        #endregion

        public override void CalculateDataFromLogData()
        {
            int count = LogData.Count;
            for (int i = 0; i < count; i += 4)
            {
                // A trailing partial sample is skipped; with 10 bytes, samples start at 0 and 4,
                // and bytes 8 and 9 are ignored.
                if (i + 3 < count)
                {
                    var t = LogData.GetRange(i, 2).ToIntFromBigEndian();//get value of byte 0
                    var d = LogData.GetRange(i + 2, 2).ToIntFromBigEndian(); //get value of byte 2

                    var temperature = Equation.CalculateEvraVel2Temperature(t);
                    var relativeHumidity = Equation.CalculateEvraVel2RelativeHumidity(d);

                    // Values are rounded to two decimals and appended to the existing lists, which
                    // this method does not clear first.
                    Data.Add((float)Math.Round(temperature,2));
                    DataHumidity.Add((float)Math.Round(relativeHumidity, 2));

                }
            }
            // Change notifications are raised once after the loop rather than once per sample.
            OnPropertyChanged(nameof(Data));
            OnPropertyChanged(nameof(DataHumidity));
        }
    }
}
