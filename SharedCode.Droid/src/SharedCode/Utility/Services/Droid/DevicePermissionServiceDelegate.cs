/*
 * Decides from device settings whether network-based location is on, reading the settings source
 * that fits the running Android API level. All three branches reduce to one mode number that
 * follows Android's location mode values: 0 off, 1 GPS only, 2 network only, 3 both.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using Android.Locations;
using Android.Provider;
using Plugin.Permissions.Abstractions;

namespace SharedCode.Utility.Services.Droid
{
    public class DevicePermissionServiceDelegate
    {
        private Context _context;

        public DevicePermissionServiceDelegate(Context context)
        {
            _context = context;
        }
        
        /// <summary>
        /// See if the phone is accurate or not.
        /// </summary>
        /// <returns></returns>
        public Task<bool> IsHighLocationAccuracy()
        {
            var mode = 0;
            var locationProviders = string.Empty;
            #pragma warning disable 618
            // Below API 19, the allowed-providers string is searched for the GPS and network
            // provider names; an empty or null string leaves mode at 0.
            if ((int)Android.OS.Build.VERSION.SdkInt < 19)
                #pragma warning restore 618
            {
                locationProviders = Settings.Secure.GetString(_context.ContentResolver, Settings.Secure.LocationProvidersAllowed);
                if (string.IsNullOrEmpty(locationProviders))
                    mode = 0;
                else if (locationProviders.Contains(LocationManager.GpsProvider) && locationProviders.Contains(LocationManager.NetworkProvider))
                    mode = 3;
                else if (locationProviders.Contains(LocationManager.GpsProvider))
                    mode = 1;
                else if (locationProviders.Contains(LocationManager.NetworkProvider))
                    mode = 2;
            }
            #pragma warning disable 618
            else if ((int)Android.OS.Build.VERSION.SdkInt < 27)
                #pragma warning restore 618
            {
                try
                {
                    // On API 19 to 26 the location mode setting is read directly, and a missing
                    // setting leaves mode at 0.
                    mode = Settings.Secure.GetInt(_context.ContentResolver, Settings.Secure.LocationMode);
                }
                catch (Settings.SettingNotFoundException)
                { }
            }
            else
            {
                // From API 27, LocationManager is asked whether each provider is enabled, and the
                // answers are combined into the same mode numbers.
                var locationManager = (LocationManager)_context.GetSystemService(Context.LocationService);
                var networkEnabled = locationManager.IsProviderEnabled(LocationManager.NetworkProvider);
                var gpsEnabled = locationManager.IsProviderEnabled(LocationManager.GpsProvider);

                if (gpsEnabled && networkEnabled)
                    mode = 3;
                else if (gpsEnabled)
                    mode = 1;
                else if (networkEnabled)
                    mode = 2;
            }

            // Modes 2 and 3 both return true, so the result is true whenever the network provider
            // is on, with or without GPS; GPS alone gives false.
            if (mode == 3 || mode == 2)
            return Task.FromResult(true);
            return Task.FromResult(false);
    }
    
}
}
