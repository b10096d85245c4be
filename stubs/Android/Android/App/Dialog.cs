// Stand-in for Mono.Android's Android.App.Dialog: a window of its own, shown over the activity; the
// host keeps the list of dialogs on show (ActivityThread.ShowingDialogs).
using System;
using Android.Content;
using Android.Views;

namespace Android.App
{
    public class Dialog : Java.Lang.Object
    {
        Window window;

        public Dialog(Context context) : this(context, 0) { }

        /// <summary>
        /// themeResId is ignored here, while Android applies that theme to the dialog's context.
        /// </summary>
        public Dialog(Context context, int themeResId)
        {
            Context = context;
        }

        public Context Context { get; }

        public Window Window => window ??= new Window(Context);

        public bool IsShowing { get; private set; }

        internal bool Cancelable { get; private set; } = true;

        public event EventHandler DismissEvent;

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        public void SetCancelable(bool flag) => Cancelable = flag;

        public virtual void Show()
        {
            if (IsShowing) return;
            OnBeforeShow();
            IsShowing = true;
            Window.Attach();
            ActivityThread.DialogShown(this);
        }

        private protected virtual void OnBeforeShow() { }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Window.Detach();
            ActivityThread.DialogDismissed(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Here Cancel only dismisses; Android also raises the cancel event before dismissing.
        /// </summary>
        public virtual void Cancel() => Dismiss();
    }
}
