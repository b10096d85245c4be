/*
 * Fires an app-wide heartbeat through one shared instance. Start schedules a repeating timer every
 * 60 seconds (SecondsToBeat), and each tick publishes "application_heartbeated" through
 * MessagingCenter with this instance as sender. Stop only clears a flag that the timer reads on
 * its next tick. A generation counter keeps a quick Stop then Start from leaving two live timers.
 */
using System;
using Xamarin.Forms;

namespace Core.Utility
{
    /// <summary>
    /// A task that gets fired every periodic time
    /// </summary>
    public class HeartBeat
    {
        private static volatile HeartBeat _instance;
        private const long SecondsToBeat = 60;

        public static HeartBeat Instance()
        {
            // Double-checked locking: the outer test skips the lock once the instance exists. The
            // inner test stops two threads that both saw null from each making an instance. The
            // field is volatile so readers see the finished object.
            if (_instance == null)
                lock (_lockObj)
                    if (_instance == null)
                    {
                        _instance = new HeartBeat();
                    }

            return _instance;
        }

        private static readonly object _lockObj = new object();
        private bool _repeat = false;
        private int _generation = 0;

        public void Start()
        {
            if (_repeat) return;
            _repeat = true;
            // Each Start gets a new number. After Start (1), Stop, Start (2) within 60 seconds,
            // the old timer's next tick sees 1 != 2 and ends, so only one timer keeps sending.
            var generation = ++_generation;
            Device.StartTimer(TimeSpan.FromSeconds(SecondsToBeat), () =>
            {
                if (generation != _generation) return false;
                HeartBearted();
                // Returning false ends the timer. A tick that comes after Stop still sends one
                // heartbeat before the timer ends.
                return _repeat;
            });
        }

        public void Stop()
        {

            _repeat = false;
        }

        private void HeartBearted()
        {
            MessagingCenter.Send(this, "application_heartbeated");
        }
    }
}
