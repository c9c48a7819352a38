/*
 * MEF-exported property grid view whose constructor casts DataContext to PropertyGridViewModel and
 * refreshes m_PropertyGrid whenever PropertyGridRefreshNeeded is raised.
 */
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.PropertyGrid.Private.ViewModels;
using System.Windows.Controls;

namespace TelriRa.AutomationPortal.PropertyGrid.Views
{
    [Export]
    public partial class PropertyGridView : UserControl
    {
        public PropertyGridView()
        {
            InitializeComponent();
            ((PropertyGridViewModel)DataContext).PropertyGridRefreshNeeded += (s, e) => m_PropertyGrid.Refresh();
        }
    }
}
