/*
 * Runs WPF drag and drop through advisor objects set as attached properties. Setting a source
 * advisor hooks mouse-down and mouse-move: a press records the start point and the element under
 * the mouse if the advisor accepts it, and a move past the system drag thresholds starts
 * DoDragDrop and passes the resulting effects back to the advisor. Setting a target advisor turns
 * on AllowDrop and hooks DragOver and Drop, which ask the advisor whether the data is valid. The
 * pending element and start point are static, shared by every source.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace TelriRa.Common.DragDrop
{
    /// <summary>
    /// Attaches drag-source and drop-target advisors to elements (<c>dd:DragDropManager.DragSourceAdvisor</c>,
    /// <c>dd:DragDropManager.DropTargetAdvisor</c>) and runs WPF drag and drop through them.
    /// </summary>
    public static class DragDropManager
    {
        public static readonly DependencyProperty DragSourceAdvisorProperty = DependencyProperty.RegisterAttached(
            "DragSourceAdvisor", typeof(IDragSourceAdvisor), typeof(DragDropManager), new PropertyMetadata(OnDragSourceAdvisorChanged));

        public static readonly DependencyProperty DropTargetAdvisorProperty = DependencyProperty.RegisterAttached(
            "DropTargetAdvisor", typeof(IDropTargetAdvisor), typeof(DragDropManager), new PropertyMetadata(OnDropTargetAdvisorChanged));

        /// <summary>
        /// Set on each press and cleared once a drag starts, so at most one pending drag exists
        /// across all sources.
        /// </summary>
        private static UIElement draggedElement;
        private static Point dragStartPoint;

        public static IDragSourceAdvisor GetDragSourceAdvisor(DependencyObject element) => (IDragSourceAdvisor)element.GetValue(DragSourceAdvisorProperty);

        public static void SetDragSourceAdvisor(DependencyObject element, IDragSourceAdvisor value) => element.SetValue(DragSourceAdvisorProperty, value);

        public static IDropTargetAdvisor GetDropTargetAdvisor(DependencyObject element) => (IDropTargetAdvisor)element.GetValue(DropTargetAdvisorProperty);

        public static void SetDropTargetAdvisor(DependencyObject element, IDropTargetAdvisor value) => element.SetValue(DropTargetAdvisorProperty, value);

        private static void OnDragSourceAdvisorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var source = (UIElement)d;
            // Removing first means that setting the advisor again, or clearing it, never leaves a
            // handler attached twice; removing a handler that was never added does nothing.
            source.PreviewMouseLeftButtonDown -= OnSourcePreviewMouseLeftButtonDown;
            source.PreviewMouseMove -= OnSourcePreviewMouseMove;
            // A null value leaves the element with no handlers, so clearing the property detaches
            // it as a source.
            if (e.NewValue is IDragSourceAdvisor advisor)
            {
                advisor.SourceUI = source;
                source.PreviewMouseLeftButtonDown += OnSourcePreviewMouseLeftButtonDown;
                source.PreviewMouseMove += OnSourcePreviewMouseMove;
            }
        }

        private static void OnDropTargetAdvisorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = (UIElement)d;
            target.DragOver -= OnTargetDragOver;
            target.Drop -= OnTargetDrop;
            if (e.NewValue is IDropTargetAdvisor advisor)
            {
                advisor.TargetUI = target;
                target.AllowDrop = true;
                target.DragOver += OnTargetDragOver;
                target.Drop += OnTargetDrop;
            }
        }

        private static void OnSourcePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = e.OriginalSource as UIElement;
            // OriginalSource is the innermost element hit, not the one carrying the advisor; it is
            // kept only when the advisor calls it draggable, otherwise any earlier pending element
            // is discarded.
            draggedElement = element != null && GetDragSourceAdvisor((DependencyObject)sender).IsDraggable(element) ? element : null;
            dragStartPoint = e.GetPosition(null);
        }

        private static void OnSourcePreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (draggedElement == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var moved = e.GetPosition(null) - dragStartPoint;
            // The drag starts once either axis reaches its minimum: with both minimums at 4
            // pixels, a move of (4, 0) starts it while (3, 3) does not.
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            var element = draggedElement;
            // Cleared before DoDragDrop, which blocks until the drop ends, so later mouse moves
            // cannot start a second drag from the same press.
            draggedElement = null;
            var advisor = GetDragSourceAdvisor((DependencyObject)sender);
            var effects = System.Windows.DragDrop.DoDragDrop((DependencyObject)sender, advisor.GetDataObject(element), advisor.SupportedEffects);
            advisor.FinishDrag(element, effects);
        }

        private static void OnTargetDragOver(object sender, DragEventArgs e)
        {
            // Allows every effect the source offers when the data is valid and none otherwise;
            // Handled keeps later handlers from changing the effect.
            e.Effects = GetDropTargetAdvisor((DependencyObject)sender).IsValidDataObject(e.Data) ? e.AllowedEffects : DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Declared async void so it can await the advisor; the handler returns to WPF at the first
        /// await, so Handled is set before it.
        /// </summary>
        private static async void OnTargetDrop(object sender, DragEventArgs e)
        {
            var advisor = GetDropTargetAdvisor((DependencyObject)sender);
            if (!advisor.IsValidDataObject(e.Data))
            {
                return;
            }

            e.Handled = true;
            // The drop point is taken relative to the advisor's DropPositionBasedControl when it
            // is set, otherwise relative to the element that raised Drop.
            await advisor.OnDropCompletedAsync(e.Data, e.GetPosition(advisor.DropPositionBasedControl ?? (UIElement)sender));
        }
    }
}
