using System;

namespace TelriRa.IxDeviceTypePlugin.Api
{
    /// <summary>
    /// Contains the result of a deploy attempt.
    /// </summary>
    public class DeployResult : EventArgs
    {
        /// <summary>
        /// Gets or sets whether the deploy was successful or not.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Gets or sets a message indicating the reason why a deploy was unsuccessful.
        /// </summary>
        public string Message { get; set; }
    }
}
