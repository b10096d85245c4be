/*
 * Builds a non-cancelable overlay showing a message and an image from the fragment_bluetooth
 * layout. It has no buttons, so the caller must dismiss it, as ShowImage does with a delayed post.
 */
using Acr.UserDialogs;
using Acr.UserDialogs.Builders;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace SharedCode.Utility.UserDialogs {
    public class OverlayWithImageBuilder {
        public Dialog BuildDialog(Activity activity, string icon, string message) {
            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(activity, Resource.Style.CenterDialogTheme).SetCancelable(false);
            var confirmView = View.Inflate(activity, Resource.Layout.fragment_bluetooth, null);
            var titleText = (TextView)confirmView.FindViewById(Resource.Id.alertmessage);
            var imageView = (ImageView)confirmView.FindViewById(Resource.Id.alertImage);
            titleText.Text = message;
            // Only the two white icon names are recognised and swapped for their black drawables;
            // any other name keeps the layout's own image.
            if (icon == "all_backgroundcheckmarkwhiteicon") {
                imageView.SetImageResource(Resource.Drawable.all_backgroundcheckmarkblackicon);
            } else if (icon == "all_backgroundexclamationmarkwhiteicon") {
                imageView.SetImageResource(Resource.Drawable.all_backgroundexclamationmarkblackicon);
            }
            builder.SetView(confirmView);


            return builder.Create();
        }
    }
}
