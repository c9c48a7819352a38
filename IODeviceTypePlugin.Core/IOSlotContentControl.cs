/*
 * A content control that chooses its template from the content through DeviceDataTemplateSelector.
 */
namespace TelriRa.IODeviceTypePlugin
{
    using System.Windows.Controls;

    public class IOSlotContentControl : ContentControl
    {
        public IOSlotContentControl()
        {
            this.ContentTemplateSelector = new DeviceDataTemplateSelector();
        }
    }
}
