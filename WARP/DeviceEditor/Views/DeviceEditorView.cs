#pragma warning disable CA1823  // Avoid unused private fields
namespace TelriRa.AutomationPortal.DeviceEditor.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using TelriRa.Common.Controls;

    public partial class DeviceEditorView : UserControl
    {
        /// <summary>
        /// The title of the tool window that holds the device editor, by which the dock site opens it.
        /// </summary>
        public const string ToolWindowTitle = "Device Editor";

        public DeviceEditorView()
        {
            // InitializeComponent builds the control tree from the paired XAML, so without it the
            // view would show nothing.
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
            // Like the other part views, this one has no logic beyond loading its markup.
            this.InitializeComponent();
        }
    }
}
