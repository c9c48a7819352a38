namespace TelriRa.AutomationPortal.Api.Drawing
{
    /// <summary>
    /// A drawing on the workspace whose image the user can choose.
    /// </summary>
    public interface IDrawingObject
    {
        bool CanSelectImage { get; }

        /// <summary>
        /// CanSelectImage tells whether this drawing offers an image choice at all.
        /// </summary>
        void SelectImage();
    }
}
