using System;

namespace TelriRa.AutomationPortal.Api.Data
{
    /// <summary>
    ///     Represents a device from the network tree which is intended to be connected to
    /// </summary>
    [Serializable]
    public class ConnectableDevicePortalObject : DevicePortalObject
    {
    }
}
