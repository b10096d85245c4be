using Android.OS;
using Plugin.CurrentActivity;
using SharedCode.UI.Scene.ListSensors;
using WindowManagerFlags = Android.Views.WindowManagerFlags;

namespace SharedCode.Utility.Services.Droid
{
    /// <summary>
    /// Colours the current activity's status bar, e.g. "#1F5631". Status bar colouring needs API
    /// 21; older versions keep the default bar.
    /// </summary>
    public class StatusBar : IStatusBar
    {
        public void SetStatusBarColor(string colorCode)
        {
            if ((int)Build.VERSION.SdkInt < 21)
            {
                return;
            }

            var window = CrossCurrentActivity.Current.Activity.Window;
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            window.SetStatusBarColor(Android.Graphics.Color.ParseColor(colorCode));
        }
    }
}
