/*
 * Models a SmartConcrete sensor on SmartSensorDevice, where GlobalValues.IsSR3Sensor(ModelNumber)
 * picks one of two data formats. That check sets the sample capacity and size, which
 * characteristics feed live readings, and how LogData bytes decode into Data and, for SR3,
 * DataHumidity. Every firmware version is reported as supported.
 */
using System;
using System.Threading.Tasks;
using Core.BLE.EventArgs;
using Core.Utility;
using Core.Utility.Extentions;
using Sentry;

namespace Core.BLE.Models
{
	public class SmartConcreteDevice : SmartSensorDevice
	{
		public SmartConcreteDevice ()
		{
		}

		public SmartConcreteDevice (DeviceDiscoveryInformation deviceDiscoveryInformation) : base (
			deviceDiscoveryInformation)
		{
		}

		public override DeviceType DeviceType => DeviceType.SmartConcrete;

		
		public override FirmwareSupportStatus GetFirmwareSupportStatus ()
		{
			return FirmwareSupportStatus.Supported;
		}
		
		/// <summary>
		/// Paired with SampleSize, the SR3 capacity is 2500 × 4 = 10000 bytes; otherwise it is 2800
		/// × 2 = 5600 bytes.
		/// </summary>
		public override int MaximumSampleCount
		{
			get
			{
				if (GlobalValues.IsSR3Sensor(ModelNumber))
				{
					return 2500;
				}
				return 2800;
			}
		}

		public override int SampleSize
		{
			get
			{
				if (GlobalValues.IsSR3Sensor(ModelNumber))
				{
					return 2+2;
				}
				return 2;
			}
		}

		/// <summary>
		/// SR3 devices allow partial downloading at any firmware version; others need major version
		/// 2 or later.
		/// </summary>
		public override bool SupportsPartialDownloading => GlobalValues.IsSR3Sensor(ModelNumber) || (FirmwareMajorVersion >= 2);

		/// <summary>
		/// For SR3, the RelativeHumidity characteristic is decoded with CalculateOnBoardTemperature
		/// and stored in OnBoardTemperature, not as a humidity value.
		/// </summary>
		protected override async Task SubscribeCharacteristicsAsync ()
		{
			if (GlobalValues.IsSR3Sensor(ModelNumber))
			{
				await Device.SubscribeCharacteristicAsync (GTDeviceServices.DeviceDataService,
					GTDeviceCharacteristics.TemperatureSensor1, value =>
					{
						Temperature = Equation.CalculateSmartRock3Temperature(value.ToIntFromLittleEndian());
					});
				await Device.SubscribeCharacteristicAsync (GTDeviceServices.DeviceDataService,
					GTDeviceCharacteristics.RelativeHumidity, value =>
					{
						OnBoardTemperature = Equation.CalculateOnBoardTemperature(value.ToIntFromLittleEndian());
					});
			}
			else
			{
				await Device.SubscribeCharacteristicAsync (GTDeviceServices.DeviceDataService,
					GTDeviceCharacteristics.TemperatureSensor1, value =>
					{
						Temperature = Equation.CalculateTemperature(value.ToIntFromLittleEndian());
					});
			}
		}

		/// <summary>
		/// Appends to Data, and to DataHumidity for SR3, without clearing either list first, then
		/// raises OnPropertyChanged for each list it filled.
		/// </summary>
		public override void CalculateDataFromLogData ()
		{
			var count = LogData.Count;
			if (GlobalValues.IsSR3Sensor(ModelNumber))
			{
				CalculateSmartRock3FromLogData(count);
				OnPropertyChanged(nameof(DataHumidity));
			}
			else
			{
				CalculateSmartRock2FromLogData(count);
			}
			OnPropertyChanged(nameof(Data));
		}
		
		/// <summary>
		/// Reads 4-byte records, each an on-board raw value followed by a temperature, and skips a
		/// partial tail: with 10 bytes only offsets 0 and 4 decode, since at offset 8 the check 11
		/// &lt; 10 fails.
		/// </summary>
		private void CalculateSmartRock3FromLogData (int count)
		{
			for (var i = 0; i < count; i += 4)
			{
				if (i + 3 < count)
				{
					var humidity = LogData.GetRange(i, 2).ToIntFromLittleEndian();
					var temperature = Equation.CalculateSmartRock3Temperature(LogData.GetRange(i + 2, 2).ToIntFromLittleEndian());
                    var onBoardTemp = Equation.CalculateOnBoardTemperature(humidity);
                    
					Data.Add((float) Math.Round(temperature, 2));
					if (Single.IsNaN(onBoardTemp))
					{
						DataHumidity.Add(Single.NaN);
					}
					else
					{
						DataHumidity.Add((float) Math.Round(onBoardTemp, 2));
					}
				}
			}
		}
		
		/// <summary>
		/// Reads 2-byte records and ignores an odd trailing byte: with 5 bytes, only offsets 0 and
		/// 2 decode.
		/// </summary>
		private void CalculateSmartRock2FromLogData (int count)
		{
			for (var i = 0; i < count; i += 2)
			{
				if (i + 1 < count)
				{
					var temperature = Equation.CalculateTemperature(LogData.GetRange(i, 2).ToIntFromLittleEndian());
					Data.Add((float) Math.Round(temperature, 2));
				}
			}
		}

		public static Guid[] ServiceIdentifiers =
		{
			new Guid("c3abd5b2-1943-43f1-9e5e-b265eb66fa6d"), new Guid("5bf70c42-b9bf-4b3c-8e93-0665b509358c"), new Guid("e4674086-0d75-11eb-adc1-0242ac120002")
		};
	}
}
