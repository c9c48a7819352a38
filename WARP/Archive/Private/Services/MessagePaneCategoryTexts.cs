namespace TelriRa.AutomationPortal.Archive.Private.Services
{
    /// <summary>
    /// Message-pane categories of the restore points.
    /// </summary>
    internal static class MessagePaneCategoryTexts
    {
        /// <summary>
        /// Category under which restore-point failures are posted to the message pane.
        /// </summary>
        public const string Restore = "Restore";
    }
}
