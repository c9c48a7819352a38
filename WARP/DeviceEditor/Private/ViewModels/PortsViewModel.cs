/*
 * Wraps a connectable device's port list in NotifyListChanged, matching ports by reference
 * identity so two equal-looking ports stay distinct, and exposes the base Items as a public
 * ObservableCollection.
 */
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.DeviceEditor;
using TelriRa.AutomationPortal.Api.Devices;
using System.Collections.ObjectModel;

namespace TelriRa.AutomationPortal.DeviceEditor.Private.ViewModels
{
  internal class PortsViewModel : NotifyListChanged<ICommunicationPort>
  {
    public PortsViewModel(IConnectableDevice device)
      : base(device.CommunicationPorts, (a, b) => ReferenceEquals(a, b))
    {
    }

    public ObservableCollection<ICommunicationPort> Items
    {
      get
      {
        return base.Items;
      }
    }
  }
}
