using System.Windows;

namespace TelriRa.ValriTec.WarpPlugin.Workspace.Views
{
    /// <summary>
    /// A class capable of displaying a plugin defined dialog in the automation portal capable of displaying required task when creating a device in the workspace
    /// </summary>
    public partial class SelectOrganizationWindowView : Window
    {
        public SelectOrganizationWindowView()
        {
            InitializeComponent();

            // Owning the main window keeps this dialog above it, and minimizes and closes it along
            // with it.
            Owner = Application.Current.MainWindow;
        }
    }
}
