/*
 * Drives Bluetooth Low Energy on Android: it obtains the adapter, starts and stops scans, and
 * turns advertisement callbacks into discovered-device events. InitializeBluetooth must run first,
 * because scanning, stopping and device lookup all use the adapter it stores. ScanNative chooses
 * the scanner API by OS level and builds filters from PopulateNativeServiceIds, ScanFilterMode and
 * the app type. Both nested callback classes hand each result to OnLeScanCallBack on a worker
 * task, where it is filtered and parsed. The isScanning flag is set by ScanNative, cleared by
 * StopNative and gates those callbacks, while a main-thread Handler can end a scan after
 * ScanPeriod seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Core.BLE.Enum;
using Core.BLE.EventArgs;
using Core.BLE.Models;
using Core.BLE.Services.Droid;
using Core.UI.SyncTasks;
using Core.Utility;
using Core.Utility.EventArgs;
using Core.Utility.Extentions;
using Core.Utility.Services;
using Xamarin.Forms;
using Android.Content.PM;
using SharedCode.Utility.Droid.Services;

namespace Core.BLE.Services
{
	public class BLEServiceManager : BLEServiceManagerBase
	{
		/// <summary>
		/// Used both for the BLE feature check and for the system service lookup; when it is null,
		/// InitializeBluetooth leaves the adapter unset.
		/// </summary>
		private readonly Context appContext = Android.App.Application.Context;

		private BluetoothAdapter bluetoothAdapter;
		private BluetoothLeScanner bleScanner;
        /// <summary>
        /// Only the callback matching the API level that started the scan is created; StopNative
        /// must stop with that same instance.
        /// </summary>
        private BluetoothAdapter.ILeScanCallback leScanCallback;
        private ScanCallback scanCallback;

        /// <summary>
        /// The handler and the posted action are kept together so CancelStopTimer can remove
        /// exactly what was posted; a null handler means no timer is armed.
        /// </summary>
        private Handler stopScanningDelayedHandler;

		private Action stopScanningAction;

        private bool isScanning;
        /// <summary>
        /// Rebuilt by PopulateNativeServiceIds and then reworked by ScanNative outside Service
        /// mode, so its contents depend on which of the two ran last.
        /// </summary>
        private readonly List<ScanFilter> _serviceFilters = new List<ScanFilter>();

		public override void InitializeBluetooth()
		{
			// Without the BLE feature the adapter stays null, so IsBluetoothInitialized reports
			// false.
			if (!HasBLEInTheSystem())
                return;
            if (bluetoothAdapter == null && appContext != null)
            {
                var bluetoothMannager = (BluetoothManager)appContext.GetSystemService(Context.BluetoothService);
                bluetoothAdapter = bluetoothMannager.Adapter;
            }

            if (bluetoothAdapter == null)
                return;
           
            var bluetoothStateReceiverManager = SingletonLocator.GetSingleton<IReceiverManager>();

            if (bluetoothStateReceiverManager != null)
            {
                bluetoothStateReceiverManager.registerBluetoothStateChangedReceiver();
                // Removing the handler before adding it keeps a single subscription when
                // InitializeBluetooth is called more than once.
                bluetoothStateReceiverManager.BluetoothStateChanged -= OnBluetoothStateChanged;
                bluetoothStateReceiverManager.BluetoothStateChanged += OnBluetoothStateChanged;
            }
            else
            {
                // On the first call no receiver manager is registered yet, so one is created and
                // registered before subscribing.
                SingletonLocator.RegisterObjectAsSingleton<IReceiverManager>((object)new ReceiverManager());
                bluetoothStateReceiverManager = SingletonLocator.GetSingleton<IReceiverManager>();
                bluetoothStateReceiverManager.registerBluetoothStateChangedReceiver();
                bluetoothStateReceiverManager.BluetoothStateChanged -= OnBluetoothStateChanged;
                bluetoothStateReceiverManager.BluetoothStateChanged += OnBluetoothStateChanged;
            }
        }

        public override bool IsBluetoothInitialized
        {
            get { return bluetoothAdapter != null; }
        }

        public override void EnableBluetooth()
        {
            if (bluetoothAdapter != null && !bluetoothAdapter.IsEnabled)
                bluetoothAdapter.Enable();
        }

        public override bool IsEnabled
        {
            get { return bluetoothAdapter?.IsEnabled ?? false; }
        }

        public override bool IsUnknown
        {
            get { return IsEnabled; }
        }

		protected override void PopulateNativeServiceIds()
		{
            // Clearing first stops repeated calls from piling up duplicate filters; a null
            // ServiceIds leaves the list empty.
            _serviceFilters.Clear();
            if (ServiceIds != null)
			{
				foreach (var serviceId in ServiceIds)
				{
					var serviceFilter = new ScanFilter.Builder();
					serviceFilter.SetServiceUuid(ParcelUuid.FromString(serviceId.ToString()));
					_serviceFilters.Add(serviceFilter.Build());
				}
			}
		}

        public override bool IsScanning
        {
            get
            {
                return isScanning;
            }
        }

        public override void ScanNative()
		{
			// API 21 introduced BluetoothLeScanner; older devices fall back to the adapter's
			// StartLeScan.
			if ((int)Build.VERSION.SdkInt >= 21)
            {
                bleScanner = bluetoothAdapter.BluetoothLeScanner;
                if (bleScanner == null)
                {
                    // Returning here leaves isScanning unchanged.
                    return;
                }
                scanCallback = new ScanCallback(this);
                ScanSettings.Builder scansettingBuilder = new ScanSettings.Builder();
                scansettingBuilder.SetScanMode(Android.Bluetooth.LE.ScanMode.LowLatency);
                if (ScanFilterMode == ScanFilterMode.Service)
				{
                    bleScanner.StartScan(_serviceFilters, scansettingBuilder.Build(), scanCallback);
				}
				else
                {
                    // On Android 5.0 the current filter list is passed as it is, even outside
                    // Service mode.
                    if (Build.VERSION.SdkInt == BuildVersionCodes.Lollipop) // Android 5.0
                    {
                        bleScanner.StartScan(_serviceFilters, scansettingBuilder.Build(), scanCallback);
                    }
                    else
                    {
                        _serviceFilters.Clear();
                        ScanFilter.Builder serviceFilter = new ScanFilter.Builder();
                        // With the foreground service running on 8.0 or later, the filters become
                        // the app type's service ids, and any other app type leaves the list
                        // empty. Otherwise the list holds one filter with no criteria set.
                        if (SyncHubTaskManager.IsForegroundServiceStarted && (int)Build.VERSION.SdkInt >= 26) //8.0
                        {
                            switch (GlobalValues.App)
                            {
                                case AppType.SmartRock:
                                    SetupServiceIDs(SmartRockDevice.ServiceIdentifiers);
                                    break;
                                case AppType.SmartConcrete:
                                    SetupServiceIDs(SmartConcreteDevice.ServiceIdentifiers);
                                    break;
                            }
                        }
                        else
                        {
                            _serviceFilters.Add(serviceFilter.Build());
                        }
                        bleScanner.StartScan(_serviceFilters, scansettingBuilder.Build(), scanCallback);
                    }
                }

            }
            else
            {
                leScanCallback = new LeScanCallback(this);

                if (ScanFilterMode == ScanFilterMode.Service)
				{
					// The legacy API takes raw UUIDs, so they are pulled back out of the built
					// filters.
					bluetoothAdapter.StartLeScan(_serviceFilters.Select(f => f.ServiceUuid.Uuid).ToArray(), leScanCallback);
				}
				else
				{
					bluetoothAdapter.StartLeScan(leScanCallback);
				}
			}
            isScanning = true;
        }

        private void SetupServiceIDs(Guid[] serviceids)
        {
            foreach (var serviceId in serviceids)
            {
                var serviceFilter = new ScanFilter.Builder();
                serviceFilter.SetServiceUuid(ParcelUuid.FromString(serviceId.ToString()));
                _serviceFilters.Add(serviceFilter.Build());
            }
        }

        public override void SetupStopTimer()
        {
            // With no ScanPeriod, the scan runs until it is stopped explicitly.
            if (!ScanPeriod.HasValue)
                return;
            try
            {
                // Only one timer is armed at a time; a ScanPeriod of 10 posts StopScanning 10 000
                // ms later.
                if (stopScanningDelayedHandler == null)
                {
                    // The Handler is created on the main thread so it binds to that thread's
                    // looper.
                    Device.BeginInvokeOnMainThread(() =>
                    { 
                        stopScanningDelayedHandler = new Handler();
                        stopScanningAction = new Action(StopScanning);
                        stopScanningDelayedHandler.PostDelayed(stopScanningAction, ScanPeriod.Value * 1000);
                    });
                }
            }
            catch (Exception e)
            {
                Logger.Debug("Exception", e.Message);
            }
        }

		public override void CancelStopTimer()
		{
			if (stopScanningAction != null) 
			{
                Device.BeginInvokeOnMainThread(() =>
                {
                    stopScanningDelayedHandler?.RemoveCallbacks(stopScanningAction);
                    // Clearing both fields lets SetupStopTimer arm a new timer.
                    stopScanningDelayedHandler = null;
                    stopScanningAction = null;
                });
			}
		}

        public override void StopNative()
        {
            // When Bluetooth is off this returns before isScanning is cleared.
            if (!IsEnabled)
                return;

            if ((int)Build.VERSION.SdkInt >= 21 && bleScanner != null)
            {
                bleScanner.StopScan(scanCallback);
            }
            else
            {
                bluetoothAdapter.StopLeScan(leScanCallback);
            }

            isScanning = false;

        }

		private void OnBluetoothStateChanged(object sender, DoneEventArgs args)
		{
			// Availability is read from the adapter's current state, not from the event arguments.
			BluetoothAvailability eventArgs = IsEnabled ? BluetoothAvailability.Powered : BluetoothAvailability.Unpowered;
			OnBluetoothAvailabilityChanged(eventArgs);
		}

		/// <summary>
		/// Android's Callback methods when a Peripheral device is found
		/// </summary>
		private void OnLeScanCallBack(BluetoothDevice device, int Rssi, byte[] scanRecord)
		{
			if (scanRecord == null)
				return;

			// A name such as "Rock-1234" is reduced to "rock" and must equal a NameFilter entry
			// exactly. Unnamed devices skip this check.
			if (ScanFilterMode == ScanFilterMode.Name
				&& NameFilter.Count > 0 
				&& device.Name != null)
			{
				var deviceName = device.Name.Split(new char[] { '-' })[0].ToLowerInvariant();
				if (!NameFilter.Any(s => deviceName.Equals(s)))
					return;
				
			}
			var adData = new AdvertisementData(scanRecord);

			if (adData == null)
				return;

            var manufacturerData = adData.ManufacturerData;
            var serviceData = adData.ServiceUuids;

			// The MAC address is read from manufacturer data, so adverts without it are dropped.
			if (manufacturerData == null)
				return;
			
			string deviceServiceIds = null;
            if (serviceData != null)
            {
                deviceServiceIds = ReadServiceUuidFromBytesData(serviceData);
            }
            var rssi = (int?)Rssi;

            var macAddress = ReadMacAddressFromBytesData(manufacturerData);

			if (string.IsNullOrEmpty(macAddress))
				return;			

			// Both the MAC from the advert payload and the OS-reported device address are passed
			// on.
			OnDeviceDiscovered(device.Name, rssi, macAddress, device.Address, deviceServiceIds);
		}

		/// <summary>
		/// Inner Class for LE Callbacks from Android
		/// </summary>
		private class LeScanCallback : Java.Lang.Object, BluetoothAdapter.ILeScanCallback
		{
			private readonly BLEServiceManager manager;
			public LeScanCallback(BLEServiceManager manager)
			{
				this.manager = manager;
			}

			public void OnLeScan(BluetoothDevice device, int Rssi, byte[] scanRecord)
			{
                // Results arriving after StopNative are ignored, and parsing runs on a pool task
                // instead of the Bluetooth callback thread.
                if (manager.IsScanning)
                    Task.Run(() => manager.OnLeScanCallBack(device, Rssi, scanRecord));
			}
		}

        private class ScanCallback : Android.Bluetooth.LE.ScanCallback
        {
            private readonly BLEServiceManager manager;
            public ScanCallback(BLEServiceManager manager)
            {
                this.manager = manager;
            }

            public override void OnScanResult([GeneratedEnum] ScanCallbackType callbackType, ScanResult result)
            {
                if (manager.IsScanning)
                  Task.Run(() => manager.OnLeScanCallBack(result.Device, result.Rssi, result.ScanRecord.GetBytes()));
            }
        }


        private  bool HasBLEInTheSystem()
		{
            return appContext?.PackageManager.HasSystemFeature(PackageManager.FeatureBluetoothLe) ?? false;
		}

		public override IBLEDevice GetDeviceFromIdentity(string identity)
		{
			if (string.IsNullOrEmpty(identity))
				return null;
			
			// The identity string is used as the remote device's address.
			var nativeDevice = bluetoothAdapter.GetRemoteDevice(identity);
			if (nativeDevice == null)
				return null;
			
			var device = new BLEDevice(this, nativeDevice);
			return device;
		}

        public override async Task<bool> ConnectDeviceAsync(IBLEDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {            
            var connected = await device.Connect(connectParameters, cancellationToken);
            if (connected)
            {
                OnDeviceConnected(device);
                // A case-insensitive substring match against any booster filter marks the device
                // Old; every other connected device is marked Waiting.
                if(!string.IsNullOrEmpty(device.Name) 
                    && GTConstant.BoosterDeviceFilters.Any(str => device.Name.ToLower().Contains(str)))
                {
                    device.SetDeviceState(DeviceState.Old);
                }
                else
                {
                    device.SetDeviceState(DeviceState.Waiting);
                }               
            }
            return connected;
        }
    }
}
