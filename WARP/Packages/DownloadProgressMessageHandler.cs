using System;
using System.Net.Http;
using System.Net.Http.Handlers;

namespace TelriRa.AutomationPortal.Packages
{
    /// <summary>
    /// Message handler that reports progress 
    /// </summary>
    class DownloadProgressMessageHandler : ProgressMessageHandler
    {
        private readonly IProgressReporter progRepo;
        /// <summary>
        /// Retuns an instance of the DownloadProgressMessageHandler class.
        /// </summary>
        /// <param name="pro">Object to report progress</param>
        public DownloadProgressMessageHandler(IProgressReporter pro)
        {
            progRepo = pro;
            HttpReceiveProgress += (sender, e) =>
            {

                // Without a reporter, progress events are dropped.
                if (progRepo == null)
                {
                    return;
                }

                // A missing TotalBytes is reported as a total of 0. Values round to the nearest
                // KB, and .5 goes to even: 2560 bytes gives 2.
                var totalKb = (int)Math.Round((e.TotalBytes ?? 0) / 1024d);
                var bytesTransferred = (int)Math.Round(e.BytesTransferred / 1024d);

                progRepo.ReportProgress(bytesTransferred, totalKb);
            };
        }
    }
}
