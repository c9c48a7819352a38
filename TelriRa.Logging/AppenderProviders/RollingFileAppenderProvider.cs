/*
 * Creates a log4net file appender that rolls by size and writes UTF-8 to a log file for each
 * application. The log folder sits under the user's roaming application data and is built from the
 * entry assembly's company, product and version strings, which the constructor reads once. The
 * file is named after the product. GetAppender makes sure the folder exists before it configures
 * and activates the appender, so the appender it returns is ready to hand to a configurator.
 */
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace TelriRa.Logging.AppenderProviders
{
    class RollingFileAppenderProvider
    {
        #region Private Fields

        private readonly FileVersionInfo fvInfo;
        private readonly string layoutPattern = "%date{yyyy-MM-dd HH:mm:ss.fff} [%thread] %-5level %logger{2} - %message%newline";

        #endregion Private Fields

        #region Internal Constructors

        internal RollingFileAppenderProvider()
        {
            fvInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
        }

        #endregion Internal Constructors

        #region Internal Methods

        internal RollingFileAppender GetAppender()
        {
            if (!Directory.Exists(LogDirectory))
            {
                Directory.CreateDirectory(LogDirectory);
            }

            RollingFileAppender customerRollingAppender = new RollingFileAppender();
            customerRollingAppender.Name = "RollingFileAppender";
            customerRollingAppender.File = RollingFile;
            customerRollingAppender.LockingModel = new FileAppender.ExclusiveLock();
            customerRollingAppender.RollingStyle = RollingFileAppender.RollingMode.Size;
            // Rolls at 10 * 1024 * 1024 = 10,485,760 bytes; with 10 backups, disk use stays near
            // eleven such files.
            customerRollingAppender.MaxFileSize = 10 * 1024 * 1024;
            customerRollingAppender.MaxSizeRollBackups = 10;
            customerRollingAppender.Layout = new PatternLayout(layoutPattern);
            customerRollingAppender.Threshold = Level.Debug;
            customerRollingAppender.Encoding = Encoding.UTF8;
            // Must come after every setting, since it opens the file using them.
            customerRollingAppender.ActivateOptions();

            return customerRollingAppender;
        }

        #endregion Internal Methods

        #region Private Properties

        private string LogDirectory
        {
            get
            {
                // With company A, product B and version 1.0, this yields <AppData>\A\B\1.0, so
                // each version logs to its own folder.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), fvInfo.CompanyName, fvInfo.ProductName, fvInfo.ProductVersion);
            }
        }

        private string RollingFile
        {
            get
            {
                return Path.Combine(LogDirectory, fvInfo.ProductName + ".log");
            }
        }

        #endregion Private Properties
    }
}
