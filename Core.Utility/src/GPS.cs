/*
 * Supplies the device's current latitude and longitude through a replaceable delegate.
 * GetCurrentLocation installs GPSDelegator.GetGeolocationAsync on first use only if nothing else
 * was assigned, so a delegate set earlier takes precedence. The default first tries the last known
 * fix and returns null instead of throwing when no position can be read.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Core.Utility
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class GPS
    {
        /// <summary>
        /// Public and settable, so callers can swap the location source; it stays null until the
        /// first GetCurrentLocation call fills it.
        /// </summary>
        public static Func<Task<Position>> FuncGetCurrentLocation;

        public static async Task<Position> GetCurrentLocation()
        {
            if (FuncGetCurrentLocation == null)
            {
                FuncGetCurrentLocation = GPSDelegator.GetGeolocationAsync;
            }

            return await FuncGetCurrentLocation?.Invoke();
        }
    }

    public static class GPSDelegator
    {
        // Delegate function should never fail!
        public static async Task<Position> GetGeolocationAsync()
        {
            Position currentPosition = null;
            try
            {
                var locator = Plugin.Geolocator.CrossGeolocator.Current;
                // Safe location check
                var lastPosition = await locator.GetLastKnownLocationAsync();
                // A fresh fix is requested only when there is no cached fix and geolocation is
                // both available and enabled.
                if (lastPosition == null && locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
                {
                    // Passed to GetPositionAsync as a 20-second timeout for the fresh fix.
                    var locationParameter = TimeSpan.FromSeconds(20);
                    lastPosition = await locator.GetPositionAsync(locationParameter, null, true);
                }

                if (lastPosition != null)
                {
                    currentPosition = new Position
                    {
                        Latitude = lastPosition.Latitude,
                        Longitude = lastPosition.Longitude
                    };
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }

            // Null when no fix was found or when an exception was logged.
            return currentPosition;
        }
    }
}
