namespace TelriRa.AutomationPortal.Api.Logging
{
    /// <summary>
    /// Prism's log priorities, as callers of the Api logger name them.
    /// </summary>
    public enum Priority
    {
        /// <summary>
        /// The only member; LoggerFacadeExtensions.Error does not pass its value on.
        /// </summary>
        Medium
    }
}
