// Stand-in for the Acr.UserDialogs package: its Android helper extensions (dp to pixels).
using System;
using Android.Content;

namespace Acr.UserDialogs.Extensions
{
    public static class ContextExtensions
    {
        public static int DpToPixels(this Context context, int dp)
            => (int)Math.Round(dp * context.Resources.DisplayMetrics.Density);
    }
}
