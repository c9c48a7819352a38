/*
 * Forwards each call of the Api logger unchanged to the imported Prism logger, passing on the
 * caller file and member it was given. TimeAction runs an action and logs at debug level how long
 * it took.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using Microsoft.Practices.Prism.Logging;

namespace TelriRa.AutomationPortal.Api.Logging
{
    /// <summary>
    /// The Api's logger contract, written through Prism's logger: the one that the bootstrapper creates (log4net)
    /// and exports. So both contracts lead to one log, and Prism's contract keeps its single export.
    /// </summary>
    [Export(typeof(ILoggerFacade))]
    internal class PrismLoggerFacadeAdapter : ILoggerFacade
    {
        /// <summary>
        /// The only sink; every method of this class writes through it.
        /// </summary>
        private readonly Microsoft.Practices.Prism.Logging.ILoggerFacade m_Logger;

        /// <summary>
        /// MEF supplies the exported Prism logger when it creates this adapter.
        /// </summary>
        [ImportingConstructor]
        public PrismLoggerFacadeAdapter(Microsoft.Practices.Prism.Logging.ILoggerFacade logger)
        {
            m_Logger = logger;
        }

        public void Debug(string message, string callerFilePath = null, string callerMemberName = null)
        {
            m_Logger.Debug(message, callerFilePath, callerMemberName);
        }

        public void Info(string message, string callerFilePath = null, string callerMemberName = null)
        {
            m_Logger.Info(message, callerFilePath, callerMemberName);
        }

        public void Warning(string message, string callerFilePath = null, string callerMemberName = null)
        {
            m_Logger.Warning(message, callerFilePath, callerMemberName);
        }

        public void Error(string message, string callerFilePath = null, string callerMemberName = null)
        {
            m_Logger.Error(message, callerFilePath, callerMemberName);
        }

        public void Error(string message, Exception exception, string callerFilePath = null, string callerMemberName = null)
        {
            m_Logger.Error(message, exception, callerFilePath, callerMemberName);
        }

        public void TimeAction(Action action)
        {
            // The stopwatch starts before the action, so the time covers the whole call.
            var stopwatch = Stopwatch.StartNew();
            try
            {
                action();
            }
            finally
            {
                // This runs in finally, so the time is logged even when the action throws, and the
                // exception still propagates. The caller is given as this class and TimeAction,
                // not as the code that called it.
                m_Logger.Debug($"Action {action.Method.Name} took {stopwatch.ElapsedMilliseconds} ms.", nameof(PrismLoggerFacadeAdapter), nameof(TimeAction));
            }
        }
    }
}
