using System;
using System.Runtime.CompilerServices;

namespace TelriRa.AutomationPortal.Api.Logging
{
    public static class LoggerFacadeExtensions
    {
        /// <summary>
        /// The Prism-style error call (category and priority given) on the Api logger: logs the error.
        /// </summary>
        public static void Error(this ILoggerFacade logger, string message, Exception exception, Category category, Priority priority,
            [CallerFilePath] string callerFilePath = null,
            [CallerMemberName] string callerMemberName = null)
        {
            // Category and priority are not passed on; the caller file and member still reach the
            // log.
            logger.Error(message, exception, callerFilePath, callerMemberName);
        }
    }
}
