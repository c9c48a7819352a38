/*
 * Rejects connections that pair a SoftControlPlugin device with a PIOPlugin or a
 * SpeedfaceConfigurationPlugin device, in either direction. Devices are identified by the class
 * name of their runtime type.
 */
using System.ComponentModel.Composition;

using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.Brand;
using TelriRa.Localization;

namespace TelriRa.AutomationPortal.ConnectionRules.Private
{
    [Export(typeof(IConnectionRule))]
    class DisallowPioToSoftControlConnectionsRule : IConnectionRule
    {
        public string GetErrorMessage(IConnector source, IConnector destination)
        {
            // The message names the product brand, not the two connectors.
            return string.Format(ApplicationTexts.SoftControlPioConnectionErrorFormat, ApplicationBrandTexts.ProductName);
        }

        public bool IsConnectionValid(IConnector source, IConnector destination)
        {
            // Each test compares only the simple type name, so the namespace is ignored; the four
            // pair tests are ORed, so any single match makes the connection invalid.
            var isInvalid = source.PortalObject.Device.GetType().Name == "SoftControlPlugin" && destination.PortalObject.Device.GetType().Name == "PIOPlugin";
            isInvalid |= source.PortalObject.Device.GetType().Name == "PIOPlugin" && destination.PortalObject.Device.GetType().Name == "SoftControlPlugin";
            isInvalid |= source.PortalObject.Device.GetType().Name == "SoftControlPlugin" && destination.PortalObject.Device.GetType().Name == "SpeedfaceConfigurationPlugin";
            isInvalid |= source.PortalObject.Device.GetType().Name == "SpeedfaceConfigurationPlugin" && destination.PortalObject.Device.GetType().Name == "SoftControlPlugin";

            return !isInvalid;
        }
    }
}
