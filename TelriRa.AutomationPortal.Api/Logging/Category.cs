namespace TelriRa.AutomationPortal.Api.Logging
{
    /// <summary>
    /// Prism's log categories, as callers of the Api logger name them.
    /// </summary>
    public enum Category
    {
        /// <summary>
        /// The only member; LoggerFacadeExtensions.Error accepts it but does not pass it on.
        /// </summary>
        Exception
    }
}
