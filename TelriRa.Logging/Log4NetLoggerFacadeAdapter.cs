/*
 * Routes Prism's logging calls into log4net through a logger named "Prism". The constructor adds
 * the rolling-file appender and then the debug appender to the root logger, so each log4net logger
 * in the process writes to both. Log maps each Prism category to the matching log4net level and
 * ignores priority.
 */
using log4net;
using Microsoft.Practices.Prism.Logging;
using System;

namespace TelriRa.Logging
{
    public class Log4NetLoggerFacadeAdapter : ILoggerFacade
    {
        private readonly ILog _logger = LogManager.GetLogger("Prism");

        #region Public Constructors

        public Log4NetLoggerFacadeAdapter()
        {
            log4net.Config.BasicConfigurator.Configure(new TelriRa.Logging.AppenderProviders.RollingFileAppenderProvider().GetAppender());
            log4net.Config.BasicConfigurator.Configure(new TelriRa.Logging.AppenderProviders.DebugAppenderProvider().GetAppender());
        }

        #endregion Public Constructors

        #region Public Methods

        public void Log(string message, Category category, Priority priority)
        {
            switch (category)
            {
                case Category.Debug:
                    _logger.Debug(message);
                    break;

                case Category.Info:
                    _logger.Info(message);
                    break;

                case Category.Warn:
                    _logger.Warn(message);
                    break;

                // Prism's Exception category has no log4net level of that name, so it is logged at
                // Error.
                case Category.Exception:
                    _logger.Error(message);
                    break;

                default:
                    throw new ArgumentException("Invalid category: " + category, nameof(category));
            }
        }

        #endregion Public Methods
    }
}
