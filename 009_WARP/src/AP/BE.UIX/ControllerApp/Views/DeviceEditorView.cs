#pragma warning disable CA1823  // Avoid unused private fields
namespace TelriRa.AutomationPortal.DeviceEditor.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using TelriRa.Common.Controls;

    public partial class DeviceEditorView : UserControl
    {
        public DeviceEditorView()
        {
            this.InitializeComponent();
        }
    }

    public partial class BomInfoDeviceEditorPartView : UserControl
    {
        public BomInfoDeviceEditorPartView()
        {
            this.InitializeComponent();
        }
    }
    
    public partial class IdentificationDeviceEditorPartView : UserControl
    {
        public IdentificationDeviceEditorPartView()
        {
            this.InitializeComponent();
        }
    }
    
    public partial class PortsDeviceEditorPartView : UserControl
    {
        public PortsDeviceEditorPartView()
        {
            this.InitializeComponent();
        }
    }
    
    public partial class PropertiesDeviceEditorPartView : UserControl
    {
        public PropertiesDeviceEditorPartView()
        {
            this.InitializeComponent();
        }
    }
}
