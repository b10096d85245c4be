using System;

namespace Core.Utility.Custom
{
    /// <summary>
    /// Guards actions against double taps. Reading IsMultipleTap records a tap: it is true when
    /// the previous recorded tap was less than a second ago, so the caller ignores the repeat.
    /// </summary>
    public static class MultipleTapReceiver
    {
        static readonly TimeSpan Interval = TimeSpan.FromMilliseconds(1000);
        static readonly object _lockObj = new object();
        static DateTime _lastTap = DateTime.MinValue;

        public static bool IsMultipleTap
        {
            get
            {
                lock (_lockObj)
                {
                    var now = DateTime.UtcNow;
                    var isRepeat = now - _lastTap < Interval;
                    _lastTap = now;
                    return isRepeat;
                }
            }
        }
    }
}
