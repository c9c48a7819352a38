using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.IOs
{
    /// <summary>
    /// Finds the IO pins and the variable devices that a portal object is connected to.
    /// </summary>
    public interface IIOService
    {
        IPortalObject GetConnectedVariableDevice(IPortalObject portalObject);

        /// <summary>
        /// Gives every connected device holding variables; GetConnectedVariableDevice gives a
        /// single one.
        /// </summary>
        IEnumerable<IHasVariables> GetConnectedVariableDevices(IPortalObject portalObject);

        IEnumerable<IIOPin> GetAvailableIOs(IPortalObject portalObject);
    }
}
