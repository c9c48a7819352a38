using System;

namespace TelriRa.AutomationPortal.Api.Devices.ExternalTools
{
    /// <summary>
    ///     Exception that is thrown when an external tool cannot be opened
    /// </summary>
    public class OpenExternalToolException : Exception
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="message">The message that describes the error</param>
        public OpenExternalToolException(string message)
            : base(message)
        {
        }
    }
}
