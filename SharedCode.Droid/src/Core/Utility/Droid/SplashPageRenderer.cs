/*
 * Custom renderer for the splash page that colours the status bar while the page is attached and
 * resets it to black on detach. The colour comes from the theme's login background when a splash
 * logo exists, otherwise from the PrimaryColor resource. Below API 21 both hooks do nothing beyond
 * the base call, since status bar colouring is not available there.
 */
using Android.Content;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Plugin.CurrentActivity;
using WindowManagerFlags = Android.Views.WindowManagerFlags;
using Android.Util;

[assembly: ExportRenderer(typeof(SharedCode.UI.Scene.SplashScreen.SplashScreenPage), typeof(Core.Utility.Droid.SplashPageRenderer))]
namespace Core.Utility.Droid
{
    public class SplashPageRenderer: PageRenderer
    {
        public SplashPageRenderer(Context context)
            : base(context)
        { }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            if ((int)Android.OS.Build.VERSION.SdkInt < 21)
            {
                return;
            }
            var window = CrossCurrentActivity.Current.Activity.Window;
            // The window must draw system bar backgrounds, and must not be translucent, for
            // SetStatusBarColor to take effect.
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            var statusColor = GlobalValues.HasSplashScreenLogo() 
                ? ThemeManager.Current.LoginBackgroundColor.ToAndroid() 
                : ((Color)Application.Current.Resources["PrimaryColor"]).ToAndroid();

            window.SetStatusBarColor(statusColor);
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            if ((int)Android.OS.Build.VERSION.SdkInt < 21)
            {
                return;
            }
            var window = CrossCurrentActivity.Current.Activity.Window;
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            window.SetStatusBarColor(Color.Black.ToAndroid());
        }
    }
}
