using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.ValriTec.WarpPlugin
{
    public static class ValvilioTelemetryConstants
    {
        /// <summary>The name of the cloud object's port, the same as the port that cloud-enabled objects get.</summary>
        public const string ValvilioTelemetryName = "Cloud";
    }
}

namespace TelriRa.ValriTec.WarpPlugin.Workspace
{
    /// <summary>
    /// The cloud object's workspace shape is square, 85 by 85.
    /// </summary>
    public static class ValriTecPortalObjectViewModelConstants
    {
        public const double Width = 85;

        public const double Height = 85;
    }

    /// <summary>
    /// The names of the portal object's properties that the cloud object's view model follows.
    /// </summary>
    public static class PropertyNames
    {
        /// <summary>
        /// nameof keeps these names in step with IPortalObject if its members are renamed.
        /// </summary>
        public const string Name = nameof(IPortalObject.Name);

        public const string NewerDeviceVersionExists = nameof(IPortalObject.NewerDeviceVersionExists);
    }
}
