// Stand-in for the Xamarin.Essentials package: Geolocation, Location and the feature exceptions. The
// host's position fix is the file location.json in the data folder ({"Latitude": 51.5,
// "Longitude": -0.12}); without that file, location services count as switched off.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message)
            : base(message)
        {
        }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message)
            : base(message)
        {
        }
    }

    public static class Geolocation
    {
        /// <summary>
        /// Asks for the location permission first (Android's fine and coarse location), then reads
        /// the current fix.
        /// </summary>
        public static Task<Location> GetLocationAsync()
        {
            if (PermissionStore.Request(HostLocation.AndroidPermissions) != PermissionStatus.Granted)
            {
                throw new PermissionException("Location permission was not granted.");
            }

            var location = HostLocation.Read();
            if (location == null)
            {
                throw new FeatureNotEnabledException("Location services are not enabled on the device.");
            }

            return Task.FromResult(location);
        }
    }

    /// <summary>
    /// The host's position source, read from the data folder on every call.
    /// </summary>
    internal static class HostLocation
    {
        public const string FileName = "location.json";

        public static readonly string[] AndroidPermissions =
        {
            "android.permission.ACCESS_FINE_LOCATION",
            "android.permission.ACCESS_COARSE_LOCATION"
        };

        public static bool IsEnabled => System.IO.File.Exists(DataFiles.PathOf(FileName));

        /// <summary>
        /// Null when location is off or the file holds no valid coordinates.
        /// </summary>
        public static Location Read()
        {
            if (!IsEnabled)
            {
                return null;
            }

            var values = DataFiles.Read(FileName);
            if (values.TryGetValue("Latitude", out var latitude)
                && values.TryGetValue("Longitude", out var longitude)
                && double.TryParse(latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                && double.TryParse(longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
            {
                return new Location(lat, lon);
            }

            return null;
        }
    }
}
