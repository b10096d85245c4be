// Stand-in for Mono.Android's Android.Content.Res.Resources: the display of the headless phone
// (1080 x 2340 pixels at 420 dpi) and a theme whose attributes resolve to framework resources.
using System.Collections.Generic;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources System = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics
        {
            WidthPixels = 1080,
            HeightPixels = 2340,
            Density = 2.625f,
            DensityDpi = 420,
            ScaledDensity = 2.625f,
        };

        public Theme NewTheme() => new Theme();

        public sealed class Theme : Java.Lang.Object
        {
            static readonly Dictionary<int, int> attributes = new Dictionary<int, int>
            {
                [Android.Resource.Attribute.SelectableItemBackground] = Android.Resource.Drawable.ListSelectorBackground,
            };

            internal int StyleResId { get; set; }

            /// <summary>
            /// Only SelectableItemBackground resolves here, and resolveRefs is ignored; Android's
            /// theme resolves any attribute its style defines.
            /// </summary>
            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                if (!attributes.TryGetValue(resid, out var value)) return false;
                outValue.Type = TypedValue.TypeReference;
                outValue.Data = value;
                outValue.ResourceId = value;
                return true;
            }
        }
    }
}
