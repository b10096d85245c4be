/*
 * Holds the GUIDs of GATT characteristics for the sensors and boosters, plus short hex strings
 * naming characteristics as a booster reports them. The four standard entries are built from
 * 16-bit numbers with UuidFromPartial; the others are fixed 128-bit literals.
 */
using System;
using Core.Utility.Extentions;

namespace Core.BLE
{
    public static class GTDeviceCharacteristics  //UUID characteristic
    {
        // Base UUID = 0000xxxx-0000-1000-8000-00805F9B34FB, from Device Information Service, Bluetooth SS spec
        public static Guid ModelNumber = 10788.UuidFromPartial(); /* UUID 2A24 */
        /// <summary>
        /// The decimal argument is the UUID noted beside it written in base ten, e.g. 10790 equals
        /// 0x2A26.
        /// </summary>
        public static Guid FirmwareVersion = 10790.UuidFromPartial(); /*UUID 2A26*/
        public static Guid HardwareVersion = 10791.UuidFromPartial(); /*UUID 2A27*/
        public static Guid ManufacturerName = 10793.UuidFromPartial(); /*UUID 2A29*/


        /// <summary>
        /// Guid parsing ignores letter case, so the mixed-case literals here need no normalising.
        /// </summary>
        public static Guid TemperatureSensor1 = new Guid("9565d10b-ed0c-447e-add7-e4fbc250860c");
        public static Guid TemperatureSensor2 = new Guid("aaf501f9-e4fd-453a-935d-2e8f7c5de71e");
        public static Guid RelativeHumidity = new Guid("48A3EA9D-D0F6-4C05-AB5D-943FBE9F10B6");
        public static Guid DeviceStatus = new Guid("0A559D95-FC23-4158-89F9-45F305442AA8");
        public static Guid InternalLoggerCounter = new Guid("1A622937-385E-49D9-8FA2-11CC0495A6BD");
        public static Guid BatteryLevel = new Guid("8388C916-0587-4C90-A206-68C5019795E3"); //characteristic!!!
        public static Guid GattClientCommand = new Guid("00A3437C-C802-4ACE-B7D5-0AD0D1E1D56D"); //characteristic!!
        public static Guid DataBuffer = new Guid("073E771D-F8BF-4EED-8DA0-54CC77C85F0F"); //characteristic!!
        public static Guid OTAControl = new Guid("F7BF3564-FB6D-4E53-88A4-5E37E0326063"); // characteristic!

        /// <summary>
        /// The Booster-prefixed entries are the booster-side characteristics, kept apart from the
        /// sensor set above.
        /// </summary>
        public static Guid BoosterStatus = new Guid("8794D55B-9A74-46AF-8061-70C696B3E56A");
        public static Guid BoosterBatteryLevel = new Guid("5B31561E-6A03-11EA-BC55-0242AC130003");
        public static Guid BoosterChargeStatus = new Guid("5456028b-29c2-468d-9b0d-d2e20db70d5a");
        public static Guid BoosterCommand = new Guid("11af0cfc-376d-492b-9b58-d2a9f2b828cd");
        public static Guid BoosterDataBuffer = new Guid("bebfb842-7a5b-405e-9ec7-8d06e14092a9");
        public static Guid BoosterDiscoveredDevices = new Guid("B411ECE6-A4BB-4E1A-A6B9-98C9A58D2EDB");
        public static Guid BoosterSensorDataCount = new Guid("7c1816c7-1a8f-437d-ab14-6ae0719ac345");
        public static Guid BoosterSensorStatus = new Guid("9eafc59b-686b-44cb-b0e1-ef379229d4e1");

        /// <summary>
        /// Each string holds the two bytes of a 16-bit UUID above in swapped order, e.g. 2A24
        /// becomes "242A", so comparisons must use this form, not the UUID text.
        /// </summary>
        public static string ModelNumberFromBooster = "242A";
        public static string HardwareVersionFromBooster = "272A";
        public static string FirmwareVersionFromBooster = "262A";
        public static string DeviceNameFromBooster = "002A"; /*Characterostic UUID*/
    }
}
