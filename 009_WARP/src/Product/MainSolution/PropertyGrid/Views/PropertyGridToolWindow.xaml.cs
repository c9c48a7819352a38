#region Using

using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using TelriRa.AutomationPortal.PropertyGrid.Views;

#endregion

namespace TelriRa.AutomationPortal.Main.Private.Views.DockingWindows
{
    [Export]
    internal partial class PropertyGridToolWindow

    {
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", 
        Justification = "Field m_PropertyGridView is used by XAML")]
        internal PropertyGridView m_PropertyGridView;
        public PropertyGridToolWindow()
        {
            InitializeComponent();
            this.DataContext = m_PropertyGridView.DataContext;
        }
    }
}
