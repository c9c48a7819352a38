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
        private static readonly ILog m_Log = LogManager.GetLogger(typeof(PortalApplicationService));
        private IPortalApplicationServiceCallback m_PortalApplicationServiceCallback;

        public IPortalApplicationServiceCallback PortalApplicationServiceCallback
        {
            get
            {
                return m_PortalApplicationServiceCallback
                       ?? (m_PortalApplicationServiceCallback= OperationContext.Current.GetCallbackChannel<IPortalApplicationServiceCallback>());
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
                LogDebug(message);

                var logMessage = new LogMessage { Message = message, LogLevel = logLevel };
                try
                {
                    PortalApplicationServiceCallback.ProgressMessage(logMessage);
                }
                catch (ObjectDisposedException)
                {
                    m_PortalApplicationServiceCallback = null;
                    PortalApplicationServiceCallback.ProgressMessage(logMessage);
                }
            }
            catch (Exception ex)
            {
                m_Log.Error(ex);
            }
        }
    }
}
