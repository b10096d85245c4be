// Stand-in for the Plugin.Geolocator package: CrossGeolocator.Current reads the host's position fix,
// the file location.json of the data folder (shared with the Xamarin.Essentials stand-in). Without
// that file, geolocation counts as switched off.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        bool IsGeolocationAvailable { get; }

        bool IsGeolocationEnabled { get; }

        /// <summary>Null when there is no fix.</summary>
        Task<Position> GetLastKnownLocationAsync();

        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new HostGeolocator();
    }

    class HostGeolocator : IGeolocator
    {
        public bool IsGeolocationAvailable => true;

        public bool IsGeolocationEnabled => HostLocation.IsEnabled;

        static Position ReadPosition()
        {
            var location = HostLocation.Read();
            return location == null ? null : new Position { Latitude = location.Latitude, Longitude = location.Longitude };
        }

        public Task<Position> GetLastKnownLocationAsync()
        {
            return Task.FromResult(ReadPosition());
        }

        /// <summary>
        /// Fails when location is switched off, as no fix can come before the timeout.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            token?.ThrowIfCancellationRequested();
            var position = ReadPosition();
            if (position == null)
            {
                throw new TimeoutException("No position fix: location is switched off on the device.");
            }

            return Task.FromResult(position);
        }
    }
}
