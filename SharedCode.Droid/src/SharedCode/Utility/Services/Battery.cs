/*
 * Reads battery state for the shared IBattery interface. Most properties register a null receiver
 * for the sticky battery-changed broadcast, which hands back the last broadcast intent without
 * subscribing, and read one extra from it. The two current properties query BatteryManager
 * properties instead. Every get reads fresh values, nothing is cached, and each catch block
 * rethrows the exception unchanged.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core.Utility.Services;
using BatteryHealth = Core.Utility.Services.BatteryHealth;
using BatteryStatus = Core.Utility.Services.BatteryStatus;

namespace SharedCode.Utility.Services
{
    public class Battery : IBattery
    {
        /// <summary>
        /// Percentage from the level and scale extras, rounded down: level 57 on scale 100 gives
        /// 57, and level 3 on scale 4 gives 75.
        /// </summary>
        public int RemainingChargePercent
        {
            get
            {
                try
                {
                using var filter = new IntentFilter(Intent.ActionBatteryChanged);
                using var battery = Android.App.Application.Context.RegisterReceiver(null, filter);
                var level = battery.GetIntExtra(BatteryManager.ExtraLevel, -1);
                var scale = battery.GetIntExtra(BatteryManager.ExtraScale, -1);
                // Multiplying by 100D makes the division floating point before the floor, so
                // integer division of level by scale cannot cut the result down to 0.
                return (int)Math.Floor(level * 100D / scale);
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Combines the plug extra and the status extra, checked in that order.
        /// </summary>
        public BatteryStatus Status
        {
            get
            {
                try
                {
                using var filter = new IntentFilter(Intent.ActionBatteryChanged);
                using var battery = Android.App.Application.Context.RegisterReceiver(null, filter);
                // Are we charging / charged?
                var status = battery.GetIntExtra(BatteryManager.ExtraStatus, -1);
                var isCharging = status == (int)Android.OS.BatteryStatus.Charging || status == (int)Android.OS.BatteryStatus.Full;

                // How are we charging?
                var chargePlug = battery.GetIntExtra(BatteryManager.ExtraPlugged, -1);
                var acCharge = chargePlug == (int)Android.OS.BatteryPlugged.Ac;
                var usbCharge = chargePlug == (int)Android.OS.BatteryPlugged.Usb;
                var wirelessCharge = false;
                wirelessCharge = chargePlug == (int)Android.OS.BatteryPlugged.Wireless;

                // Any of the AC, USB or wireless plug values is reported as Charging before the
                // status extra is looked at, so a full battery on a charger reads Charging, not
                // Full.
                if (acCharge || usbCharge || wirelessCharge)
                        return BatteryStatus.Charging;
                // With no plug, the status extra maps one to one onto the shared enum. The -1
                // default for a missing extra, and any value without a case, become Unknown.
                switch (status)
                    {
                        case (int)Android.OS.BatteryStatus.Charging:
                            return BatteryStatus.Charging;
                        case (int)Android.OS.BatteryStatus.Discharging:
                            return BatteryStatus.Discharging;
                        case (int)Android.OS.BatteryStatus.Full:
                            return BatteryStatus.Full;
                        case (int)Android.OS.BatteryStatus.NotCharging:
                            return BatteryStatus.NotCharging;
                        default:
                            return BatteryStatus.Unknown;
                    }
                }
                catch
                {
                    throw;
                }
            }
        }

        public BatteryHealth Health
        {
            get
            {
                try
                {
                using var filter = new IntentFilter(Intent.ActionBatteryChanged);
                using var battery = Android.App.Application.Context.RegisterReceiver(null, filter);
                // The health extra defaults to 0 when missing. That value, and any health without
                // a case here such as Android's unspecified failure, map to Unknown.
                var health = battery.GetIntExtra(BatteryManager.ExtraHealth, 0);
                    switch (health)
                    {
                        case (int)Android.OS.BatteryHealth.Cold:
                            return BatteryHealth.Cold;
                        case (int)Android.OS.BatteryHealth.Dead:
                            return BatteryHealth.Dead;
                        case (int)Android.OS.BatteryHealth.Good:
                            return BatteryHealth.Good;
                        case (int)Android.OS.BatteryHealth.OverVoltage:
                            return BatteryHealth.OverVoltage;
                        case (int)Android.OS.BatteryHealth.Overheat:
                            return BatteryHealth.Overheat;
                        default:
                            return BatteryHealth.Unknown;
                    }
                }
                catch
                {
                    throw;
                }
            }
        }

        public float Temperature
        {
            get
            {
                try
                {
                using var filter = new IntentFilter(Intent.ActionBatteryChanged);
                using var battery = Android.App.Application.Context.RegisterReceiver(null, filter);
                // The temperature extra is in tenths of a degree Celsius, so 315 becomes 31.5; a
                // missing extra gives -0.1.
                return (float)(battery.GetIntExtra(BatteryManager.ExtraTemperature, -1) / 10d);
                }
                catch
                {
                    throw;
                }
            }
        }

        public float Voltage
        {
            get
            {
                try
                {
                using var filter = new IntentFilter(Intent.ActionBatteryChanged);
                using var battery = Android.App.Application.Context.RegisterReceiver(null, filter);
                // The voltage extra is in millivolts, so 3850 becomes 3.85 volts; a missing extra
                // gives 0.
                return (float)(battery.GetIntExtra(BatteryManager.ExtraVoltage, 0) / 1000d);
                }
                catch
                {
                    throw;
                }
            }
        }

        public float CurrentAverage
        {
            get
            {
                try
                {
                // The value is read from the battery manager property and divided by 1000. An
                // unsupported property reads long.MinValue, and 0 is returned for it.
                var manager = (BatteryManager)Android.App.Application.Context.GetSystemService(Context.BatteryService);
                // BatteryManager reports current in microamperes, so dividing by 1000 gives
                // milliamperes; for example, 250000 becomes 250.
                var current = manager.GetLongProperty(BatteryProperty.CurrentAverage);
                return current == long.MinValue ? 0 : (float)(current / 1000d);
                }
                catch
                {
                    throw;
                }
            }
        }

        public float CurrentNow
        {
            get
            {
                try
                {
                var manager = (BatteryManager)Android.App.Application.Context.GetSystemService(Context.BatteryService);
                var current = manager.GetLongProperty(BatteryProperty.CurrentNow);
                // Same conversion as CurrentAverage, but for the instant reading; long.MinValue,
                // which means the property is unsupported, becomes 0.
                return current == long.MinValue ? 0 : (float)(current / 1000d);
                }
                catch
                {
                    throw;
                }
            }
        }
    }
}
