/*
 * Declares controller naming operations: producing a controller name for a set of connections,
 * applying names from controller results to those connections, and stripping a prefix from a name.
 */
using TelriRa.AutomationPortal.Api.Connection;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Controller.DriverSettings;
using System.Collections.Generic;

namespace TelriRa.IxDeviceTypePlugin
{
    public interface IIxNameService
    {
        string GetUniqueControllerName(IEnumerable<ConnectionObject> connections);

        void ApplyControllerNames(IEnumerable<ConnectionObject> connections, IEnumerable<ControllerResultDto> controllerResultDtos);

        string GetNameWithoutPrefix(string name);
    }
}
