/*
 * Opens the system's location source settings screen for the shared settings service.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core.Utility.Services;
using Plugin.CurrentActivity;
using Xamarin.Forms;

namespace SharedCode.Utility.Services.Droid
{
    /// <summary>
    /// Implement site settings interface.
    /// </summary>
    public class SettingsServiceAndroid : ISettingsService
    {
        /// <summary>
        /// Open the device's location settings.
        /// </summary>
        public void OpenLocationSettings()
        {
            var intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
            // The NewTask flag lets the screen start from the Forms context even when that context
            // is not an activity.
            intent.AddFlags(ActivityFlags.NewTask);
            Forms.Context.StartActivity(intent);
        }
    }
}
