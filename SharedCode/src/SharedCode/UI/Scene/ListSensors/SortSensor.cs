namespace SharedCode.UI.Scene.ListSensors
{
    /// <summary>
    /// Orders of the sensor list. The value is kept as an int in AppProperties.SortPreferences, so
    /// the numbers must stay stable. The upper-case names are the ones the sort options on the
    /// page use; each one is the same value as the ordering the interactor applies, for example
    /// NAME is AZ (by title) and LAST_TAGGED is RecentlyCreated (newest sensor first).
    /// </summary>
    public enum SortSensor
    {
        AZ = 0,
        TemperatureLowToHigh = 1,
        StrengthHighToLow = 2,
        SignalHighToLow = 3,
        RecentOnTop = 4,
        RecentlyCreated = 5,

        NAME = AZ,
        TEMPERATURE = TemperatureLowToHigh,
        STRENGTH_ACHIEVED = StrengthHighToLow,
        SIGNAL_STRENGTH = SignalHighToLow,
        LAST_UPDATED = RecentOnTop,
        LAST_TAGGED = RecentlyCreated
    }
}
