/*
 * Exception for a failed load that records the file name involved, plus optional message and
 * cause.
 */
namespace TelriRa.AutomationPortal.Exceptions
{
    using System;

    public class LoadException : Exception
    {
        public LoadException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }

        public string FileName { get; set; }
    }
}
