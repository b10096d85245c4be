/*
 * Event payload that exposes the discovery information as a public field rather than a property.
 */
using System;

namespace Core.BLE.EventArgs
{
    public class DeviceDiscoveredEventArgs : System.EventArgs
    {
        public DeviceDiscoveryInformation DeviceDiscoveryInformation;
    }
}
