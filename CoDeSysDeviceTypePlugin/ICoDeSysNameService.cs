/*
 * Contract for choosing a driver name from existing connections and a default name.
 */
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Connection;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
    public interface ICoDeSysNameService
    {
        string GetUniqueDriverName(IEnumerable<ConnectionObject> connections, string defaultName);
    }
}
