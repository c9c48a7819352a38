namespace TelriRa.AutomationPortal.ProductCatalog.Private.ViewModels
{
    /// <summary>
    /// The drag-data format under which a workspace device (the drop target) is found.
    /// </summary>
    internal static class AdsMapDragData
    {
        /// <summary>
        /// Drag source and drop target must use this same format string to exchange data.
        /// </summary>
        public const string DataFormat = "Device";
    }
}
