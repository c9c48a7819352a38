using System.Windows.Controls;

namespace TelriRa.AutomationPortal.ProjectExplorer.Views
{
    /// <summary>
    /// The project explorer tool window's content; its view model is the "ProjectExplorerViewModel".
    /// </summary>
    public partial class ProjectExplorerView : UserControl
    {
        public ProjectExplorerView()
        {
            // Loads the XAML-defined view; no DataContext is assigned in this code.
            InitializeComponent();
        }
    }
}
