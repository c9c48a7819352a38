/*
 * Requires that an EtherCAT connection to a CiA402Slave connector land on a port offering the
 * Speedface protocol. Any pair that lacks an EtherCAT end or lacks a CiA402Slave end passes
 * unchecked. For the remaining pairs, the non-EtherCAT side is checked: its enabled communication
 * port with the matching name is searched for that protocol.
 */
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.Localization;

namespace TelriRa.AutomationPortal.ConnectionRules.Private
{
    [Export(typeof(IConnectionRule))]
    class EtherCatIsSupportedRule : IConnectionRule
    {
        private const string etherCatName = "EtherCAT";

        [ImportingConstructor]
        public EtherCatIsSupportedRule()
        {
        }

        public string GetErrorMessage(IConnector source, IConnector destination)
        {
            return ApplicationTexts.EtherCatIsNotSupportedErrorFormat1 + source.Type + 
                ApplicationTexts.EtherCatIsNotSupportedErrorFormat2 + destination.Type + 
                ApplicationTexts.EtherCatIsNotSupportedErrorFormat3;
        }

        public bool IsConnectionValid(IConnector source, IConnector destination)
        {
            if (source.Type != "EtherCAT" && destination.Type != "EtherCAT")
            {
                return true;
            }

            if (source.Type != "CiA402Slave" && destination.Type != "CiA402Slave")
            {
                return true;
            }

            // Picks the side opposite the EtherCAT end; for example, source EtherCAT with
            // destination CiA402Slave yields the destination.
            var connector = (source.Type == "EtherCAT" ? destination : source);
            return InternalIsValidConnector(connector, "Speedface");
        }

        private static bool InternalIsValidConnector(IConnector connector, string speedfaceProtocolName)
        {
            if (connector.PortalObject is IConnectablePortalObject portalObject)
            {
                // A missing enabled port with this name, or a port without the Speedface protocol,
                // yields null through the null-conditional chain and so false.
                return portalObject.CommunicationPorts.OfType<CommunicationPort>().FirstOrDefault(p => p.Enabled && p.PortName == connector.Name)?.Protocols.FirstOrDefault(x => x.Name == speedfaceProtocolName) != null;
            }

            // Portal objects that are not connectable have no ports to inspect and fail.
            return false;
        }
    }
}
