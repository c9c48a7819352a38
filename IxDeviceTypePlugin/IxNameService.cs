/*
 * Keeps controller (driver) names on connections consistent. GetUniqueControllerName gathers both
 * driver names of every connection, strips the project's object-name prefix from each, and asks
 * the unique name creator for a numbered variant of the default IX controller name that avoids
 * them. ApplyControllerNames renames any driver name equal to a result's Name to that result's
 * ActualName. GetNameWithoutPrefix strips the prefix and is used by the first method.
 */
using System;
using TelriRa.AutomationPortal.Api.Project;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Data;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Controller.DriverSettings;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Naming;
using TelriRa.IxDeviceTypePlugin.Api;

namespace TelriRa.IxDeviceTypePlugin
{
    using TelriRa.IxDeviceTypePlugin.Brand;

    [Export(typeof(IIxNameService))]
    public class IxNameService : IIxNameService
    {
        private readonly IUniqueNameCreator uniqueNameCreator;

        private readonly IProjectPropertiesService projectPropertiesService;

        [ImportingConstructor]
        public IxNameService(IUniqueNameCreator uniqueNameCreator, IProjectPropertiesService projectPropertiesService)
        {
            this.uniqueNameCreator = uniqueNameCreator;
            this.projectPropertiesService = projectPropertiesService;
        }

        public string GetUniqueControllerName(IEnumerable<ConnectionObject> connections)
        {
            if (connections == null)
            {
                throw new ArgumentNullException("connections cannot be null");
            }

            var controllerNames = new List<string>();

            foreach (var connection in connections)
            {
                // Names are compared without the prefix, so with prefix "P_" a driver named
                // "P_Ctrl1" is collected as "Ctrl1". Null or empty driver names pass through
                // unchanged and still go into the list.
                controllerNames.Add(this.GetNameWithoutPrefix(connection.FirstDriverName));
                controllerNames.Add(this.GetNameWithoutPrefix(connection.SecondDriverName));
            }

            return this.uniqueNameCreator.CreateWithNumberSuffix(PluginBrandTexts.DefaultIxController, controllerNames);
        }

        public void ApplyControllerNames(IEnumerable<ConnectionObject> connections, IEnumerable<ControllerResultDto> controllerResultDtos)
        {
            if (controllerResultDtos == null)
            {
                throw new ArgumentNullException("Controller results cannot be null");
            }

            foreach (var controllerResult in controllerResultDtos)
            {
                // Each result is checked against both driver slots of every connection. A
                // connection that matches no result is left untouched.
                foreach (var connection in connections.Where(x => x.FirstDriverName == controllerResult.Name || x.SecondDriverName == controllerResult.Name))
                {
                    // The branches are exclusive, so when both driver names equal the result's
                    // Name, only FirstDriverName is renamed.
                    if (connection.FirstDriverName == controllerResult.Name)
                    {
                        connection.FirstDriverName = controllerResult.ActualName;
                    }
                    else
                    {
                        connection.SecondDriverName = controllerResult.ActualName;
                    }
                }
            }
        }

        public string GetNameWithoutPrefix(string name)
        {
            // Null or empty names, and names not starting with the prefix, come back as they are.
            // With prefix "P_", "P_Ctrl" becomes "Ctrl" and "Ctrl" stays "Ctrl".
            if (string.IsNullOrEmpty(name) || !name.StartsWith(this.projectPropertiesService.ObjectNamePrefix))
            {
                return name;
            }

            return name.Substring(this.projectPropertiesService.ObjectNamePrefix.Length);
        }
    }
}
