using System.Threading.Tasks;
using System.Windows;

namespace TelriRa.Common.DragDrop
{
    /// <summary>
    /// Implement this class to define what drop targets we have and how they should behave.
    /// </summary>
    public interface IDropTargetAdvisor
    {
        /// <summary>
        /// Gets or sets the entire UI that is the drop target.
        /// </summary>
        UIElement TargetUI { get; set; }

        /// <summary>
        /// Gets the control that the drop position is based on.
        /// </summary>
        UIElement DropPositionBasedControl { get; }

        /// <summary>
        /// Set this to true if a mouse offset to the drop feedback should be applied.
        /// </summary>
        bool ApplyMouseOffset { get; }

        /// <summary>
        /// Determines whether the data object can be dropped on this target.
        /// In other words it check the type of the data is identifiable by
        /// this target or not.  
        /// </summary>
        /// <param name="obj"> The <see cref="DataObject"/> of dragged element.</param>
        /// <returns>
        /// <c>true</c> if this target knows how to process the data, otherwise <c>false</c>.
        /// </returns>
        bool IsValidDataObject(IDataObject obj);

        /// <summary>
        /// Called when a drop has completed completed. Hence, we can
        /// implement the desired behaviour.
        /// </summary>
        /// <param name="obj">Contains the dragged data object</param>
        /// <param name="dropPoint">The place of the drop, useful for position based controls</param>
        /// <returns>A task</returns>
        Task OnDropCompletedAsync(IDataObject obj, Point dropPoint);

        /// <summary>
        /// Creates the visual feedback asynchronously.
        /// </summary>
        /// <param name="data">The dragged data.</param>
        /// <returns>The drag data context. Task to synchronize</returns>
        Task<IDragDataContext> CreateVisualFeedbackAsync(IDataObject data);

        /// <summary>
        /// Gets the top container. This is useful to highlight or work with a container
        /// that is somewhere up in the visual tree. The drag drop communicates through
        /// the DataContext, some hints that may or may not be implemented.
        /// </summary>
        /// <returns>The element having the drag drop hints set.</returns>
        UIElement GetTopContainer();
    }
}
