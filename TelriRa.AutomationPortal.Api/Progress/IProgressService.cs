/*
 * Accepts progress information to show and raises ProgressChanged with taskbar progress arguments.
 */
using System;

namespace TelriRa.AutomationPortal.Api.Progress
{
    public interface IProgressService
    {
        event EventHandler<TaskbarProgressEventArgs> ProgressChanged;

        void ShowProgress(ProgressInformation progressInformation);
    }
}
