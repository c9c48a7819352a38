/*
 * Builds a log4net DebugAppender named "Debug" that formats each event as a millisecond timestamp,
 * thread, padded level, the last two logger-name segments and the message.
 */
using log4net.Appender;
using log4net.Layout;

namespace TelriRa.Logging.AppenderProviders
{
    class DebugAppenderProvider
    {
        #region Private Fields

        private readonly string layoutPattern = "%date{yyyy-MM-dd HH:mm:ss.fff} [%thread] %-5level %logger{2} - %message%newline";

        #endregion Private Fields

        #region Internal Methods

        internal DebugAppender GetAppender()
        {
            DebugAppender debugAppender = new DebugAppender();
            debugAppender.Name = "Debug";
            // PatternLayout's string constructor applies the pattern at once.
            debugAppender.Layout = new PatternLayout(layoutPattern);
            return debugAppender;
        }

        #endregion Internal Methods
    }
}
