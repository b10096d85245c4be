/*
 * Registers a renderer for every Xamarin.Forms TableView in the app. After the base renderer
 * builds the native list, it hides the separator lines between rows.
 */
using Android.Content;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.TableView), typeof(SharedCode.Utility.Services.Droid.NoSeparatorTablViewRenderer))]
namespace SharedCode.Utility.Services.Droid
{
    public class NoSeparatorTablViewRenderer : TableViewRenderer 
    {
        public NoSeparatorTablViewRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.TableView> e)
        {
            base.OnElementChanged(e);
            // Without a native control there are no dividers to hide, so the method returns after
            // the base work.
            if (Control == null)
                return;

            // Zero divider height hides the separators of the native list backing the TableView.
            Control.DividerHeight = 0;
        }   
    }
}
