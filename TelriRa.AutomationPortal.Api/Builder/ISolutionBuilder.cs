using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Builder
{
    /// <summary>
    /// Exported by SolutionBuilder; called once per device and target.
    /// </summary>
    public interface ISolutionBuilder
    {
        /// <summary>
        /// Runs the scripts of the device's solution parts for the given target (and undoes those of deleted or changed parts).
        /// </summary>
        void SetSolutionData(IBuilder builder, IDevicePortalObject devicePortalObject, string target);
    }
}
