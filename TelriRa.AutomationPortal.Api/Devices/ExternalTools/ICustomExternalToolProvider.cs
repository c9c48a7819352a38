namespace TelriRa.AutomationPortal.Api.Devices.ExternalTools
{
    /// <summary>
    /// Creates the external tools that a device file describes itself.
    /// </summary>
    public interface ICustomExternalToolProvider
    {
        /// <summary>
        /// This returns the concrete CustomExternalTool rather than the ExternalTool base type.
        /// </summary>
        CustomExternalTool Provide(ICustomExternalToolDescription customExternalToolDescription);
    }
}
