/*
 * ConfirmBuilder subclass exposing a Remember flag that RememberAndConfirmAsync reports after the
 * dialog closes.
 */
using Acr.UserDialogs;
using Acr.UserDialogs.Builders;
using Android.App;
using Android.Widget;

namespace SharedCode.Utility.UserDialogs {
    public class RememberConfirmBuilder : ConfirmBuilder {
        public bool Remember { get; private set; }

        public RememberConfirmBuilder() {
        }
    }
}
