// Stand-in for the Xamarin.Essentials package: DeviceInfo, DevicePlatform and DeviceIdiom. The host
// plays the app's Android phone, so the platform is Android and the idiom Phone; the model is the one
// set in the data folder's device.json ({"model": "..."}), else this machine's; the version is this
// machine's.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        /// <summary>
        /// The model set in device.json, else the machine's product name when the firmware gives
        /// one, else its host name.
        /// </summary>
        public static string Model
        {
            get
            {
                var phone = DataFiles.Get("device.json", "model");
                if (!string.IsNullOrEmpty(phone))
                {
                    return phone;
                }

                const string productName = "/sys/devices/virtual/dmi/id/product_name";
                try
                {
                    if (File.Exists(productName))
                    {
                        var model = File.ReadAllText(productName).Trim();
                        if (model.Length > 0)
                        {
                            return model;
                        }
                    }
                }
                catch (Exception)
                {
                    // Unreadable: fall back to the host name below.
                }

                return Environment.MachineName;
            }
        }

        /// <summary>
        /// The operating system version of this machine, e.g. "6.1.0".
        /// </summary>
        public static string VersionString => Environment.OSVersion.Version.ToString();

        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string devicePlatform;

        DevicePlatform(string devicePlatform)
        {
            this.devicePlatform = devicePlatform;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => string.Equals(devicePlatform, other.devicePlatform);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => devicePlatform == null ? 0 : devicePlatform.GetHashCode();

        public override string ToString() => devicePlatform ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        readonly string deviceIdiom;

        DeviceIdiom(string deviceIdiom)
        {
            this.deviceIdiom = deviceIdiom;
        }

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public bool Equals(DeviceIdiom other) => string.Equals(deviceIdiom, other.deviceIdiom);

        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);

        public override int GetHashCode() => deviceIdiom == null ? 0 : deviceIdiom.GetHashCode();

        public override string ToString() => deviceIdiom ?? string.Empty;
    }
}
