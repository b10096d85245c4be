// Stand-in for Mono.Android's Android.Views.View and ViewGroup: a headless view tree that keeps
// its layout, attachment to a window, focus and clicks, and draws backgrounds on a Canvas.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;

namespace Android.Views
{
    public interface IViewParent
    {
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1,
    }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        LowProfile = 1,
        HideNavigation = 2,
        Fullscreen = 4,
    }

    public class View : Java.Lang.Object
    {
        Color? background;
        int backgroundResource;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        /// <summary>
        /// An unset id is 0 here, where Android uses View.NO_ID (-1). So FindViewById(0) returns
        /// the first view that never got an id.
        /// </summary>
        public int Id { get; set; }

        public IViewParent Parent { get; internal set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public ViewStates Visibility { get; set; }

        public bool Clickable { get; set; }

        public StatusBarVisibility SystemUiVisibility { get; set; }

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;

        internal Window AttachedWindow { get; private set; }

        public bool IsAttachedToWindow => AttachedWindow != null;

        public IBinder WindowToken => AttachedWindow?.Token;

        public bool IsFocused => AttachedWindow != null && AttachedWindow.Focused == this;

        public event EventHandler Click;

        // Runs the click listeners, as a tap does; false when there are none.
        public bool PerformClick()
        {
            var handler = Click;
            if (handler == null) return false;
            handler(this, EventArgs.Empty);
            return true;
        }

        public virtual void SetBackgroundColor(Color color)
        {
            background = color;
            backgroundResource = 0;
        }

        public virtual void SetBackgroundResource(int resid)
        {
            backgroundResource = resid;
            background = null;
        }

        public bool RequestFocus()
        {
            // Focusability is not checked. Android refuses focus to a view that is not focusable,
            // which a plain View is not by default.
            if (AttachedWindow == null || Visibility != ViewStates.Visible) return false;
            AttachedWindow.Focused = this;
            return true;
        }

        public virtual void ClearFocus()
        {
            if (AttachedWindow != null && AttachedWindow.Focused == this)
                AttachedWindow.Focused = null;
        }

        public View FindViewById(int id) => FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        public void Layout(int l, int t, int r, int b)
        {
            var changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        // Background, then the view's own content, then its children.
        public virtual void Draw(Canvas canvas)
        {
            // Only a colour background is painted. An id set by SetBackgroundResource is stored
            // but draws nothing, whereas Android draws that drawable.
            if (background.HasValue)
                using (var paint = new Paint { Color = background.Value })
                    canvas.DrawRect(new Rect(0, 0, Width, Height), paint);
            OnDraw(canvas);
            DispatchDraw(canvas);
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        protected virtual void DispatchDraw(Canvas canvas)
        {
        }

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        internal virtual void DispatchAttachedToWindow(Window window)
        {
            AttachedWindow = window;
            OnAttachedToWindow();
        }

        internal virtual void DispatchDetachedFromWindow()
        {
            ClearFocus();
            OnDetachedFromWindow();
            AttachedWindow = null;
        }

        public static View Inflate(Context context, int resource, ViewGroup root)
            => LayoutInflater.From(context).Inflate(resource, root);
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public virtual void AddView(View child)
        {
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            // A child added without LayoutParameters keeps null. Android's addView gives it the
            // group's default layout params.
            children.Add(child);
            child.Parent = this;
            if (AttachedWindow != null) child.DispatchAttachedToWindow(AttachedWindow);
        }

        public virtual void RemoveView(View view)
        {
            if (!children.Remove(view)) return;
            if (view.IsAttachedToWindow) view.DispatchDetachedFromWindow();
            view.Parent = null;
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in children.ToArray()) RemoveView(child);
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var child in children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null) return found;
            }
            return null;
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            foreach (var child in children)
            {
                if (child.Visibility != ViewStates.Visible) continue;
                canvas.Save();
                canvas.Translate(child.Left, child.Top);
                child.Draw(canvas);
                canvas.Restore();
            }
        }

        internal override void DispatchAttachedToWindow(Window window)
        {
            base.DispatchAttachedToWindow(window);
            foreach (var child in children.ToArray()) child.DispatchAttachedToWindow(window);
        }

        internal override void DispatchDetachedFromWindow()
        {
            foreach (var child in children.ToArray()) child.DispatchDetachedFromWindow();
            base.DispatchDetachedFromWindow();
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class ContextThemeWrapper : ContextWrapper
    {
    }

    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message) { }
    }

    // Turns a layout resource into views. The headless app has no compiled layout XML, so each
    // layout id that the app inflates is built by a factory registered for it (the app's
    // resource code registers them); an unknown id fails as a missing resource does on Android.
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly Dictionary<int, Func<Context, View>> layouts = new Dictionary<int, Func<Context, View>>();

        readonly Context context;

        LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public static void Register(int layoutResId, Func<Context, View> build)
        {
            lock (layouts) layouts[layoutResId] = build;
        }

        public View Inflate(int resource, ViewGroup root)
        {
            Func<Context, View> build;
            lock (layouts)
                if (!layouts.TryGetValue(resource, out build))
                    throw new InflateException($"Resource ID #0x{resource:x} is not a layout this app has.");
            var view = build(context);
            if (root == null) return view;
            root.AddView(view);
            return root;
        }
    }
}
