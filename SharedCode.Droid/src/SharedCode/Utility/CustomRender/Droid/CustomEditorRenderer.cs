/*
 * Registers a renderer for the shared CustomEditor that removes the default background of the
 * native Android text field once the base renderer has built that field.
 */
using Android.Graphics;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Core.Utility.Custom.CustomEditor), typeof(SharedCode.Utility.CustomRender.Droid.CustomEditorRenderer))]
namespace SharedCode.Utility.CustomRender.Droid
{
    public class CustomEditorRenderer : EditorRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Editor> e)
        {
            // The base call must run first, because it creates the native control that the
            // following lines change.
            base.OnElementChanged(e);
            if (Control != null) 
            {
                // A color background replaces the native EditText's themed underline drawable.
                Control.SetBackgroundColor(Color.Transparent);
            }
        }
    } 
}
