/*
 * Reports an exception that is about to end the application, then ends the process. Handle sends
 * three load-related exception types to a builder that writes a detailed log entry and shows a
 * matching error box. Any other exception is logged with its full text and shown with a generic
 * unhandled-exception text plus its message. Every log entry passes through one overload that
 * creates the logger lazily, and after reporting, the process is always terminated.
 */
using TelriRa.AutomationPortal.Exceptions;
using TelriRa.Logging;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using TelriRa.Localization;
using Microsoft.Practices.Prism.Logging;
using System.Windows;

namespace TelriRa.AutomationPortal
{
    internal class AppErrorHandler
    {
        private Log4NetLoggerFacadeAdapter log4Net;
        /// <summary>
        /// Process exit code used only when a debugger is attached; the detached path ends the
        /// process with FailFast instead.
        /// </summary>
        private static int exitCode = 1653;

        internal void Handle(Exception e)
        {
            // This type list must match the branches of LogError(Exception); a type matched here
            // but not there would fall to that method's generic else branch.
            if (e is ReflectionTypeLoadException ||
                e is DeviceMissingException ||
                e is Exceptions.LoadException)
            {
                LogError(e);
            }
            else
            {
                // With two arguments the compiler picks the overload without the optional
                // parameter, so this entry is logged in the Exception category.
                LogError(String.Format("AppErrorHandler loggar enligt: {0}", e), e);
                string message = ApplicationTexts.UnhandledException + Environment.NewLine + e.Message;
                ShowMessageBox(message);
            }

            // Under a debugger the process exits normally with exitCode; otherwise FailFast ends
            // it at once, skipping finally blocks and finalizers, and records the exception with
            // the operating system.
            if (Debugger.IsAttached)
            {
                Environment.Exit(exitCode);
                return;
            }
            Environment.FailFast("Crashed application", e);
        }

        /// <summary>
        /// Builds two texts from the same prefix: message for the dialog carries only the first
        /// detail, while logMessage lists every detail.
        /// </summary>
        private void LogError(Exception e)
        {
            string message = ApplicationTexts.UnhandledExceptionPlugins + Environment.NewLine;
            string logMessage = message;

            ReflectionTypeLoadException rtle = e as ReflectionTypeLoadException;
            if (rtle != null)
            {
                message += Environment.NewLine + rtle.LoaderExceptions?[0].Message;
                logMessage += string.Format("LogError Exception: {0}", rtle);

                if (rtle.LoaderExceptions != null)
                {
                    foreach (var ex in rtle.LoaderExceptions)
                    {
                        logMessage += string.Format("{0}{1}", Environment.NewLine, ex);
                    }
                }
            }
            else if (e is DeviceMissingException deviceMissingException)
            {
                // With missing ids A, B and C, the dialog shows the exception message and A, while
                // the log text lists A, B and C on separate lines.
                message += Environment.NewLine + e.Message;
                logMessage += string.Format("LogError Exception: {0}", deviceMissingException);

                if (deviceMissingException.MissingDeviceIds != null && deviceMissingException.MissingDeviceIds.Any())
                {
                    message += Environment.NewLine + deviceMissingException.MissingDeviceIds.First();
                    foreach (string id in deviceMissingException.MissingDeviceIds)
                    {
                        logMessage += Environment.NewLine + id;
                    }
                }
            }
            else if (e is Exceptions.LoadException loadException)
            {
                // Only the dialog text gets the file name; the log text stays at the prefix, and
                // the exception itself is appended when LogError(string, Exception) formats the
                // entry.
                message += loadException.FileName + Environment.NewLine;
            }
            else
            {
                message += string.Format("LogError Exception: {0}", e);
            }

            LogError(logMessage, e);
            ShowMessageBox(message);
        }



        /// <summary>
        /// Message-only entry point, logged in the Info category with no exception text.
        /// </summary>
        internal void LogError(string message)
        {
            LogError(message, null, Category.Info);
        }

        private void LogError(string message, Exception e)
        {
            LogError(message, e, Category.Exception);
        }

        private void LogError(string message, Exception e, Category level = Category.Info)
        {
            // The logger is created on the first entry and reused for every later one.
            if (log4Net == null)
            {
                log4Net = new Log4NetLoggerFacadeAdapter();
            }

            if (e == null)
            {
                log4Net.Log("LogError: " + message, level, Priority.High);
            }
            else
            {
                log4Net.Log(String.Format("LogError: {0} Exception: {1}", message, e), level, Priority.High);
            }
        }

        private void ShowMessageBox(string message)
        {
            MessageBox.Show(message, ApplicationTexts.Error, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
