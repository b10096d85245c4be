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
    }
}
