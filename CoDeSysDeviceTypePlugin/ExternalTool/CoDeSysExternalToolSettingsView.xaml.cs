/*
 * Code-behind for the CoDeSys external tool settings control; the constructor only loads the XAML
 * layout.
 */
using System.Windows.Controls;

namespace TelriRa.CoDeSysDeviceTypePlugin.ExternalTool
{
    /// <summary>
    /// Interaction logic for CoDeSysExternalToolSettingsView.xaml
    /// </summary>
    public partial class CoDeSysExternalToolSettingsView : UserControl
    {
        #region Constructor

        public CoDeSysExternalToolSettingsView()
        {
            InitializeComponent();
        }

        #endregion // Constructor
    }
}
