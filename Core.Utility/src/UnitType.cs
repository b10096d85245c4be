namespace Core.Utility
{
    /// <summary>
    /// The unit setting has two states: metric (Celsius, MPa) and imperial (Fahrenheit, psi).
    /// The names of one state are aliases of the same value, so any of them can be compared with
    /// AppSettingValues.GetUnit(). Metric is 0, the value read when nothing was stored yet.
    /// </summary>
    public enum UnitType
    {
        Metric = 0,
        Imperial = 1,

        METRIC = Metric,
        SI = Metric,
        Celsius = Metric,
        CELSIUS = Metric,
        Celcius = Metric,
        Mpa = Metric,

        Fahrenheit = Imperial,
    }
}
