// Stand-in for Mono.Android's Android.Views.SurfaceView: its surface exists while the view is
// attached to a window, and the holder's callbacks hear of it.
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public interface ISurfaceHolder
    {
        void AddCallback(ISurfaceHolderCallback callback);
        void RemoveCallback(ISurfaceHolderCallback callback);
        void SetFixedSize(int width, int height);
    }

    public interface ISurfaceHolderCallback
    {
        void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height);
        void SurfaceCreated(ISurfaceHolder holder);
        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    public class SurfaceView : View
    {
        readonly SurfaceHolder holder;

        public SurfaceView(Context context) : base(context)
        {
            holder = new SurfaceHolder(this);
        }

        public ISurfaceHolder Holder => holder;

        internal bool ZOrderOnTop { get; private set; }

        public void SetZOrderOnTop(bool onTop) => ZOrderOnTop = onTop;

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            holder.Create();
        }

        protected override void OnDetachedFromWindow()
        {
            holder.Destroy();
            base.OnDetachedFromWindow();
        }

        sealed class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
        {
            readonly SurfaceView view;
            readonly List<ISurfaceHolderCallback> callbacks = new List<ISurfaceHolderCallback>();
            int fixedWidth, fixedHeight;
            bool created;

            public SurfaceHolder(SurfaceView view) { this.view = view; }

            public void AddCallback(ISurfaceHolderCallback callback)
            {
                if (!callbacks.Contains(callback)) callbacks.Add(callback);
            }

            public void RemoveCallback(ISurfaceHolderCallback callback) => callbacks.Remove(callback);

            /// <summary>
            /// The size is only stored and is used at the next Create. Android also reports a new
            /// size through SurfaceChanged while the surface exists.
            /// </summary>
            public void SetFixedSize(int width, int height)
            {
                fixedWidth = width;
                fixedHeight = height;
            }

            public void Create()
            {
                if (created) return;
                created = true;
                foreach (var callback in callbacks.ToArray()) callback.SurfaceCreated(this);
                var width = fixedWidth > 0 ? fixedWidth : view.Width;
                var height = fixedHeight > 0 ? fixedHeight : view.Height;
                // The format is always Rgba8888 here, because the stub holder has no way to set a
                // format as Android's holder does.
                foreach (var callback in callbacks.ToArray()) callback.SurfaceChanged(this, Format.Rgba8888, width, height);
            }

            public void Destroy()
            {
                if (!created) return;
                created = false;
                foreach (var callback in callbacks.ToArray()) callback.SurfaceDestroyed(this);
            }
        }
    }
}
