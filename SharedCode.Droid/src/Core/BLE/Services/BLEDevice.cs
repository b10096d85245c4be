using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Android.Bluetooth;
using Core.BLE.Enum;
using Core.BLE.EventArgs;
using Core.BLE.EventArgs.Droid;
using Core.BLE.Extentions.Droid;
using Core.BLE.Exceptions;
using Core.BLE.Services.Droid;
using Core.Utility;
using Core.Utility.Extentions;

namespace Core.BLE.Services
{
	/// <summary>
	/// Android implementation of one remote device: its GATT connection (GattServer) and the
	/// requests made over it. GATT takes one request at a time, so requests wait for each other;
	/// each one completes when GattCallback reports its answer, and fails when the link drops.
	/// </summary>
	public class BLEDevice : IBLEDevice
	{
		private readonly BLEServiceManager _bleService;
		private readonly BluetoothDevice _nativeDevice;
		private readonly GattCallback _gattCallback;
		private readonly SemaphoreSlim _requestLock = new SemaphoreSlim(1, 1);
		private readonly Dictionary<Guid, List<Action<byte[]>>> _subscriptions = new Dictionary<Guid, List<Action<byte[]>>>();

		/// <summary>
		/// Fails the request in progress; set while a request waits for its answer.
		/// </summary>
		private Action<Exception> _failPendingRequest;

		public BLEDevice(BLEServiceManager bleService, BluetoothDevice nativeDevice)
		{
			_bleService = bleService;
			_nativeDevice = nativeDevice ?? throw new ArgumentNullException(nameof(nativeDevice));
			// The id is the MAC address in the last 6 bytes, e.g. C4:4F:33:1A:2B:3C gives
			// 00000000-0000-0000-0000-c44f331a2b3c.
			Id = Guid.Parse("00000000-0000-0000-0000-" + nativeDevice.Address.Replace(":", string.Empty).ToLowerInvariant());

			_gattCallback = new GattCallback(this, bleService);
			_gattCallback.ConnectionInterrupted += (sender, e) =>
				FailPendingRequest(new OperationCanceledException($"Connection to '{Name}' lost"));
			_gattCallback.CharacteristicValueUpdated += OnCharacteristicValueUpdated;
		}

		#region IBLEDevice

		public Guid Id { get; }

		public string Name => _nativeDevice.Name;

		public object NativeDevice => _nativeDevice;

		/// <summary>
		/// The open GATT connection, null when there is none.
		/// </summary>
		public BluetoothGatt GattServer { get; private set; }

		public DeviceState DeviceState { get; private set; }

		public CancellationTokenSource TokenSource { get; set; } = new CancellationTokenSource();

		public event EventHandler<DeviceStateChangedEventArgs> DeviceStateChanged = delegate { };

		public void SetDeviceState(DeviceState state)
		{
			DeviceState = state;
			DeviceStateChanged(this, new DeviceStateChangedEventArgs { deviceState = state });
		}

