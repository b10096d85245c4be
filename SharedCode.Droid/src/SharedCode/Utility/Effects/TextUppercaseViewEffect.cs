/*
 * Makes an attached native TextView show its text in capitals. The setting is applied when the
 * effect attaches and again each time the element's Text property changes, and controls that are
 * not a TextView are ignored.
 */
using System;

[assembly: Xamarin.Forms.ExportEffect(typeof(SharedCode.Utility.Effects.TextUppercaseViewEffect), nameof(SharedCode.Utility.Effects.TextUppercaseViewEffect))]
namespace SharedCode.Utility.Effects
{
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using Android.Widget;

    public class TextUppercaseViewEffect : PlatformEffect
    {
        private void TransformTextToUppercase()
        {
            if (this.Control is TextView label)
            { label.SetAllCaps(true); }
        }
        protected override void OnAttached()
        {
            this.TransformTextToUppercase();
        }

        protected override void OnDetached()
        {
        }

        protected override void OnElementPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);
            try
            {
                // Only Text changes apply the caps flag again; other property changes just go
                // through the base call. Errors are written to the console, not thrown.
                if (args.PropertyName == "Text")
                {
                    TransformTextToUppercase();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"Cannot set property on attached control. Error: {ex.Message}");
            }
        }
    }
}
