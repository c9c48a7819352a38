/*
 * Writes messages to the log4net log and forwards them to the portal client's callback channel.
 * The property keeps the last callback seen, so messages raised outside a service call still reach
 * a client. LogUser drops that stored callback when the channel turns out to be disposed or
 * broken.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.ServiceModel;
using TelriRa.CoDeSysPlugin.Contract;
using log4net;

namespace TelriRa.CoDeSysPlugin.Services
{
    [Export(typeof(ILogService))]
    internal class LogService : ILogService
    {
        /// <summary>
        /// The logger is named after PortalApplicationService, so entries appear under that type.
        /// </summary>
        private static readonly ILog m_Log = LogManager.GetLogger(typeof(PortalApplicationService));
        private IPortalApplicationServiceCallback m_PortalApplicationServiceCallback;

        /// <summary>
        /// The portal of the current call; on other threads (gateway callbacks) the portal of the last call.
        /// </summary>
        public IPortalApplicationServiceCallback PortalApplicationServiceCallback
        {
            get
            {
                // The assignment refreshes the stored callback on every read made inside a service
                // call.
                return m_PortalApplicationServiceCallback = OperationContext.Current?.GetCallbackChannel<IPortalApplicationServiceCallback>()
                       ?? m_PortalApplicationServiceCallback;
            }
        }

        private void LogDebug(string message)
        {
            m_Log.Debug(message);
        }

        public void LogUser(string message, LogLevel logLevel = LogLevel.Debug)
        {
            try
            {
                // Every message reaches the debug log, whatever its level.
                LogDebug(message);

                var logMessage = new LogMessage { Message = message, LogLevel = logLevel };
                try
                {
                    PortalApplicationServiceCallback?.ProgressMessage(logMessage);
                }
                catch (Exception ex) when (ex is ObjectDisposedException || ex is CommunicationException)
                {
                    // Clearing the stored callback makes the retry use only the current call's
                    // channel; outside a call that is null and the message is not resent.
                    m_PortalApplicationServiceCallback = null;
                    PortalApplicationServiceCallback?.ProgressMessage(logMessage);
                }
            }
            catch (Exception ex)
            {
                // Failures while logging or sending are written to the log here instead of
                // reaching the caller.
                m_Log.Error(ex);
            }
        }
    }
}
