/*
 * Holds total and received byte counts for tracking transfer progress.
 */
namespace TelriRa.AutomationPortal.Packages.ViewModels
{
    internal class ProgressInfo
    {
        public int BytesTotal { get; set; }

        public int BytesReceived { get; set; }
    }
}
