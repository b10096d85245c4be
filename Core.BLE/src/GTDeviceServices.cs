using System;
using Core.Utility.Extentions;
using Core.Utility;

namespace Core.BLE
{
    /// <summary>
    /// Service UUIDs that hold the characteristics in GTDeviceCharacteristics.
    /// </summary>
    public static class GTDeviceServices // UUID services 
    {
        // Base UUID = 0000xxxx-0000-1000-8000-00805F9B34FB, from Device Information Service, Bluetooth SS spec
        public static Guid DeviceInformationService = 6154.UuidFromPartial(); /*UUID 180A*/
        public static Guid GenericAccessService = 6144.UuidFromPartial(); /*UUID 1800*/

        public static Guid DeviceDataService = new Guid("7D4E97C0-943F-11E3-9166-0002A5D5C51B"); //service
        public static Guid DeviceStatusService = new Guid("03B1E89C-0792-4D29-A60E-25A6A4EEF23B");//service
        public static Guid CommunicationService = new Guid("B0453913-6C30-4821-9940-584AC44C84E1");//service


        public static Guid RangeExtenderDeviceStatus = new Guid("5B3153da-6a03-11ea-bc55-0242ac130003");  //service
        public static Guid RangeExtenderCommunicationService = new Guid("d7113de8-113d-411d-8c47-d57ce91d2596"); //service

        /// <summary>
        /// Boosters expose the same standard Generic Access service as sensors.
        /// </summary>
        public static Guid RangeExtenderGenericAccessService = 6144.UuidFromPartial(); /*UUID 1800*/
    }
}
