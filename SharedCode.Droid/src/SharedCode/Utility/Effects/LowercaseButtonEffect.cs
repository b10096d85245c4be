/*
 * Turns off the automatic all-caps text on AppCompat buttons, so their labels keep the casing the
 * shared code gives them.
 */
using System;
using Android.Content.Res;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using Core.Utility;

[assembly: Xamarin.Forms.ExportEffect(typeof(SharedCode.Utility.Effects.LowercaseButtonEffect), nameof(SharedCode.Utility.Effects.LowercaseButtonEffect))]
namespace SharedCode.Utility.Effects
{
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using Android.Widget;

    public class LowercaseButtonEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            try
            {
                // Other native control types are left alone. An error from the native call is only
                // logged, and detaching does not restore the caps setting.
                if (Control is AppCompatButton appCompatButton)
                {
                    appCompatButton.SetSupportAllCaps(false);                }
            }
            catch (Exception ex)
            {
                Logger.Debug("Cannot set property on attached control. Error: {0}", ex.Message);
            }
        }

        protected override void OnDetached()
        {
        }

    }
}
