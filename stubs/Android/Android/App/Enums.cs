// Stand-in for Mono.Android's Android.App enums.
using System;

namespace Android.App
{
    /// <summary>
    /// This lacks StickyCompatibility (0) and RedeliverIntent (3), which Android's start results
    /// include.
    /// </summary>
    public enum StartCommandResult
    {
        NotSticky = 2,
        Sticky = 1,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }

    public enum NotificationImportance
    {
        Unspecified = -1000,
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Mutable = 1 << 25,
        Immutable = 1 << 26,
        UpdateCurrent = 1 << 27,
        CancelCurrent = 1 << 28,
        NoCreate = 1 << 29,
        OneShot = 1 << 30,
    }

    [Flags]
    public enum NotificationFlags
    {
        OngoingEvent = 2,
        AutoCancel = 16,
        ForegroundService = 64,
    }
}
