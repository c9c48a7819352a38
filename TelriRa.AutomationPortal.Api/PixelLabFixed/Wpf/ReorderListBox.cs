// The project's fork of PixelLab's reorder list box (PixelLabFixed.Wpf): a list box whose items are dragged onto one another.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PixelLabFixed.Wpf
{
    /// <summary>
    /// A list box whose items can be dragged with the mouse. Dropping an item on another item of the same list box
    /// raises <see cref="ReorderRequested"/> with both containers; the handler moves the items.
    /// </summary>
    public class ReorderListBox : ListBox
    {
        /// <summary>
        /// The event bubbles, so handlers on ancestors of the list box receive it too.
        /// </summary>
        public static readonly RoutedEvent ReorderRequestedEvent = EventManager.RegisterRoutedEvent(
            "ReorderRequested", RoutingStrategy.Bubble, typeof(EventHandler<ReorderEventArgs>), typeof(ReorderListBox));

        /// <summary>
        /// A private format name keeps foreign drags out, because GetDraggedContainer ignores data
        /// without it.
        /// </summary>
        private static readonly string DragFormat = typeof(ReorderListBox).FullName;

        private DependencyObject m_PressedContainer;
        private Point m_PressedPosition;

        public ReorderListBox()
        {
            // Without AllowDrop, OnDragOver and OnDrop are never raised for this list box.
            AllowDrop = true;
        }

        public event EventHandler<ReorderEventArgs> ReorderRequested
        {
            add { AddHandler(ReorderRequestedEvent, value); }
            remove { RemoveHandler(ReorderRequestedEvent, value); }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // The preview event sees the press even when the item itself handles the mouse. A
            // press outside any item stores null.
            m_PressedContainer = ContainerFrom(e.OriginalSource);
            m_PressedPosition = e.GetPosition(this);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            // With the button up, or no item pressed, the press is forgotten so that a later move
            // starts no drag.
            if (m_PressedContainer == null || e.LeftButton != MouseButtonState.Pressed)
            {
                m_PressedContainer = null;
                return;
            }
            var moved = e.GetPosition(this) - m_PressedPosition;
            // A move below the system drag distance on both axes is still a click, not a drag.
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            var container = m_PressedContainer;
            // Cleared before DoDragDrop, which blocks until the drop ends, so moves during the
            // drag start nothing.
            m_PressedContainer = null;
            DragDrop.DoDragDrop(container, new DataObject(DragFormat, container), DragDropEffects.Move);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            // Only this list box's own containers show Move; any other data shows no drop.
            e.Effects = GetDraggedContainer(e) != null ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            var itemContainer = GetDraggedContainer(e);
            var toContainer = ContainerFrom(e.OriginalSource);
            // A drop on the item itself, or outside any item, does nothing and leaves the event
            // unhandled.
            if (itemContainer == null || toContainer == null || itemContainer == toContainer)
            {
                return;
            }
            e.Handled = true;
            // The handler gets item containers, not data items.
            RaiseEvent(new ReorderEventArgs(itemContainer, toContainer));
        }

        /// <summary>The item container of this list box that is being dragged, or null for any other data.</summary>
        private DependencyObject GetDraggedContainer(DragEventArgs e)
        {
            var container = e.Data.GetDataPresent(DragFormat) ? e.Data.GetData(DragFormat) as DependencyObject : null;
            // Containers of another ReorderListBox are refused, so items never move between lists.
            return container != null && ItemsControlFromItemContainer(container) == this ? container : null;
        }

        /// <summary>The item container of this list box that holds the element, or null.</summary>
        private DependencyObject ContainerFrom(object element)
        {
            // ContainerFromElement walks up from the hit element, such as a TextBlock inside an
            // item, to the container that this list box owns.
            return element is DependencyObject d ? ContainerFromElement(d) : null;
        }
    }
}
