/*
 * Reacts to the device finishing boot by showing a toast and writing the received action to the
 * console. When the action is the boot-completed broadcast, it launches MainActivity in a new task
 * through the application context.
 */
using Android.App;
using Android.Content;
using SharedCode.Launcher;
using SharedCode.SmartHub;

namespace SharedCode.SmartHub
{
    [BroadcastReceiver(Enabled = true, Exported = true, Permission = "RECEIVE_BOOT_COMPLETED")]
    [IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" })]
    public class BootBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            Android.Widget.Toast.MakeText(context, "Boot received! " + intent.Action, Android.Widget.ToastLength.Long).Show();
            System.Console.WriteLine("Boot received! " + intent.Action);
            // A null action only gets the toast and console line; no activity is started.
            if (intent.Action != null)
            {
                if (intent.Action == "android.intent.action.BOOT_COMPLETED")
                {
                    // Declare the intent with a class to start
                    var startupIntent = new Intent(context, typeof(MainActivity));

                    // Starting an activity from a non-activity context such as a receiver requires
                    // the new-task flag; without it Android throws instead of launching.
                    startupIntent.AddFlags(ActivityFlags.NewTask);

                    // Request to run the task at startup
                    context.ApplicationContext.StartActivity(startupIntent);
                }
            }
        }
    }
}
