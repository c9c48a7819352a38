/*
 * Scrolls a TreeView when an item is expanded, so that the item and an estimate of its newly shown
 * children become visible. The handler is registered on the tree and catches Expanded bubbling up
 * from any nested item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace TelriRa.AutomationPortal.ProductCatalog.Private.Behaviors
{
    internal class ScrollExpandedItemsIntoViewBehavior : Behavior<TreeView>
    {
        #region Override(s) - Behavior<TreeView>

        protected override void OnAttached()
        {
            base.OnAttached();
            mOnExpanded = new RoutedEventHandler(OnExpanded);
            // The handler is kept in a field so that OnDetaching removes the same delegate
            // instance.
            AssociatedObject.AddHandler(TreeViewItem.ExpandedEvent, mOnExpanded);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.RemoveHandler(TreeViewItem.ExpandedEvent, mOnExpanded);
            mOnExpanded = null;
        }

        #endregion

        #region Helper(s)

        private void OnExpanded(object sender, RoutedEventArgs e)
        {
            var expandedTreeViewItem = e.OriginalSource as TreeViewItem;
            if (expandedTreeViewItem == null)
            {
                return;
            }

            var height = expandedTreeViewItem.ActualHeight;
            // The estimate assumes each child is as tall as the expanded item. Example: 5 children
            // at 20 gives 6 * 20 = 120, counting the item's own row.
            var heightOfChildren = (expandedTreeViewItem.Items.Count + 1) * height;
            var transformed = expandedTreeViewItem.TransformToAncestor(AssociatedObject).Transform(new Point(0, 0));

            // If the space from the item's top to the tree's bottom already fits the estimate, no
            // scrolling is done.
            if (AssociatedObject.ActualHeight - transformed.Y >= heightOfChildren)
            {
                return;
            }

            // The rectangle is in the item's coordinates, from its top-left corner across the
            // tree's width and down by the estimate.
            expandedTreeViewItem.BringIntoView(new Rect(new Point(0, 0), new Point(AssociatedObject.ActualWidth, heightOfChildren)));
        }

        #endregion

        #region Member(s)

        private RoutedEventHandler mOnExpanded;

        #endregion
    }
}
