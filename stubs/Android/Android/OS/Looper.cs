// Stand-in for Mono.Android's Android.OS.Looper and Handler: a message loop per thread, with a
// SynchronizationContext that posts to it (as the main thread of an Android app has).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        [ThreadStatic] static Looper current;

        static readonly Stopwatch clock = Stopwatch.StartNew();

        readonly object gate = new object();
        readonly List<Message> queue = new List<Message>();
        long sequence;
        bool quitting;

        Looper()
        {
            Thread = Thread.CurrentThread;
            SynchronizationContext = new LooperSynchronizationContext(this);
        }

        public static Looper MainLooper { get; private set; }

        public Thread Thread { get; }

        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        internal SynchronizationContext SynchronizationContext { get; }

        internal static long UptimeMillis => clock.ElapsedMilliseconds;

        public static Looper MyLooper() => current;

        // Makes a looper for this thread and installs its SynchronizationContext, so that awaits
        // started here come back to this thread.
        public static void Prepare()
        {
            if (current != null)
                throw new Java.Lang.RuntimeException("Only one Looper may be created per thread");
            current = new Looper();
            // Android's Looper.prepare sets no SynchronizationContext. Here every prepared thread
            // gets one, not only the main thread.
            System.Threading.SynchronizationContext.SetSynchronizationContext(current.SynchronizationContext);
        }

        public static void PrepareMainLooper()
        {
            if (MainLooper != null)
                throw new Java.Lang.IllegalStateException("The main Looper has already been prepared.");
            Prepare();
            MainLooper = current;
        }

        // Runs this thread's messages in time order until Quit. An exception thrown by a message
        // leaves the loop, as an uncaught exception on the main thread ends an Android app.
        public static void Loop()
        {
            var me = current ?? throw new Java.Lang.RuntimeException("No Looper; Looper.prepare() wasn't called on this thread.");
            while (true)
            {
                Message next;
                lock (me.gate)
                {
                    while (true)
                    {
                        if (me.quitting) return;
                        if (me.queue.Count == 0)
                        {
                            // With nothing queued, the wait has no timeout; Enqueue and Quit wake
                            // it with PulseAll.
                            Monitor.Wait(me.gate);
                            continue;
                        }
                        var wait = me.queue[0].When - UptimeMillis;
                        if (wait > 0)
                        {
                            // For a future message, the wait is bounded by the time left and the
                            // queue is re-checked after it, because a sooner message may have been
                            // inserted meanwhile.
                            Monitor.Wait(me.gate, (int)Math.Min(wait, int.MaxValue));
                            continue;
                        }
                        next = me.queue[0];
                        me.queue.RemoveAt(0);
                        break;
                    }
                }
                next.Callback();
            }
        }

        public void Quit()
        {
            lock (gate)
            {
                quitting = true;
                queue.Clear();
                Monitor.PulseAll(gate);
            }
        }

        internal bool Enqueue(Action callback, long delayMillis, object owner)
        {
            lock (gate)
            {
                if (quitting) return false;
                var message = new Message
                {
                    When = UptimeMillis + Math.Max(0, delayMillis),
                    Sequence = sequence++,
                    Callback = callback,
                    Owner = owner,
                };
                // A message goes after every queued message with the same When, so posts due at
                // once run in the order they were posted.
                var index = queue.FindIndex(m => m.When > message.When);
                if (index < 0) queue.Add(message); else queue.Insert(index, message);
                Monitor.PulseAll(gate);
                return true;
            }
        }

        internal void Remove(object owner, Action callback)
        {
            lock (gate)
                queue.RemoveAll(m => m.Owner == owner && (callback == null || Equals(m.Callback, callback)));
        }

        // Runs the action on this looper's thread: at once when already there, else posted.
        internal void Run(Action action)
        {
            if (IsCurrentThread) action();
            else Enqueue(action, 0, this);
        }

        sealed class Message
        {
            public long When;
            public long Sequence;
            public Action Callback;
            public object Owner;
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;

            public LooperSynchronizationContext(Looper looper) { this.looper = looper; }

            public override void Post(SendOrPostCallback d, object state) => looper.Enqueue(() => d(state), 0, looper);

            public override void Send(SendOrPostCallback d, object state)
            {
                if (looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }
                using var done = new ManualResetEventSlim();
                System.Exception error = null;
                looper.Enqueue(() =>
                {
                    try { d(state); }
                    catch (System.Exception e) { error = e; }
                    finally { done.Set(); }
                }, 0, looper);
                done.Wait();
                if (error != null) throw error;
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Handler : Java.Lang.Object
    {
        readonly Looper looper;

        // Binds to the calling thread's looper; a thread without one cannot make a Handler.
        public Handler()
            : this(Looper.MyLooper() ?? throw new Java.Lang.RuntimeException(
                "Can't create handler inside thread " + System.Threading.Thread.CurrentThread.ManagedThreadId
                + " that has not called Looper.prepare()"))
        {
        }

        public Handler(Looper looper)
        {
            this.looper = looper ?? throw new ArgumentNullException(nameof(looper));
        }

        public bool Post(Action action) => looper.Enqueue(action, 0, this);

        public bool PostDelayed(Action action, long delayMillis) => looper.Enqueue(action, delayMillis, this);

        public void RemoveCallbacks(Action action) => looper.Remove(this, action);
    }
}
