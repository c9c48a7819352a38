// Stand-in for Awesomium 1.7 (Awesomium.Core): the web core, its configuration and downloads; plain, nothing is loaded or downloaded.
using System;
using System.ComponentModel;

namespace Awesomium.Core
{
    public enum LogLevel
    {
        None
    }

    public enum WebViewType
    {
        Offscreen
    }

    public enum NetError
    {
        ABORTED = -3
    }

    public class WebConfig
    {
        public LogLevel LogLevel { get; set; }
    }

    public class WebPreferences
    {
        public static WebPreferences Default => new WebPreferences();
    }

    public class WebSession
    {
        internal WebSession()
        {
        }
    }

    public static class WebCore
    {
        public static event EventHandler<DownloadEventArgs> Download;

        public static event EventHandler<DownloadBeginEventArgs> DownloadBegin;

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Only sets the flag and ignores the configuration, where Awesomium starts its web core;
        /// nothing here ever raises Download or DownloadBegin.
        /// </summary>
        public static void Initialize(WebConfig config)
        {
            IsInitialized = true;
        }

        public static WebSession CreateWebSession(string dataPath, WebPreferences preferences)
        {
            return new WebSession();
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }
    }

    public class LoadingFrameFailedEventArgs : EventArgs
    {
        public NetError ErrorCode { get; }
    }

    public class DownloadEventArgs : EventArgs
    {
        public Uri Url { get; }

        public string SuggestedFileName { get; }

        public bool Cancel { get; set; }

        public string SelectedFile { get; set; }

        public bool Handled { get; set; }
    }

    public class DownloadBeginEventArgs : EventArgs
    {
        public DownloadItem Info { get; }
    }

    public class DownloadItem
    {
        public event CancelEventHandler ProgressChanged;

        public event EventHandler Canceled;

        public event EventHandler Completed;

        public Uri Url { get; }

        public string SavePath { get; }

        public long ReceivedBytes { get; }

        public long TotalBytes { get; }

        public bool CanCancel()
        {
            // Always false, and Cancel does nothing, where Awesomium can cancel a download in
            // progress.
            return false;
        }

        public void Cancel()
        {
        }
    }
}
