namespace Core.Utility.Services
{
    public enum BatteryStatus
    {
        Unknown,
        Charging,
        Discharging,
        Full,
        NotCharging,
    }

    public enum BatteryHealth
    {
        Unknown,
        Good,
        Cold,
        Dead,
        Overheat,
        OverVoltage,
    }

    /// <summary>
    /// Battery state of the phone. Temperature is in degrees Celsius, Voltage in volts and the
    /// currents in milliamperes.
    /// </summary>
    public interface IBattery
    {
        int RemainingChargePercent { get; }

        BatteryStatus Status { get; }

        BatteryHealth Health { get; }

        float Temperature { get; }

        float Voltage { get; }

        float CurrentAverage { get; }

        float CurrentNow { get; }
    }
}
