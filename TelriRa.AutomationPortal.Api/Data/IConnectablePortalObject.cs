/*
 * Lets a portal object expose its communication ports as a sequence and add or remove single
 * ports.
 */
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Connection;

namespace TelriRa.AutomationPortal.Api.Data
{
    public interface IConnectablePortalObject
    {
        IEnumerable<ICommunicationPort> CommunicationPorts { get; }

        void AddCommunicationPort(ICommunicationPort communicationPort);

        void RemoveCommunicationPort(ICommunicationPort communicationPort);
    }
}
