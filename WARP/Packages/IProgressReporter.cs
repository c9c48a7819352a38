/*
 * Declares progress reporting as a current value out of a maximum.
 */
namespace TelriRa.AutomationPortal.Packages
{
    public interface IProgressReporter
    {
        void ReportProgress(int value, int max);
    }
}
