/*
 * Builds a non-cancelable confirm dialog from the fragment_image_header layout. It shows a fixed
 * header image, the config's title and message, and OK and cancel buttons that report true or
 * false through config.OnAction.
 */
using Acr.UserDialogs;
using Acr.UserDialogs.Builders;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace SharedCode.Utility.UserDialogs {
    public class ImageHeaderConfirmBuilder : ConfirmBuilder {

        public Dialog BuildDialog(Activity activity, ConfirmConfig config, string rememberText = null) {
            // A missing style id becomes 0, which lets the builder use its default theme.
            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(activity, config.AndroidStyleId ?? 0).SetCancelable(false);

            var confirmView = View.Inflate(activity, Resource.Layout.fragment_image_header, null);
            var titleText = (TextView)confirmView.FindViewById(Resource.Id.txtAlertTitle);
            var messageText = (TextView)confirmView.FindViewById(Resource.Id.alertmessage);
            var headerImageView = (ImageView)confirmView.FindViewById(Resource.Id.alertImage);
            // An empty title hides the title view; an empty message leaves the message view as the
            // layout sets it.
            if (!string.IsNullOrEmpty(config.Title))
                titleText.Text = config.Title;
            else
                titleText.Visibility = ViewStates.Gone;
            if (!string.IsNullOrEmpty(config.Message))
                messageText.Text = config.Message;
            headerImageView.SetImageResource(Resource.Drawable.Ai_blue);
            
            builder.SetView(confirmView);
            builder.SetPositiveButton(config.OkText, (s, e) => config.OnAction(true));
            builder.SetNegativeButton(config.CancelText, (s, e) => config.OnAction(false));
            return builder.Create();
        }
    }
}
