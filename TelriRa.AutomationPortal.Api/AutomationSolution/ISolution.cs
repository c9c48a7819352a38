using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    /// <summary>
    /// An automation solution that a device file offers: its parts and the port and protocol it needs.
    /// </summary>
    public interface ISolution
    {
        string Id { get; }

        string PortType { get; }

        string ProtocolName { get; }

        /// <summary>
        /// Each part names one Target; the solution builder only runs the parts whose target
        /// matches the requested one.
        /// </summary>
        IEnumerable<ISolutionPart> SolutionParts { get; }
    }
}
