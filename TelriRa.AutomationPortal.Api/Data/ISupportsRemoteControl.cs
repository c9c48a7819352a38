using TelriRa.AutomationPortal.Api.Connection;

namespace TelriRa.AutomationPortal.Api.Data
{
    /// <summary>
    /// A portal object that can be reached by VNC through its Ethernet ports.
    /// </summary>
    public interface ISupportsRemoteControl
    {
        /// <summary>
        /// This has the same signature as on IDevicePortalObject, so one property can implement
        /// both.
        /// </summary>
        EthernetPort[] EthernetPorts { get; }
    }
}
