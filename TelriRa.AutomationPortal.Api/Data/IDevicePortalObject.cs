/*
 * Joins the portal object, connectable, property owner, issue and target contracts into one device
 * type. It adds the device's Ethernet and serial ports, its build-required flag, its data template
 * key and its references to solution parts.
 */
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Issues;
using TelriRa.AutomationPortal.Api.Target;

namespace TelriRa.AutomationPortal.Api.Data
{
    /// <summary>
    /// A portal object that stands for a device placed in the project.
    /// </summary>
    public interface IDevicePortalObject : IPortalObject, IConnectablePortalObject, IPropertyOwner, IHaveIssues, ITargetSupport
    {
        string RelativeDataTemplateKey { get; set; }

        bool IsBuildRequired { get; set; }

        EthernetPort[] EthernetPorts { get; }

        SerialPort[] SerialPorts { get; }

        IList<SolutionPartReference> SolutionPartReferences { get; set; }
    }
}
