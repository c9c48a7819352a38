using System.ComponentModel.Composition;
using System.Windows.Controls;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using Microsoft.Practices.ServiceLocation;

namespace TelriRa.AutomationPortal.Workspace.Views
{
    /// <summary>
    /// Interaction logic for WorkSpaceDesignerView.xaml
    /// </summary>
    [Export]
    public partial class WorkspaceDesignerView : UserControl
    {     
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceDesignerView"/> class.
        /// </summary>
        public WorkspaceDesignerView()
        {
            InitializeComponent();

            // This runs after InitializeComponent so the XAML resources exist.
            // ServiceLocator.Current must be set before this view is built.
            ServiceLocator.Current.GetInstance<IResourceDictionaryInjectorService>().Initialize(this.Resources.MergedDictionaries);         
        }
    }
}
