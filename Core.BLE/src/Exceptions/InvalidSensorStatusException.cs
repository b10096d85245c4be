/*
 * Exception tied to a sensor status; neither constructor sets SensorStatus, so callers assign it
 * separately.
 */
using Core.BLE.Models;
using System;

namespace Core.BLE.Exceptions
{
    public class InvalidSensorStatusException : Exception
    {
        public InvalidSensorStatusException()
        {
        }

        public SensorStatus SensorStatus { get; set; }

        public InvalidSensorStatusException(string message) : base(message)
        {
        }
    }
}
