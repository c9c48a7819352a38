namespace TelriRa.AutomationPortal.Api.Interfaces
{
    /// <summary>
    /// A collection whose items the ReorderListBox can move by drag and drop.
    /// </summary>
    public interface IReordable
    {
        /// <summary>
        /// Called with the dragged item and the item it was dropped on.
        /// </summary>
        void Reorder(object reordableObject, object toObject);
    }
}
