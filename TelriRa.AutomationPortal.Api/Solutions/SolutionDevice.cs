using System;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.AutomationPortal.Api.Solutions
{
    /// <summary>
    /// A device file that holds only solutions; the portal makes a SolutionPortalObject of it.
    /// </summary>
    /// <remarks>Its own type, so that it gets its own portal-object creator (providers are looked up by the device's exact type).</remarks>
    [Serializable]
    public class SolutionDevice : Device
    {
    }
}
