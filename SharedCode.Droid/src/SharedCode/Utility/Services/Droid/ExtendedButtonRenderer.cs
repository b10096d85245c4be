/*
 * Renders the shared ExtendedButton on Android and throttles its clicks: the native click handler
 * calls SendClickedCommand only when enough time has passed since the last click it let through.
 */
using System;
using Android.Content;
using Core.Utility.Custom;
using Xamarin.Forms.Platform.Android;
using Button = Android.Widget.Button;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ExtendedButton), typeof(SharedCode.Utility.Services.Droid.ExtendedButtonRenderer))]
namespace SharedCode.Utility.Services.Droid
{
    public class ExtendedButtonRenderer: ButtonRenderer
    {
        public ExtendedButtonRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Smallest gap in milliseconds between clicks that are passed on. Non-save buttons set it
        /// to 2000; save buttons keep long.MaxValue, so after their first click no later click is
        /// passed on.
        /// </summary>
        private long minClickedDelta = long.MaxValue;
        private long lastClickedInMillis = -1;
        
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
                
            var view = e.NewElement as ExtendedButton;
            var btn = Control as Button;
            if (view == null)
            {
                return;
            }
            if (!view.IsSaveButton)
            {
                minClickedDelta = 2000;
            }
            btn.Click += HandleButtonClicked;
        }

        private void HandleButtonClicked(object sender, EventArgs e)
        {
            long deltaInMillis = 0;
            if (lastClickedInMillis > 0)
            {
                deltaInMillis = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond - lastClickedInMillis;
            }

            // The first click always passes because lastClickedInMillis starts at -1. After that,
            // with a 2000 ms gap, clicks at 0, 1500 and 2100 ms pass on the first and the third.
            if (lastClickedInMillis < 0 || deltaInMillis > minClickedDelta)
            {
                lastClickedInMillis = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;


                if (Element != null && Element is ExtendedButton)
                {
                    (Element as ExtendedButton).SendClickedCommand();
                }

            }
        }
    }
}
