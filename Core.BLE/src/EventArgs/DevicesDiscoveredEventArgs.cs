/*
 * Event data for a discovery: the newly found device plus a string-keyed dictionary of discovered
 * devices.
 */
using System.Collections.Generic;
using Core.BLE.Models;

namespace Core.BLE.EventArgs
{
    public class DevicesDiscoveredEventArgs : System.EventArgs
    {
        public Dictionary<string, LannelorDevice> DiscoveredDevices { get; set; }
        public LannelorDevice NewDevice { get; set; }

        public DevicesDiscoveredEventArgs()
        {
        }
    }
}
