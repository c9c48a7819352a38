using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using TelriRa.Localization;

namespace TelriRa.AutomationPortal.Ribbon
{
    /// <summary>
    /// Opens stages of the backstage (the ribbon's application menu): it asks the main toolbar, which listens to
    /// <see cref="OpenStage"/>, to open the menu on the named stage; the toolbar calls <see cref="Close"/> when the menu closes.
    /// </summary>
    [Export(typeof(IBackstageService))]
    internal class BackstageService : IBackstageService
    {
        /// <summary>
        /// One completion source is shared by every waiting OpenAsync; it is null when no wait is
        /// pending.
        /// </summary>
        private TaskCompletionSource<bool> closed;

        public event EventHandler<BackstageEventArgs> OpenStage;

        public void OpenStartStage()
        {
            Open(ApplicationTexts.NewProjectAction);
        }

        public void Open(string stageName)
        {
            OpenStage.Fire(this, new BackstageEventArgs(stageName));
        }

        /// <summary>
        /// Opens the stage; the task ends when the backstage is closed again.
        /// </summary>
        public Task OpenAsync(string stageName)
        {
            // Calls made while one is pending share the same task, and all of them end on the next
            // Close.
            if (closed == null)
            {
                closed = new TaskCompletionSource<bool>();
            }

            // The task is taken before Open, so a Close raised during Open still completes the
            // returned task.
            Task task = closed.Task;
            Open(stageName);
            return task;
        }

        public void Close()
        {
            TaskCompletionSource<bool> pending = closed;
            // Cleared before completing, so a continuation that calls OpenAsync gets a fresh
            // source. Close with nothing pending does nothing.
            closed = null;
            pending?.TrySetResult(true);
        }
    }
}
