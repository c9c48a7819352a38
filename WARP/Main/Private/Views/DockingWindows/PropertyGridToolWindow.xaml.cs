/*
 * MEF-exported docking tool window wrapping the property grid view, taking over that view's data
 * context once its XAML has loaded.
 */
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
        public PropertyGridToolWindow()
        {
            InitializeComponent();
            this.DataContext = m_PropertyGridView.DataContext;
        }
    }
}
