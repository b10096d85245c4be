// Stand-in for Mono.Android's Android.Views.Window: the decor view of an activity or dialog, its
// flags, status bar colour and soft-input mode.
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x00000400,
        TranslucentStatus = 0x04000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000),
    }

    [Flags]
    public enum SoftInput
    {
        AdjustUnspecified = 0x00,
        AdjustResize = 0x10,
        AdjustPan = 0x20,
    }

    public class Window : Java.Lang.Object
    {
        readonly Widget.FrameLayout decor;

        internal Window(Context context)
        {
            decor = new Widget.FrameLayout(context);
        }

        internal IBinder Token { get; } = new Binder();

        internal View Focused { get; set; }

        internal WindowManagerFlags Flags { get; private set; }

        internal Color StatusBarColor { get; private set; }

        internal SoftInput SoftInputMode { get; private set; }

        public View DecorView => decor;

        public View CurrentFocus => Focused;

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        /// <summary>
        /// The colour is only stored. Android applies it only when DrawsSystemBarBackgrounds is set
        /// and TranslucentStatus is not.
        /// </summary>
        public void SetStatusBarColor(Color color) => StatusBarColor = color;

        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;

        public void SetContentView(View view)
        {
            decor.RemoveAllViews();
            // The view becomes the decor's direct child. Android places content inside a content
            // frame within the decor.
            decor.AddView(view);
        }

        internal void Attach()
        {
            if (!decor.IsAttachedToWindow) decor.DispatchAttachedToWindow(this);
        }

        internal void Detach()
        {
            if (decor.IsAttachedToWindow) decor.DispatchDetachedFromWindow();
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    // The headless device has no on-screen keyboard, so there is never one to hide.
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}
