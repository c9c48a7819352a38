/*
 * Represents one cancellable package download from a URI to a local file path, with a bool task
 * result and an exchangeable progress reporter.
 */
using System.Threading.Tasks;
using System;

namespace TelriRa.AutomationPortal.Packages
{
    public interface IPackageDownload
    {
        Uri Uri { get; }
        Task<bool> Task { get; }
        IProgressReporter ProgressReporter { get; set; }
        string LocalFilePath { get; }

        void Cancel();
    }
}
