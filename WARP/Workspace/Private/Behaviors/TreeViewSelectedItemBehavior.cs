/*
 * Gives a TreeView a bindable SelectedItem, which the TreeView itself exposes only as read-only.
 * Changes flow both ways: the tree's SelectedItemChanged event writes the new item into the
 * property, and setting the property from a binding marks the matching TreeViewItem as selected.
 */
using TelriRa.CommonSystemServices.Assertion;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace TelriRa.AutomationPortal.Workspace.Private.Behaviors
{
    internal class TreeViewSelectedItemBehavior : Behavior<TreeView>
    {
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object),
            typeof(TreeViewSelectedItemBehavior), new UIPropertyMetadata(null, SelectedItemChanged));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public TreeView AssociatedTreeView => base.AssociatedObject;

        private static void SelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A value that is itself a TreeViewItem is selected directly, without scrolling it
            // into view.
            TreeViewItem treeViewItem = e.NewValue as TreeViewItem;

            if (treeViewItem != null)
            {
                treeViewItem.SetValue(TreeViewItem.IsSelectedProperty, true);
                return;
            }

            if (!(d is TreeViewSelectedItemBehavior c)) return;

            TreeView treeView = c.AssociatedTreeView;
            if (treeView == null) return;

            // The tree's own generator only holds containers for top-level items that have been
            // generated. A nested or not yet generated item therefore yields null, and nothing is
            // selected.
            treeViewItem = treeView.ItemContainerGenerator.ContainerFromItem(e.NewValue) as TreeViewItem;

            if (treeViewItem != null)
            {
                treeViewItem.SetValue(TreeViewItem.IsSelectedProperty, true);
                treeViewItem.BringIntoView();
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            base.AssociatedObject.SelectedItemChanged += this.OnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (base.AssociatedObject != null)
            {
                base.AssociatedObject.SelectedItemChanged -= this.OnSelectionChanged;
            }
        }

        private void OnSelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Writing here re-enters SelectedItemChanged, which then selects the item that is
            // already selected.
            SelectedItem = e.NewValue;
        }
    }
}
