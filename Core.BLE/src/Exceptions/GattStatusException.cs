/*
 * Exception with only the default constructor, so the GATT status is assigned through the
 * property.
 */
using Core.BLE.Enum;
using System;

namespace Core.BLE.Exceptions
{
    public class GattStatusException : Exception
    {
        public GattStatus GattStatus { get; set; }
    }
}
