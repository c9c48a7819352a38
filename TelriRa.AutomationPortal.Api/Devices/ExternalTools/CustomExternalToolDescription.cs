namespace TelriRa.AutomationPortal.Api.Devices.ExternalTools
{
    /// <summary>
    ///     Describes a custom external tool that should be shown in the context menu
    /// </summary>
    [System.Serializable]
    public class CustomExternalToolDescription : ICustomExternalToolDescription
    {
        /// <summary>
        ///     The name of the tool
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     The executable path of the tool
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        ///     The arguments that should be used to start the tool
        /// </summary>
        public string Args { get; set; }
    }
}
