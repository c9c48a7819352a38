/*
 * Tracks one named download's progress for display; ReportProgress may be called from any thread
 * and reposts itself onto the application dispatcher, so the properties and their change
 * notifications are set on the UI thread. A maximum of zero means the total is unknown.
 */
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Packages;
using System;
using System.Windows;
using System.Windows.Threading;

namespace TelriRa.AutomationPortal.MainToolbar.Private.ViewModels
{
    class PackageDownload : NotifyPropertyChanged, IProgressReporter
    {
        public string Name { get; set; }
        
        int m_ProgressMax = 0;
        
        int m_ProgressValue = 0;
        public int ProgressValue
        {
            get
            {
                return m_ProgressValue;
            }
            set
            {
                m_ProgressValue = value;
                FirePropertyChanged("ProgressValue");
            }
        }

        public int ProgressMax
        {
            get
            {
                // A zero maximum reads as int.MaxValue, so a value of 50 against it shows as
                // almost no progress.
                return m_ProgressMax == 0 ? int.MaxValue : m_ProgressMax;
            }
            set
            {
                m_ProgressMax = value;
                FirePropertyChanged("ProgressMax");
                FirePropertyChanged(() => ProgressText);
            }
        }

        public string ProgressText
        {
            get
            {
                // Gives text such as "3/10", or an empty string while the maximum is zero.
                return m_ProgressMax != 0 ? string.Format("{0}/{1}", ProgressValue, ProgressMax) : string.Empty;
            }
        }

        /// <summary>
        /// <c>Method</c> that reports progress. It's <c>called by</c> the progress handler.
        /// </summary>
        /// <param name="value">The task downloaded bytes</param>
        /// <param name="max">The total bytes to download</param>
        public void ReportProgress(int value, int max)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                // The call is queued, not awaited, so the values are applied later on the UI
                // thread.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
                {
                    this.ReportProgress(value, max);
                }));
                return;
            }

            this.ProgressValue = value;
            // Setting the maximum last also raises ProgressText, which then shows the new value as
            // well.
            this.ProgressMax = max;
        }
    }
}
