/*
 * Builds the bottom-sheet action sheet from an ActionSheetConfig. CreateDialog stacks an optional
 * coloured title bar, then one row per option, then the destructive and cancel rows, with a single
 * divider before whichever of those two comes first. CreateRow makes each 48dp tappable row, which
 * runs its action and dismisses the sheet.
 */
using Acr.UserDialogs;
using Acr.UserDialogs.Fragments;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core.Utility;
using Google.Android.Material.BottomSheet;
using Java.Interop;
using AndroidX.Core.Content;
using Xamarin.Forms.Platform.Android;

namespace SharedCode.Utility.UserDialogs {
    public class GTBottomSheetFragment : Acr.UserDialogs.Fragments.BottomSheetDialogFragment {
        protected override Dialog CreateDialog(ActionSheetConfig config) {
            var dialog = new BottomSheetDialog(this.Activity);
            var layout = new LinearLayout(this.Activity) {Orientation = Orientation.Vertical};
            // The title bar is added only for a non-blank title and is drawn in white on the app's
            // base colour.
            if (!string.IsNullOrWhiteSpace(config.Title)) {
                var headerLayout = new LinearLayout(this.Activity) { Orientation = Orientation.Horizontal };
                headerLayout.SetBackgroundColor(GTColor.getLannelorBaseColor().ToAndroid());
                var header = this.GetHeaderText(config.Title);
                header.SetTextColor(Android.Graphics.Color.White);
                headerLayout.AddView(header);
                layout.AddView(headerLayout);
            }

            foreach (var option in config.Options) {
                layout.AddView(this.CreateRow(option, false));
            }

            if (config.Destructive != null) {
                layout.AddView(this.CreateDivider());
                layout.AddView(this.CreateRow(config.Destructive, true));
            }

            // Example: with both a destructive and a cancel row, the divider is drawn once above
            // the destructive row and the cancel row follows it directly.
            if (config.Cancel != null) {
                if (config.Destructive == null)
                    layout.AddView(this.CreateDivider());

                layout.AddView(this.CreateRow(config.Cancel, false));
            }
            dialog.SetContentView(layout);
            // Not cancelable, so back presses and outside taps do not close the sheet; the rows'
            // dismiss is what closes it.
            dialog.SetCancelable(false);

            return dialog;
        }

        protected override View CreateRow(ActionSheetOption action, bool isDestructive) {
            var root = new LinearLayout(this.Activity) {
                Clickable = true,
                Orientation = Orientation.Horizontal,
                LayoutParameters = new LinearLayout.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent,
                    this.DpToPixels(48)
                )
            };
            // Resolves the theme's selectable-item background so rows show the platform's touch
            // feedback.
            var outValue = new TypedValue();
            this.Activity.Theme.ResolveAttribute(Android.Resource.Attribute.SelectableItemBackground, outValue, true);
            root.SetBackgroundResource(outValue.ResourceId);

            if (action.ItemIcon != null)
                root.AddView(this.GetIcon(action.ItemIcon));

            root.AddView(this.GetText(action.Text, isDestructive));

            // The action runs before the sheet is dismissed; a row without an action just
            // dismisses it.
            root.Click += (sender, args) => {
                action.Action?.Invoke();
                this.Dismiss();
            };

            return root;
        }
    }
}
