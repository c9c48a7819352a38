using System.Collections.ObjectModel;
using TelriRa.AutomationPortal.Api.Bom;
using TelriRa.AutomationPortal.Api.DeviceEditor;

namespace TelriRa.AutomationPortal.DeviceEditor.Private.ViewModels
{
	internal class BomItemsWrapper : NotifyListChanged<BomItem>
	{
		public ObservableCollection<BomItem> BomItems => base.Items;
	}
}
