/*
 * MEF-exported docking tool window wrapping the product catalog view, taking over that view's data
 * context once its XAML has loaded.
 */
#region Using

using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using TelriRa.AutomationPortal.ProductCatalog.Views;

#endregion

namespace TelriRa.AutomationPortal.Main.Private.Views.DockingWindows
{
    [Export]
    internal partial class ProductCatalogToolWindow

    {
        public ProductCatalogToolWindow()
        {
            InitializeComponent();
            this.DataContext = m_ProductCatalogView.DataContext;
        }
    }
}
