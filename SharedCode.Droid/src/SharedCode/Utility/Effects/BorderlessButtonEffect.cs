/*
 * Gives an attached Xamarin.Forms control the theme's selectable-item background, so the native
 * view loses its default button frame but keeps touch feedback.
 */
using System;

[assembly: Xamarin.Forms.ResolutionGroupName("SharedCode")]
[assembly: Xamarin.Forms.ExportEffect(typeof(SharedCode.Utility.Effects.BorderlessButtonEffect), nameof(SharedCode.Utility.Effects.BorderlessButtonEffect))]
namespace SharedCode.Utility.Effects
{
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using Android.Content.Res;

    public class BorderlessButtonEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            try
            {
                // get value of ?attr/selectableItemBackground
                var typedValue = new Android.Util.TypedValue();
                // Passing true resolves the theme reference down to a drawable resource id, which
                // SetBackgroundResource needs; if anything fails the error is swallowed and the
                // control keeps its current background.
                Android.App.Application.Context.Theme.ResolveAttribute(Android.Resource.Attribute.SelectableItemBackground, typedValue, true);
                Control.SetBackgroundResource(typedValue.ResourceId);
            }
            catch (Exception)
            {

            }


        }

        protected override void OnDetached()
        {
        }
    }
}
