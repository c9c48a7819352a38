/*
 * Drag-source advisor for product catalog items. An element can be dragged only when its
 * DataContext is an IPortalObjectCreator. The drag carries that DataContext wrapped in a
 * DragObject and offers only the copy effect. Finishing a drag clears highlighted drop targets
 * through the workspace service, whatever final effect is passed in.
 */
using System.Windows;
using System.Windows.Controls;
using TelriRa.AutomationPortal.Data;
using TelriRa.AutomationPortal.Workspace;
using TelriRa.Common.DragDrop;
using Microsoft.Practices.ServiceLocation;

namespace TelriRa.AutomationPortal.ProductCatalog.Private.DragDrop
{
    internal class ProductCatalogItemViewModelDragSourceAdvisor : DragSourceAdvisorBase {
        public override DragDropEffects SupportedEffects => DragDropEffects.Copy;

        public override void FinishDrag(UIElement draggedElement, DragDropEffects finalEffects)
        {
            var workspaceService = ServiceLocator.Current.GetInstance<IWorkspaceService>();
            workspaceService.RemoveHighlightedDropTargets();
        }

        public override bool IsDraggable(UIElement draggedElement) {
            var dataObject = GetIPortalObjectCreator(draggedElement);
            if (dataObject == null) {
                return false;
            }
            return true;
        }

        static private IPortalObjectCreator GetIPortalObjectCreator(UIElement draggedElement) {
            // The cast to FrameworkElement throws for any other UIElement, while the as-cast gives
            // null for a DataContext of another type, which IsDraggable reads as not draggable.
            IPortalObjectCreator item = ((FrameworkElement) draggedElement).DataContext as IPortalObjectCreator;
            return item;
        }

        protected override object InternalGetDataObject(UIElement draggedElement)
        {
            var dataObject = new DragObject(((FrameworkElement)draggedElement).DataContext);
            return dataObject;
        }
    }
}
