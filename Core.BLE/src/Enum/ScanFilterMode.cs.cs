using System;

namespace Core.BLE.Enum
{
    /// <summary>
    /// Selects whether ScanAsync uses nameFilter, serviceIds or neither.
    /// </summary>
    public enum ScanFilterMode
    {
        None,
        ByName,
        ByServiceId,
        // Other names for the same modes, as the shared code and the Android head call them.
        ByNameOrAgeData = ByName,
        Name = ByName,
        ByService = ByServiceId,
        Service = ByServiceId,
    }
}
