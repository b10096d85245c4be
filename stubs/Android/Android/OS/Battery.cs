// Stand-in for Mono.Android's Android.OS battery types. The sticky ACTION_BATTERY_CHANGED intent
// is read from the machine's power supply (/sys/class/power_supply); a machine without a battery
// reports a full battery on mains power. BatteryManager's current properties are read there too.
using System;
using System.IO;
using Android.Content;

namespace Android.OS
{
    public enum BatteryStatus
    {
        Unknown = 1,
        Charging = 2,
        Discharging = 3,
        NotCharging = 4,
        Full = 5,
    }

    public enum BatteryPlugged
    {
        Ac = 1,
        Usb = 2,
        Wireless = 4,
    }

    public enum BatteryHealth
    {
        Unknown = 1,
        Good = 2,
        Overheat = 3,
        Dead = 4,
        OverVoltage = 5,
        UnspecifiedFailure = 6,
        Cold = 7,
    }

    public enum BatteryProperty
    {
        ChargeCounter = 1,
        CurrentNow = 2,
        CurrentAverage = 3,
        Capacity = 4,
        EnergyCounter = 5,
        Status = 6,
    }

    public class BatteryManager : Java.Lang.Object
    {
        public const string ExtraHealth = "health";
        public const string ExtraLevel = "level";
        public const string ExtraPlugged = "plugged";
        public const string ExtraScale = "scale";
        public const string ExtraStatus = "status";
        public const string ExtraTemperature = "temperature";
        public const string ExtraVoltage = "voltage";

        const string PowerSupply = "/sys/class/power_supply";

        internal static Intent ReadBatteryChanged()
        {
            var intent = new Intent(Intent.ActionBatteryChanged);
            intent.PutExtra(ExtraScale, 100);
            var plugged = 0;
            string battery = null;
            if (Directory.Exists(PowerSupply))
            {
                foreach (var supply in Directory.GetDirectories(PowerSupply))
                {
                    var type = Read(supply, "type");
                    // Only the first supply of type Battery is used; every other online supply
                    // adds its plug bit, so a mains adapter and a USB port both online give 1 | 2
                    // = 3.
                    if (type == "Battery" && battery == null) battery = supply;
                    else if (Read(supply, "online") == "1")
                        plugged |= type == "USB" ? (int)BatteryPlugged.Usb
                                 : type == "Wireless" ? (int)BatteryPlugged.Wireless
                                 : (int)BatteryPlugged.Ac;
                }
            }

            if (battery == null)
            {
                intent.PutExtra(ExtraLevel, 100);
                intent.PutExtra(ExtraStatus, (int)BatteryStatus.Full);
                intent.PutExtra(ExtraPlugged, (int)BatteryPlugged.Ac);
                intent.PutExtra(ExtraHealth, (int)BatteryHealth.Good);
                return intent;
            }

            // With no readable capacity file, the intent gets no level extra at all.
            if (int.TryParse(Read(battery, "capacity"), out var capacity))
                intent.PutExtra(ExtraLevel, capacity);
            intent.PutExtra(ExtraStatus, (int)(Read(battery, "status") switch
            {
                "Charging" => BatteryStatus.Charging,
                "Discharging" => BatteryStatus.Discharging,
                "Not charging" => BatteryStatus.NotCharging,
                "Full" => BatteryStatus.Full,
                _ => BatteryStatus.Unknown,
            }));
            intent.PutExtra(ExtraPlugged, plugged);
            // A battery without a health file reports Good, so Unknown is never reported.
            intent.PutExtra(ExtraHealth, (int)(Read(battery, "health") switch
            {
                "Good" => BatteryHealth.Good,
                "Overheat" => BatteryHealth.Overheat,
                "Dead" => BatteryHealth.Dead,
                "Over voltage" => BatteryHealth.OverVoltage,
                "Cold" => BatteryHealth.Cold,
                null => BatteryHealth.Good,
                _ => BatteryHealth.UnspecifiedFailure,
            }));
            // sysfs gives tenths of a degree and microvolts; Android's extras are tenths and millivolts.
            if (int.TryParse(Read(battery, "temp"), out var temp))
                intent.PutExtra(ExtraTemperature, temp);
            if (long.TryParse(Read(battery, "voltage_now"), out var microVolts))
                intent.PutExtra(ExtraVoltage, (int)(microVolts / 1000));
            return intent;
        }

        /// <summary>
        /// The battery's current in microamperes, as sysfs gives it; long.MinValue where the
        /// machine has no battery or does not report the property.
        /// </summary>
        public long GetLongProperty(BatteryProperty id)
        {
            // Only the two current properties are read here; ChargeCounter, Capacity,
            // EnergyCounter and Status always give long.MinValue, though Android can report them.
            var name = id == BatteryProperty.CurrentNow ? "current_now" : id == BatteryProperty.CurrentAverage ? "current_avg" : null;
            var battery = Directory.Exists(PowerSupply) ? Array.Find(Directory.GetDirectories(PowerSupply), supply => Read(supply, "type") == "Battery") : null;
            return battery != null && name != null && long.TryParse(Read(battery, name), out var value) ? value : long.MinValue;
        }

        static string Read(string dir, string name)
        {
            try
            {
                var path = Path.Combine(dir, name);
                return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
