namespace TelriRa.Common.DragDrop
{
    /// <summary>
    /// A marker interface on a list item viewmodel to be used for drag and drop operations.
    /// </summary>
    public interface IDraggable
    {
        /// <summary>
        /// Gets or sets ItemIndex bound to the <see cref="ListBox"/> index of the <see cref="IDraggable"/>
        /// item when a <see cref="DragEventArgs"/> happens.
        /// </summary>
        int ItemIndex { get; set; }
    }
}
