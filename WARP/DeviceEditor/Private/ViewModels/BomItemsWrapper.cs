/*
 * Wraps a BOM item list in a NotifyListChanged whose comparer matches items by reference identity,
 * so distinct objects with equal values stay separate entries.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TelriRa.AutomationPortal.Api.Bom;
using TelriRa.AutomationPortal.Api.DeviceEditor;

namespace TelriRa.AutomationPortal.DeviceEditor.Private.ViewModels
{
	internal class BomItemsWrapper : NotifyListChanged<BomItem>
	{
		public BomItemsWrapper(IList<BomItem> bomItems)
			: base(bomItems, (a, b) => ReferenceEquals(a, b))
		{
		}

		public ObservableCollection<BomItem> BomItems => base.Items;
	}
}
