using System.Linq;
using System.Windows;

namespace TelriRa.Common.DragDrop
{
    /// <summary>
    /// Interface that defines what it takes to be a source of a drag operation.
    /// The interface contains all the hooks we need in the drag operation.
    /// </summary>
    public interface IDragSourceAdvisor
    {
        /// <summary>
        /// This is the entire UI that is the source of the drag/drop
        /// operation.
        /// </summary>
        /// <value>The source UI.</value>
        UIElement SourceUI { get; set; }

        /// <summary>
        /// This is the effects that the drag will support
        /// </summary>
        /// <value>The supported effects.</value>
        DragDropEffects SupportedEffects { get; }

        /// <summary>
        /// This method returns the data object that represents the dragged element.
        /// </summary>
        /// <param name="draggedElement">The dragged element.</param>
        /// <returns>The data object of the dragged element, possibly null</returns>
        DataObject GetDataObject(UIElement draggedElement);

        /// <summary>
        /// This method is called when the drop has finished and gives the source
        /// the opportunity to remove the element from its collection.  
        /// </summary>
        /// <param name="draggedElement">The dragged element.</param>
        /// <param name="finalEffects">The final effects.</param>
        void FinishDrag(UIElement draggedElement, DragDropEffects finalEffects);

        /// <summary>
        /// Tests whether the mouse is over a valid drag source.
        /// </summary>
        /// <param name="draggedElement">The element being moused over.</param>
        /// <returns>
        /// <c>true</c> if the mouse is over a valid drag source, else <c>false</c>.
        /// </returns>
        bool IsDraggable(UIElement draggedElement);

        /// <summary>
        /// Gets the top container. This is useful to highlight or work with a container
        /// that is somewhere up in the visual tree. The drag drop communicates through
        /// the DataContext, some hints that may or may not be implemented.
        /// </summary>
        /// <returns>The element having the drag drop hints set.</returns>
        UIElement GetTopContainer();
    }
}
