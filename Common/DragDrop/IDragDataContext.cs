using System.Windows;

namespace TelriRa.Common.DragDrop
{
    /// <summary>
    /// Extension point for the drag drop to support cusomization of the visual feedback
    /// on the drop target. This interface handles the data context of the
    /// DragDropVisualFeedback control of the drop target.
    /// </summary>
    public interface IDragDataContext
    {
        /// <summary>
        /// Gets the image url that represents the dragged source, e.g. a nice ico.
        /// </summary>
        string ImageUrl { get; }

        /// <summary>
        /// Gets the text the user should get feedback.
        /// </summary>
        string HelpText { get; }

        /// <summary>
        /// Update. Called on each drag over event to the drop target.
        /// </summary>
        /// <param name="data">The dragged data</param>
        void Update(IDataObject data);
    }
}
