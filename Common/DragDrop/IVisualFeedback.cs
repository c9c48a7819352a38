using System.Threading.Tasks;

namespace TelriRa.Common.DragDrop
{
    /// <summary>
    /// Extension point for the drag drop to support a customization of the visual feedback
    /// on the drop target. Hence, one can override the default context behaviour to something
    /// more fancy.
    /// </summary>
    public interface IVisualFeedback
    {
        /// <summary>
        /// Creates the visual feedback for a drag-and-drop operation.
        /// </summary>
        /// <returns>The data context for visual feedback.</returns>
        Task<IDragDataContext> CreateDataContextAsync();
    }
}
