using System;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    /// <summary>
    /// Represents an IO base object in the device type model.
    /// </summary>
    [Serializable]
    public abstract class IOObjectBase : DevicePortalObject
    {
        /// <summary>
        /// Serialized with the object; the setter accepts any int without range checks.
        /// </summary>
        public int Power { get; set; }
    }
}
