/*
 * Sets up the native input of an ExtendedEntry whose keyboard is numeric, choosing which
 * characters it accepts from its decimal and negative-sign flags; other keyboards keep the base
 * renderer's setup.
 */
using Android.Content;
using Android.Text;
using Android.Text.Method;
using Android.Widget;
using Core.Utility.Custom;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ExtendedEntry), typeof(SharedCode.Utility.Services.Droid.ExtendedEntryRenderer))]
namespace SharedCode.Utility.Services.Droid
{
    public class ExtendedEntryRenderer : EntryRenderer
    {
        public ExtendedEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);
            // A null new element means the renderer is being detached, so nothing is set up.
            if (e.NewElement == null) return;

            var control = e.NewElement as ExtendedEntry;
            if (Element != null && Element.Keyboard == Xamarin.Forms.Keyboard.Numeric)
            {
                var editText = Control;

                if (control.IsDecimalVisible)
                {
                    // With decimals allowed, a key listener limits typing to digits, point and
                    // comma, plus the minus sign when negatives are shown, giving "1234567890.,-".
                    var digitsKeyListener = "1234567890.,";
                    if (control.IsNegativeSignVisible)
                        digitsKeyListener += "-";

                    editText.KeyListener = DigitsKeyListener.GetInstance(digitsKeyListener);
                }
                else
                {
                    // Without decimals, the input type alone limits entry to whole numbers, signed
                    // only when the negative sign is shown.
                    if (control.IsNegativeSignVisible)
                    {
                        editText.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagSigned;
                    }
                    else
                    {
                        editText.InputType =  InputTypes.ClassNumber;
                    }
                }
            }
        }
    }
}
