using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace TelriRa.AutomationPortal
{
    /// <summary>
    /// String helpers of the portal; in the root namespace so that every portal namespace sees them.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Example: "{0:N1}" with 1234.5 gives "1,234.5" whatever the user's culture.
        /// </summary>
        public static string InvariantFormat(this string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        /// <summary>
        /// The same call under de-DE gives "1.234,5".
        /// </summary>
        public static string CurrentCultureFormat(this string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }

        /// <summary>
        /// Removes every trailing occurrence of <paramref name="suffix"/>.
        /// </summary>
        public static string TrimEnd(this string value, string suffix)
        {
            // An empty suffix would loop forever, since every string ends with it.
            if (string.IsNullOrEmpty(suffix))
            {
                return value;
            }

            // Ordinal match, and value must not be null here. Example: "a.txt.txt" with ".txt"
            // gives "a".
            while (value.EndsWith(suffix, StringComparison.Ordinal))
            {
                value = value.Substring(0, value.Length - suffix.Length);
            }

            return value;
        }

        /// <summary>
        /// The text in the user's language; the portal ships English texts only, so it is the text itself.
        /// </summary>
        public static string Localize(this string text)
        {
            return text;
        }
    }

    public static class DispatcherExtensions
    {
        /// <summary>
        /// Runs <paramref name="action"/> now when on the dispatcher's thread, else synchronously on that thread.
        /// </summary>
        public static void InvokeIfRequired(this Dispatcher dispatcher, Action action)
        {
            // Either way the call returns only after action has run, and its exceptions reach the
            // caller.
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }

    public static class MethodBaseExtensions
    {
        /// <summary>
        /// The property name of a property accessor ("get_Name" or "set_Name" gives "Name").
        /// </summary>
        public static string GetPropertyName(this MethodBase method)
        {
            var name = method.Name;
            // Any other name, e.g. "ToString", is returned unchanged.
            return name.StartsWith("get_", StringComparison.Ordinal) || name.StartsWith("set_", StringComparison.Ordinal) ? name.Substring(4) : name;
        }
    }

    public static class PointExtensions
    {
        private const double Tolerance = 1e-6;

        public static bool IsEffectivelyEqual(this Point point, Point other)
        {
            // Each axis is checked on its own. A difference of 1e-6 or more on either axis counts
            // as unequal.
            return Math.Abs(point.X - other.X) < Tolerance && Math.Abs(point.Y - other.Y) < Tolerance;
        }
    }

    public static class TaskChainExtensions
    {
        /// <summary>
        /// Runs <paramref name="next"/> after <paramref name="task"/> has succeeded; a fault or cancellation of the task skips it and is passed on.
        /// </summary>
        public static async Task Then(this Task task, Func<Task> next)
        {
            // next is called only after task has succeeded, so its work does not start early.
            await task;
            await next();
        }

        public static TaskCatch Catch(this Task task)
        {
            return new TaskCatch(task);
        }
    }

    /// <summary>
    /// A task whose exceptions of a chosen type are handed to a handler: <c>task.Catch().Exception&lt;T&gt;(handler, filter)</c>.
    /// </summary>
    public sealed class TaskCatch
    {
        private readonly Task task;

        internal TaskCatch(Task task)
        {
            this.task = task;
        }

        /// <summary>
        /// Awaits the task; an exception of type <typeparamref name="TException"/> (that passes <paramref name="filter"/>, if given) goes to <paramref name="handler"/>.
        /// </summary>
        public async Task Exception<TException>(Func<TException, Task> handler, Func<TException, bool> filter)
            where TException : Exception
        {
            try
            {
                // Awaiting rethrows the first inner exception, so TException is matched against
                // that, not an AggregateException. Other types, or a false filter, propagate.
                await task;
            }
            catch (TException exception) when (filter == null || filter(exception))
            {
                await handler(exception);
            }
        }
    }
}
