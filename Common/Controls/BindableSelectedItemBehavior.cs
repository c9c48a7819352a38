/*
 * Gives a TreeView a bindable SelectedItem, which TreeView itself only exposes as read-only.
 * Selection changes in the tree are copied into the property, and setting the property selects the
 * matching item's container.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace TelriRa.Common.Controls
{
  public class BindableSelectedItemBehavior : Behavior<TreeView>
  {
    #region SelectedItem Property

    public object SelectedItem
    {
      get { return GetValue(SelectedItemProperty); }
      set { SetValue(SelectedItemProperty, value); }
    }

    public static readonly DependencyProperty SelectedItemProperty =
      DependencyProperty.Register("SelectedItem", typeof(object), typeof(BindableSelectedItemBehavior), new UIPropertyMetadata(null, OnSelectedItemChanged));

    private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      // A value that is already a TreeViewItem is selected directly; otherwise its container is
      // looked up under the attached tree.
      var item = e.NewValue as TreeViewItem
        ?? FindContainer((sender as BindableSelectedItemBehavior)?.AssociatedObject, e.NewValue);

      // Nothing is selected when no container is found, for example for null or for an item whose
      // parent has not generated containers.
      item?.SetValue(TreeViewItem.IsSelectedProperty, true);
    }

    private static TreeViewItem FindContainer(ItemsControl parent, object data)
    {
      if (parent == null || data == null)
        return null;

      var container = parent.ItemContainerGenerator.ContainerFromItem(data) as TreeViewItem;
      if (container != null)
        return container;

      // Searches depth-first through each child's container; children without a generated
      // container come back as null and are stopped by the null check on entry.
      foreach (var child in parent.Items)
      {
        var found = FindContainer(parent.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem, data);
        if (found != null)
          return found;
      }

      return null;
    }

    #endregion

    protected override void OnAttached()
    {
      base.OnAttached();

      AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
    }

    protected override void OnDetaching()
    {
      // AssociatedObject may already be null while detaching, so the handler is removed only when
      // it is set.
      if (AssociatedObject != null)
        AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;

      base.OnDetaching();
    }

    private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      // Selecting through the property raises SelectedItemChanged again with the same value, so
      // the change callback does not fire a second time.
      SelectedItem = e.NewValue;
    }
  }
}
