using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TelriRa.AutomationPortal.ProductCatalog.Views
{
    /// <summary>
    /// Interaction logic for ProductCatalogView.xaml
    /// </summary>
    [Export]
    public partial class ProductCatalogView
    {

        public ProductCatalogView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// This function is required since the built-in TreeView class
        /// always selects the top-most node when you right-click while some other
        /// node is already selected.
        /// 
        /// Here is it what happens when you make a right-click: 
        ///  - on the first right-down event, simply focus the TreeViewItem
        ///    under the mouse cursor
        ///  - focus means also "select it"
        ///  - right-click context-menu events will now be based on the newly
        ///    focused item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the innermost element hit, often text or a border inside the item,
            // so walk up to its TreeViewItem.
            var treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);

            if (treeViewItem != null)
            {
                treeViewItem.Focus();
                // Ends routing of this press so the focus change above decides the selection.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns null when the click is outside any TreeViewItem, such as on empty tree space.
        /// </summary>
        private static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            while (source != null && !(source is TreeViewItem))
                source = VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }
    }
}
