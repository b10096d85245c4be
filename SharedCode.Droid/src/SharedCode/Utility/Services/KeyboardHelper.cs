/*
 * Hides the soft keyboard for the current Forms activity and clears focus from its window.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Core.Utility.Services;
using Xamarin.Forms;


namespace SharedCode.Utility.Services
{
    public class KeyboardHelper : IKeyboardHelper
    {
        public void HideKeyboard()
        {
            var context = Forms.Context;
            InputMethodManager inputMethodManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;
            // Both the input method service and an activity context are needed, or nothing
            // happens; the window token comes from the focused view, if there is one.
            if (inputMethodManager != null && context is Activity)
            {
               var activity = context as Activity;
               var hobj = (context as Activity).CurrentFocus?.WindowToken;
               inputMethodManager.HideSoftInputFromWindow(hobj, HideSoftInputFlags.None);
               activity.Window.DecorView.ClearFocus();
            }
        }
    }
}
