/*
 * Empty event data; raising it only signals that the service discovery callback ran.
 */
using System;

namespace Core.BLE.EventArgs.Droid {
    public class ServicesDiscoveredCallbackEventArgs {
    }
}
