/*
 * Wraps one Awesomium DownloadItem as a package download. Its Canceled and Completed events settle
 * a single Task<bool>, and its progress events go to whichever reporter is currently assigned. The
 * constructor subscribes to all three events. The task source settles only once: cancelling marks
 * the task canceled, and completion sets true once the saved file exists on disk, or false if it
 * never appears within about a second.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Awesomium.Core;
using TelriRa.AutomationPortal.Packages;

namespace TelriRa.AutomationPortal.MainToolbar.Private.ViewModels
{
    internal class AwesomiumPackageDownload : IPackageDownload
    {
        /// <summary>
        /// Shared by the ProgressReporter accessors and the progress handler, so a reporter cannot
        /// be replaced while a report is being delivered.
        /// </summary>
        private readonly object _syncLock = new object();

        private readonly DownloadItem _downloadItem;
        private readonly TaskCompletionSource<bool> _taskCompletionSource;

        private IProgressReporter _progressReporter;

        public AwesomiumPackageDownload(DownloadItem item)
        {
            _downloadItem = item;

            _downloadItem.ProgressChanged += OnDownloadProgressChanged;
            _downloadItem.Canceled += OnDownloadCanceled;
            _downloadItem.Completed += OnDownloadCompleted;

            _taskCompletionSource = new TaskCompletionSource<bool>();
        }

        public Uri Uri => _downloadItem.Url;

        public Task<bool> Task => _taskCompletionSource.Task;

        public IProgressReporter ProgressReporter
        {
            get { lock (_syncLock) return _progressReporter; }
            set { lock (_syncLock) _progressReporter = value; }
        }

        public string LocalFilePath => _downloadItem.SavePath;

        public void Cancel()
        {
            // Cancel is forwarded only when the item allows it; otherwise the call does nothing
            // and the task waits for the item's own events.
            if (_downloadItem.CanCancel())
            {
                _downloadItem.Cancel();
            }
        }

        private void OnDownloadCanceled(object sender, EventArgs e)
        {
            _taskCompletionSource.TrySetCanceled();
        }

        /// <summary>
        /// The loop checks every 10 ms and gives up only once waitingTime exceeds 1000, so the last
        /// check happens at about 1010 ms.
        /// </summary>
        private async void OnDownloadCompleted(object sender, EventArgs e)
        {
            // Wait for the file to appear on disk, give up after about 1000 ms.
            for (var waitingTime = 0; ; waitingTime += 10)
            {
                if (System.IO.File.Exists(_downloadItem.SavePath))
                {
                    _taskCompletionSource.TrySetResult(true);
                    break;
                }

                if (waitingTime > 1000)
                {
                    _taskCompletionSource.TrySetResult(false);
                    break;
                }

                await System.Threading.Tasks.Task.Delay(10);
            }
        }

        private void OnDownloadProgressChanged(object sender, CancelEventArgs e)
        {
            // Each byte count is cast to int and then integer-divided by 1000, so 2,500 of 10,000
            // bytes is reported as 2 of 10.
            lock (_syncLock)
                _progressReporter?.ReportProgress(
                    (int) _downloadItem.ReceivedBytes / 1000,
                    (int) _downloadItem.TotalBytes / 1000);
        }
    }
}
