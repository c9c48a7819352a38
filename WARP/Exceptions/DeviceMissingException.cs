/*
 * Exception that carries the ids of devices that could not be found, plus optional message and
 * cause.
 */
namespace TelriRa.AutomationPortal.Exceptions
{
    using System;

    public class DeviceMissingException : Exception
    {
        public DeviceMissingException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {

        }

        public string[] MissingDeviceIds { get; set; }
    }
}
