using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Element;
using TelriRa.AutomationPortal.Api.DeviceEditor;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.ObjectModel;

namespace TelriRa.AutomationPortal.DeviceEditor.Private.ViewModels
{
  internal class PortsViewModel : NotifyListChanged<ICommunicationPort>
  {
    public ObservableCollection<ICommunicationPort> Items
    {
      get
      {
        return base.Items;
      }
    }
  }
}
