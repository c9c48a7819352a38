using System;
using System.Runtime.CompilerServices;

namespace Microsoft.Practices.Prism.Logging
{
    /// <summary>
    /// The Api logger's methods (TelriRa.AutomationPortal.Api.Logging.ILoggerFacade) on Prism's <see cref="ILoggerFacade"/>,
    /// which the portal and the progress service call. In Prism's namespace because that is the one their callers import.
    /// </summary>
    public static class PrismLoggerFacadeExtensions
    {
        public static void Debug(this ILoggerFacade logger, string message,
            [CallerFilePath] string callerFilePath = null,
            [CallerMemberName] string callerMemberName = null)
        {
            // Debug and Info log at Priority.Low, Warning at Medium, and both Error overloads at
            // High with Category.Exception.
            logger.Log(Format(message, null, callerFilePath, callerMemberName), Category.Debug, Priority.Low);
        }

        public static void Info(this ILoggerFacade logger, string message,
            [CallerFilePath] string callerFilePath = null,
            [CallerMemberName] string callerMemberName = null)
        {
            logger.Log(Format(message, null, callerFilePath, callerMemberName), Category.Info, Priority.Low);
        }

        public static void Warning(this ILoggerFacade logger, string message,
            [CallerFilePath] string callerFilePath = null,
            [CallerMemberName] string callerMemberName = null)
        {
            logger.Log(Format(message, null, callerFilePath, callerMemberName), Category.Warn, Priority.Medium);
        }

        public static void Error(this ILoggerFacade logger, string message,
            [CallerFilePath] string callerFilePath = null,
            [CallerMemberName] string callerMemberName = null)
        {
            logger.Log(Format(message, null, callerFilePath, callerMemberName), Category.Exception, Priority.High);
        }

        public static void Error(this ILoggerFacade logger, string message, Exception exception,
            [CallerFilePath] string callerFilePath = null,
            [CallerMemberName] string callerMemberName = null)
        {
            logger.Log(Format(message, exception, callerFilePath, callerMemberName), Category.Exception, Priority.High);
        }

        /// <summary>
        /// "[Source.Member] message", then the exception on the next lines. Callers pass either their caller info
        /// (file path and member, filled in by the compiler) or two words of their own (e.g. "WARP", "Repositories").
        /// </summary>
        private static string Format(string message, Exception exception, string callerFilePath, string callerMemberName)
        {
            // With no separator LastIndexOfAny gives -1, and +1 keeps the whole string.
            // "src/Shell.cs" gives "Shell.cs", and "WARP" stays "WARP".
            var source = callerFilePath?.Substring(callerFilePath.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            if (source != null && source.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
            {
                // Drops ".cs", so "Shell.cs" becomes "Shell"; words passed by callers have no such
                // ending and are kept whole.
                source = source.Substring(0, source.Length - 3);
            }

            // "Shell" and "Load" give "Shell.Load"; when only one is present, that one is used;
            // with neither, the message gets no prefix.
            var origin = string.IsNullOrEmpty(source) ? callerMemberName : string.IsNullOrEmpty(callerMemberName) ? source : source + "." + callerMemberName;
            var text = string.IsNullOrEmpty(origin) ? message : "[" + origin + "] " + message;
            // Concatenation uses the exception's ToString, so its type, message and stack trace
            // follow on the next lines.
            return exception == null ? text : text + Environment.NewLine + exception;
        }
    }
}
