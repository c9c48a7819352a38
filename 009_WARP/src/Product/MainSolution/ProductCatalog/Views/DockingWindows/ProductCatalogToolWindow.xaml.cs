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
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", 
        Justification = "Field m_ProductCatalogView is used by XAML")]
        internal ProductCatalogView m_ProductCatalogView;
        public ProductCatalogToolWindow()
        {
            InitializeComponent();
            this.DataContext = m_ProductCatalogView.DataContext;
        }
    }
}
