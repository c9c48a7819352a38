/*
 * A device with a mutable list of communication ports and a CommunicationPortsUpdated method that
 * signals the list was updated.
 */
using System.Collections.Generic;
using System.ComponentModel;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Devices
{
    public interface IConnectableDevice : IDevice, INotifyPropertyChanged, IReferenceFiles
    {
        IList<ICommunicationPort> CommunicationPorts { get; }

        void CommunicationPortsUpdated();
    }
}
