// Stand-in for the Acr.UserDialogs package: the Android dialog fragments (a fragment that makes its
// dialog from a config, the date prompt fragment, and the base of a bottom-sheet action sheet with
// its row parts).
using Acr.UserDialogs.Builders;
using Acr.UserDialogs.Extensions;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace Acr.UserDialogs.Fragments
{
    public abstract class AbstractAppCompatDialogFragment<T> : AppCompatDialogFragment where T : class
    {
        public T Config { get; set; }

        public override Dialog OnCreateDialog(Bundle savedInstanceState) => CreateDialog(Config);

        protected abstract Dialog CreateDialog(T config);
    }

    public class DateAppCompatDialogFragment : AbstractAppCompatDialogFragment<DatePromptConfig>
    {
        protected override Dialog CreateDialog(DatePromptConfig config) => DatePromptBuilder.Build(Activity, config);
    }

    // A subclass lays out the sheet (CreateDialog) and its rows (CreateRow) from these parts.
    public abstract class BottomSheetDialogFragment : AbstractAppCompatDialogFragment<ActionSheetConfig>
    {
        protected abstract View CreateRow(ActionSheetOption action, bool isDestructive);

        protected virtual View CreateDivider()
            => new View(Activity)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, DpToPixels(1)),
            };

        protected virtual TextView GetHeaderText(string text)
            => new TextView(Activity)
            {
                Text = text,
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, DpToPixels(56)),
            };

        // The icon is named by the option; images are not drawn on the headless screen.
        protected virtual ImageView GetIcon(string icon)
            => new ImageView(Activity)
            {
                LayoutParameters = new LinearLayout.LayoutParams(DpToPixels(24), DpToPixels(24)),
            };

        protected virtual TextView GetText(string text, bool isDestructive)
        {
            var view = new TextView(Activity)
            {
                Text = text,
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
            };
            if (isDestructive)
                view.SetTextColor(Android.Graphics.Color.ParseColor("#FF0000"));
            return view;
        }

        protected int DpToPixels(int dp) => Activity.DpToPixels(dp);
    }
}
