using System;
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Api.Devices
{
    /// <summary>
    /// Finds the device of <see cref="SupportedType"/> that the given arguments name.
    /// </summary>
    public interface IDeviceLocalizer
    {
        Type SupportedType { get; }

        IDevice GetDevice(IEnumerable<IDevice> devices, string[] args);
    }
}
