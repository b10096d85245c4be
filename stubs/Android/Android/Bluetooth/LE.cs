// Stand-in for Mono.Android's Android.Bluetooth.LE scanner types. A scan runs until stopped and
// reports every advertisement of the devices in range (SimulatedDevices.cs) that its filters let
// through: a filter without a service UUID lets every device through, one with a UUID the devices
// that advertise it.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Android.OS;

namespace Android.Bluetooth.LE
{
    public enum ScanMode
    {
        Opportunistic = -1,
        LowPower = 0,
        Balanced = 1,
        LowLatency = 2,
    }

    public enum ScanCallbackType
    {
        AllMatches = 1,
        FirstMatch = 2,
        MatchLost = 4,
    }

    public enum ScanFailure
    {
        AlreadyStarted = 1,
        ApplicationRegistrationFailed = 2,
        InternalError = 3,
        FeatureUnsupported = 4,
    }

    public class BluetoothLeScanner : Java.Lang.Object
    {
        readonly List<ScanCallback> scans = new List<ScanCallback>();
        static readonly Stopwatch clock = Stopwatch.StartNew();

        internal BluetoothLeScanner() { }

        public void StartScan(ScanCallback callback) => StartScan(null, null, callback);

        public void StartScan(IList<ScanFilter> filters, ScanSettings settings, ScanCallback callback)
        {
            lock (scans)
            {
                if (scans.Contains(callback))
                {
                    callback.OnScanFailed(ScanFailure.AlreadyStarted);
                    return;
                }
                scans.Add(callback);
            }
            // The settings argument is ignored, so every scan mode hears each device once a
            // second, unlike Android, where the mode sets how often the radio scans. Every result
            // comes as AllMatches. Its timestamp counts nanoseconds from the first use of this
            // class rather than from boot, as SystemClock.elapsedRealtimeNanos does on Android.
            SimulatedRadio.Listen(callback,
                d => filters == null || filters.Count == 0 || filters.Any(f => f.ServiceUuid == null || d.Advertises(f.ServiceUuid.Uuid)),
                (device, rssi, record) => callback.OnScanResult(ScanCallbackType.AllMatches,
                    new ScanResult(device, new ScanRecord(record), rssi, clock.Elapsed.Ticks * 100)));
        }

        public void StopScan(ScanCallback callback)
        {
            lock (scans) scans.Remove(callback);
            SimulatedRadio.Stop(callback);
        }
    }

    public abstract class ScanCallback : Java.Lang.Object
    {
        public virtual void OnScanResult(ScanCallbackType callbackType, ScanResult result) { }
        public virtual void OnBatchScanResults(IList<ScanResult> results) { }
        public virtual void OnScanFailed(ScanFailure errorCode) { }
    }

    public class ScanResult : Java.Lang.Object
    {
        public ScanResult(BluetoothDevice device, ScanRecord scanRecord, int rssi, long timestampNanos)
        {
            Device = device;
            ScanRecord = scanRecord;
            Rssi = rssi;
            TimestampNanos = timestampNanos;
        }

        public BluetoothDevice Device { get; }
        public ScanRecord ScanRecord { get; }
        public int Rssi { get; }
        public long TimestampNanos { get; }
    }

    public class ScanRecord : Java.Lang.Object
    {
        readonly byte[] bytes;

        internal ScanRecord(byte[] bytes) { this.bytes = bytes; }

        public byte[] GetBytes() => bytes;
    }

    public class ScanSettings : Java.Lang.Object
    {
        ScanSettings(ScanMode mode) { ScanMode = mode; }

        public ScanMode ScanMode { get; }

        public class Builder : Java.Lang.Object
        {
            ScanMode mode = ScanMode.LowPower;

            public Builder SetScanMode(ScanMode scanMode)
            {
                mode = scanMode;
                return this;
            }

            public ScanSettings Build() => new ScanSettings(mode);
        }
    }

    public class ScanFilter : Java.Lang.Object
    {
        ScanFilter(ParcelUuid serviceUuid) { ServiceUuid = serviceUuid; }

        public ParcelUuid ServiceUuid { get; }

        public class Builder : Java.Lang.Object
        {
            ParcelUuid serviceUuid;

            public Builder SetServiceUuid(ParcelUuid serviceUuid)
            {
                this.serviceUuid = serviceUuid;
                return this;
            }

            public ScanFilter Build() => new ScanFilter(serviceUuid);
        }
    }
}
