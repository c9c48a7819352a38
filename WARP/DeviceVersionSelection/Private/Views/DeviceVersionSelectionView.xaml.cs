/*
 * Code-behind for the version-selection dialog; the popup metadata registers it under the key the
 * upgrade service passes to ShowDialog.
 */
using Cinch;

namespace TelriRa.AutomationPortal.DeviceVersionSelection.Private.Views
{
    [PopupNameToViewLookupKeyMetadata("DeviceVersionSelectionViewModel", typeof(DeviceVersionSelectionView))]
    public partial class DeviceVersionSelectionView
    {
        public DeviceVersionSelectionView()
        {
            InitializeComponent();
        }
    }
}