		/// <summary>
		/// Opens the GATT connection and waits for Android to report it; false when the device
		/// does not connect (GattCallback has then reported the failure to the service manager).
		/// </summary>
		public async Task<bool> Connect(ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
		{
			await _requestLock.WaitAsync(cancellationToken);
			var connected = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
			EventHandler<DeviceConnectionProfileStateChangedEventArgs> onStateChanged = (sender, e) =>
			{
				// A Connected state with an error status has closed the gatt already.
				if (e.ProfileState == ProfileState.Connected)
					connected.TrySetResult(GattServer != null);
				else if (e.ProfileState == ProfileState.Disconnected)
					connected.TrySetResult(false);
			};
			_gattCallback.ConnectionStateChanged += onStateChanged;
			try
			{
				CloseGatt();
				GattServer = _nativeDevice.ConnectGatt(Android.App.Application.Context, false, _gattCallback, BluetoothTransport.Le);
				using (cancellationToken.Register(() => connected.TrySetCanceled(cancellationToken)))
				{
					return await connected.Task;
				}
			}
			catch (OperationCanceledException)
			{
				CloseGatt();
				throw;
			}
			finally
			{
				_gattCallback.ConnectionStateChanged -= onStateChanged;
				_requestLock.Release();
			}
		}

		/// <summary>
		/// Asks Android to drop the link; GattCallback closes the gatt when it is down.
		/// </summary>
		public void Disconnect()
		{
			var gatt = GattServer;
			if (gatt == null)
				return;

			SetDeviceState(DeviceState.Disconnected);
			gatt.Disconnect();
		}

		/// <summary>
		/// Discovers the device's services; true when the discovery ran.
		/// </summary>
		public async Task<bool> LoadServicesAsync(CancellationToken cancellationToken)
		{
			EventHandler<ServicesDiscoveredCallbackEventArgs> onDiscovered = null;
			var discovered = await RequestAsync<bool>(
				answer =>
				{
					onDiscovered = (sender, e) => answer.TrySetResult(true);
					_gattCallback.ServicesDiscovered += onDiscovered;
					return GattServer?.DiscoverServices() ?? false;
				},
				() => _gattCallback.ServicesDiscovered -= onDiscovered,
				() => false,
				cancellationToken);
			return discovered && GattServer != null;
		}

		public async Task<string> GetStringValueAsync(Guid serviceId, Guid characteristicId, CancellationToken cancellationToken)
		{
			var value = await ReadCharacteristicAsync(serviceId, characteristicId, cancellationToken);
			return value.ToCharacters();
		}

		/// <summary>
		/// The value as an unsigned little-endian number, e.g. { 0x34, 0x12 } gives 0x1234.
		/// </summary>
		public async Task<int> GetIntValueAsync(Guid serviceId, Guid characteristicId, CancellationToken cancellationToken)
		{
			var value = await ReadCharacteristicAsync(serviceId, characteristicId, cancellationToken);
			return value.ToIntFromLittleEndian();
		}

		public async Task<byte> GetByteValueAsync(Guid serviceId, Guid characteristicId, CancellationToken cancellationToken)
		{
			var value = await ReadCharacteristicAsync(serviceId, characteristicId, cancellationToken);
			if (value.Length == 0)
				throw new DeviceCharacteristicReadException($"Characteristic {characteristicId} has no value");

			return value[0];
		}

		/// <summary>
		/// Reads the value from the device; an empty array when it has none.
		/// </summary>
		public async Task<byte[]> ReadCharacteristicAsync(Guid serviceId, Guid characteristicId, CancellationToken cancellationToken = default)
		{
			var characteristic = GetCharacteristic(serviceId, characteristicId);
			if (characteristic == null)
				throw new DeviceCharacteristicReadException($"Characteristic {characteristicId} not found");

			EventHandler<CharacteristicReadCallbackEventArgs> onRead = null;
			var value = await RequestAsync<byte[]>(
				answer =>
				{
					onRead = (sender, e) =>
					{
						if (Equals(e.Characteristic.Uuid, characteristic.Uuid))
							answer.TrySetResult(e.Characteristic.GetValue());
					};
					_gattCallback.CharacteristicValueRead += onRead;
					return GattServer?.ReadCharacteristic(characteristic) ?? false;
				},
				() => _gattCallback.CharacteristicValueRead -= onRead,
				() => throw new DeviceCharacteristicReadException($"Characteristic {characteristicId} could not be read"),
				cancellationToken);
			return value ?? new byte[] { };
		}

		/// <summary>
		/// Writes data (a byte array) with the write type the characteristic allows; true when
		/// the device accepted it.
		/// </summary>
		public async Task<bool> WriteCharacteristicAsync(Guid serviceId, Guid characteristicId, object data, CancellationToken cancellationToken = default)
		{
			var characteristic = GetCharacteristic(serviceId, characteristicId);
			if (characteristic == null)
				throw new DeviceCharacteristicWriteException($"Characteristic {characteristicId} not found");

			var bytes = data as byte[] ?? throw new ArgumentException("Only byte arrays can be written", nameof(data));
			characteristic.WriteType = new BLECharacteristic(characteristic).WriteType.ToNative();

			EventHandler<CharacteristicWriteCallbackEventArgs> onWritten = null;
			return await RequestAsync<bool>(
				answer =>
				{
					onWritten = (sender, e) =>
					{
						if (Equals(e.Characteristic.Uuid, characteristic.Uuid))
						{
							if (e.Exception != null)
								Logger.Message("Write of {0} failed: {1}", characteristicId, e.Exception);
							answer.TrySetResult(e.Exception == null);
						}
					};
					_gattCallback.CharacteristicValueWritten += onWritten;
					characteristic.SetValue(bytes);
					return GattServer?.WriteCharacteristic(characteristic) ?? false;
				},
				() => _gattCallback.CharacteristicValueWritten -= onWritten,
				() => false,
				cancellationToken);
		}

		/// <summary>
		/// Turns notifications (or indications) on and passes every notified value to callback.
		/// </summary>
		public async Task SubscribeCharacteristicAsync(Guid serviceId, Guid characteristicId, Action<byte[]> callback)
		{
			var characteristic = GetCharacteristic(serviceId, characteristicId);
			if (characteristic == null)
				throw new DeviceCharacteristicReadException($"Characteristic {characteristicId} not found");

			lock (_subscriptions)
			{
				if (!_subscriptions.TryGetValue(characteristicId, out var callbacks))
					_subscriptions[characteristicId] = callbacks = new List<Action<byte[]>>();
				callbacks.Add(callback);
			}

			var enable = characteristic.Properties.HasFlag(GattProperty.Indicate) && !characteristic.Properties.HasFlag(GattProperty.Notify)
				? BluetoothGattDescriptor.EnableIndicationValue
				: BluetoothGattDescriptor.EnableNotificationValue;
			await SetNotificationAsync(characteristic, true, enable);
		}

		/// <summary>
		/// Turns the characteristic's notifications off and drops all of its callbacks (callers
		/// pass a new delegate, so a single one can't be told apart).
		/// </summary>
		public async Task UnSubscribeCharacteristicAsync(Guid characteristicId, Action<byte[]> callback)
		{
			lock (_subscriptions)
			{
				_subscriptions.Remove(characteristicId);
			}

			var characteristic = GetCharacteristic(Guid.Empty, characteristicId);
			if (characteristic != null && GattServer != null)
				await SetNotificationAsync(characteristic, false, BluetoothGattDescriptor.DisableNotificationValue);
		}

		/// <summary>
		/// Releases the GATT connection and the token source.
		/// </summary>
		public void Dispose()
		{
			CloseGatt();
			TokenSource?.Dispose();
			TokenSource = null;
		}

		#endregion IBLEDevice

		/// <summary>
		/// Closes the GATT connection, if any.
		/// </summary>
		public void CloseGatt()
		{
			var gatt = GattServer;
			GattServer = null;
			gatt?.Close();
		}

		/// <summary>
		/// The characteristic in the given service; a characteristic that the device keeps in
		/// another service is found by its id alone.
		/// </summary>
		private BluetoothGattCharacteristic GetCharacteristic(Guid serviceId, Guid characteristicId)
		{
			var gatt = GattServer;
			if (gatt == null)
				return null;

			var uuid = Java.Util.UUID.FromString(characteristicId.ToString());
			var service = serviceId == Guid.Empty ? null : gatt.GetService(Java.Util.UUID.FromString(serviceId.ToString()));
			return service?.GetCharacteristic(uuid)
				?? gatt.Services.Select(s => s.GetCharacteristic(uuid)).FirstOrDefault(c => c != null);
		}

		private async Task SetNotificationAsync(BluetoothGattCharacteristic characteristic, bool enable, byte[] descriptorValue)
		{
			if (GattServer == null || !GattServer.SetCharacteristicNotification(characteristic, enable))
				throw new DeviceCharacteristicWriteException($"Notifications of {characteristic.Uuid} could not be changed");

			// Without the Client Characteristic Configuration descriptor there is nothing to write.
			var descriptor = characteristic.GetDescriptor(BLECharacteristic.NotifyDescriptorId);
			if (descriptor == null)
				return;

			EventHandler<DescriptorWriteCallBackEventArgs> onWritten = null;
			await RequestAsync<bool>(
				answer =>
				{
					onWritten = (sender, e) =>
					{
						if (e.Descriptor == descriptor)
						{
							if (e.Exception != null)
								answer.TrySetException(e.Exception);
							else
								answer.TrySetResult(true);
						}
					};
					_gattCallback.DescriptorValueWritten += onWritten;
					descriptor.SetValue(descriptorValue);
					return GattServer?.WriteDescriptor(descriptor) ?? false;
				},
				() => _gattCallback.DescriptorValueWritten -= onWritten,
				() => throw new DeviceCharacteristicWriteException($"Notifications of {characteristic.Uuid} could not be changed"),
				CancellationToken.None);
		}

		/// <summary>
		/// Runs one GATT request: start listens for the answer and sends the request (false when
		/// Android refuses it, which gives refused()); stop removes the listener.
		/// </summary>
		private async Task<T> RequestAsync<T>(Func<TaskCompletionSource<T>, bool> start, Action stop, Func<T> refused,
			CancellationToken cancellationToken)
		{
			await _requestLock.WaitAsync(cancellationToken);
			var answer = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
			_failPendingRequest = e => answer.TrySetException(e);
			try
			{
				if (!start(answer))
					return refused();

				using (cancellationToken.Register(() => answer.TrySetCanceled(cancellationToken)))
				{
					return await answer.Task;
				}
			}
			finally
			{
				_failPendingRequest = null;
				stop();
				_requestLock.Release();
			}
		}

		private void FailPendingRequest(Exception exception)
		{
			_failPendingRequest?.Invoke(exception);
		}

		private void OnCharacteristicValueUpdated(object sender, CharacteristicReadCallbackEventArgs e)
		{
			var characteristicId = Guid.Parse(e.Characteristic.Uuid.ToString());
			Action<byte[]>[] callbacks;
			lock (_subscriptions)
			{
				if (!_subscriptions.TryGetValue(characteristicId, out var subscribed))
					return;
				callbacks = subscribed.ToArray();
			}

			var value = e.Characteristic.GetValue() ?? new byte[] { };
			foreach (var callback in callbacks)
				callback(value);
		}
	}
}
