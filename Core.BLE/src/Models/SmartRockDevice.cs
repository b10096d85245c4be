/*
 * Models a SmartRock sensor on SmartSensorDevice, decoding live and logged readings in either an
 * SR3 format or a two-byte temperature format, chosen by GlobalValues.IsSR3Sensor(ModelNumber).
 * Firmware support is judged from DeviceName, ModelNumber and FirmwareMajorVersion. Decoding
 * matches SmartConcreteDevice; the firmware rules, the partial-download threshold, the device
 * type, the IBLEDevice constructor and the service identifiers differ.
 */
using System;
using System.Threading.Tasks;
using Core.BLE.EventArgs;
using Core.BLE.Services;
using Core.Utility;
using Core.Utility.Extentions;

namespace Core.BLE.Models
{
	public class SmartRockDevice : SmartSensorDevice
	{
		public SmartRockDevice ()
		{
		}

		public SmartRockDevice (DeviceDiscoveryInformation deviceDiscoveryInformation) : base (
			deviceDiscoveryInformation)
		{
		}

		public SmartRockDevice (IBLEDevice device) : base (
			device)
		{
		}

		/// <summary>
		/// Checks run in order and the first match wins. A name starting with "SR" or an SR3 model
		/// is supported at any firmware. V2 models at major 2 or below and V5 models at 5 or below
		/// are too old, and anything left at major 6 or above is too new. For example, a V5 model
		/// at major 4 without an SR name gives OldUnsupported.
		/// </summary>
		public override FirmwareSupportStatus GetFirmwareSupportStatus ()
		{
			if (DeviceName != null && DeviceName.StartsWith("SR", StringComparison.Ordinal))
			{
				return FirmwareSupportStatus.Supported;
			}
			if (GlobalValues.IsSR3Sensor(ModelNumber))
			{
				return FirmwareSupportStatus.Supported;
			}
			if (GlobalValues.IsFirmwareV2(ModelNumber) && FirmwareMajorVersion <= 2)
			{
				return FirmwareSupportStatus.OldUnsupported;
			}
			if (GlobalValues.IsFirmwareV5(ModelNumber) && FirmwareMajorVersion <= 5)
			{
				return FirmwareSupportStatus.OldUnsupported;
			}
			if (FirmwareMajorVersion >= 6)
			{
				return FirmwareSupportStatus.NewUnsupported;
			}
			return FirmwareSupportStatus.Supported;
		}
		
		/// <summary>
		/// With SampleSize this gives 2500 × 4 = 10000 bytes for SR3 and 2800 × 2 = 5600 bytes
		/// otherwise.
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
		/// 5 or later.
		/// </summary>
		public override bool SupportsPartialDownloading => GlobalValues.IsSR3Sensor(ModelNumber) || (FirmwareMajorVersion >= 5);

		/// <summary>
		/// Subscriptions are awaited one after another; for SR3, the RelativeHumidity
		/// characteristic is decoded by CalculateOnBoardTemperature into OnBoardTemperature.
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

		public override DeviceType DeviceType => DeviceType.SmartRock2;

		/// <summary>
		/// Appends decoded values without clearing Data or DataHumidity, then raises
		/// OnPropertyChanged for each list it filled.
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
		/// Each 4-byte record holds a little-endian on-board raw value and then a temperature. A
		/// NaN on-board result is stored as NaN, and an incomplete tail record is skipped.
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
		/// Two-byte records: with 5 bytes, only offsets 0 and 2 decode, since at offset 4 the check
		/// 5 &lt; 5 fails.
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

		/// <summary>
		/// Includes all three identifiers listed in SmartConcreteDevice.ServiceIdentifiers.
		/// </summary>
		public static Guid[] ServiceIdentifiers =
		{
			new Guid("04ca04a8-b6a2-414c-8bac-035564e788a3"), new Guid("e9d24e7b-c32c-49d8-b520-6e11a2555929"), 
			new Guid("e4674086-0d75-11eb-adc1-0242ac120002"), new Guid("e4674086-0d75-11eb-adc1-0242ac123683"), 
			new Guid("c3abd5b2-1943-43f1-9e5e-b265eb66fa6d"), new Guid("5bf70c42-b9bf-4b3c-8e93-0665b509358c")
		};
	}
}
