/*
 * Gives static access to device facts through the IDeviceInformation and IBattery services
 * resolved from ServiceLocator at call time, plus a screen size field that this class only stores.
 * GetModel can be redirected to a platform-supplied delegate, and the battery getters tolerate a
 * missing battery service.
 */
using System;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.Utility
{
    /// <summary>
    /// Represents Device's Information
    /// </summary>
    public static class DeviceManager
    {
        /// <summary>
        /// Public mutable field; nothing in this class assigns it, so it holds whatever a caller
        /// last stored.
        /// </summary>
        public static Size ScreenSize;
        /// <summary>
        /// When set, GetModel calls it with the key "hw.machine" instead of asking
        /// IDeviceInformation.
        /// </summary>
        public static Func<string, string> FuncGetModel;

        public static string GetModel()
        {


            if (FuncGetModel == null)
                return ServiceLocator.GetService<IDeviceInformation>().Model;
            else
                return FuncGetModel.Invoke("hw.machine");
        }

        public static string GetOSVersion()
        {
            return ServiceLocator.GetService<IDeviceInformation>().Version;
        }

        public static string GetPlatform()
        {
            return ServiceLocator.GetService<IDeviceInformation>().Platform;
        }

        public static bool IsAndroid => ServiceLocator.GetService<IDeviceInformation>().IsAndroid;

        public static string GetDeviceType()
        {
            return ServiceLocator.GetService<IDeviceInformation>().DeviceType;
        }

        public static string GetDeviceBatteryStatus()
        {
            // If no IBattery is registered, the string battery getters return null and the numeric
            // ones return 0 through the null-coalescing fallback.
            return ServiceLocator.GetService<IBattery>()?.Status.ToString();
        }
        public static int GetDeviceBatteryLeval()
        {
            return ServiceLocator.GetService<IBattery>()?.RemainingChargePercent ?? 0;

        }
        public static string GetDeviceBatteryHealth()
        {
            return ServiceLocator.GetService<IBattery>()?.Health.ToString();
        }
        public static float GetDeviceBatteryTemerature()
        {
            return ServiceLocator.GetService<IBattery>()?.Temperature ?? 0;
        }
        public static float GetDeviceBatteryVoltage()
        {
            return ServiceLocator.GetService<IBattery>()?.Voltage ?? 0;
        }
        public static float GetDeviceBatteryCurrentAverage()
        {
            return ServiceLocator.GetService<IBattery>()?.CurrentAverage ?? 0;
        }
        public static float GetDeviceBatteryCurrentNow()
        {
            return ServiceLocator.GetService<IBattery>()?.CurrentNow ?? 0;
        }
    }
}
