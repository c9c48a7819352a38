/*
 * Logging contract with one method per level, an Error overload that also takes an exception, and
 * TimeAction, which accepts an action.
 */
using System;
using System.Runtime.CompilerServices;

namespace TelriRa.AutomationPortal.Api.Logging
{
    public interface ILoggerFacade
    {
        /// <summary>
        /// The compiler fills in CallerFilePath and CallerMemberName at each call site when they
        /// are left out, so callers normally pass only the message.
        /// </summary>
        void Debug(string message,
            [CallerFilePath] string callerFilePath = null,
            [CallerMemberName] string callerMemberName = null);

        void Info(string message,
            [CallerFilePath] string callerFilePath = null,
            [CallerMemberName] string callerMemberName = null);

        void Warning(string message,
            [CallerFilePath] string callerFilePath = null,
            [CallerMemberName] string callerMemberName = null);

        void Error(string message,
            [CallerFilePath] string callerFilePath = null,
            [CallerMemberName] string callerMemberName = null);

        void Error(string message,
            Exception exception,
            [CallerFilePath] string callerFilePath = null,
            [CallerMemberName] string callerMemberName = null);

        void TimeAction(Action action);
    }
}
