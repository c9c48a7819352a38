/*
 * Declares fluent handlers that run when a task faults with a chosen exception type, in one form
 * for tasks without a result and one for tasks with a result, each with an optional scheduler.
 */
using System;

namespace System.Threading.Tasks
{
    public interface ICatch
    {
        Task Exception<TException>(Action<TException> catchAction, TaskScheduler scheduler = null) where TException : Exception;
        Task Exception<TException>(Func<TException, Task> catchFunction, TaskScheduler scheduler = null) where TException : Exception;
        /// <summary>
        /// The AndThrow forms take only an action, so the handler sees the exception but cannot
        /// supply a replacement result.
        /// </summary>
        Task ExceptionAndThrow<TException>(Action<TException> catchAction, TaskScheduler scheduler = null) where TException : Exception;
    }

    public interface ICatch<T>
    {
        Task<T> Exception<TException>(Func<TException, T> catchFunction, TaskScheduler scheduler = null) where TException : Exception;
        Task<T> Exception<TException>(Func<TException, Task<T>> catchFunction, TaskScheduler scheduler = null) where TException : Exception;
        Task<T> ExceptionAndThrow<TException>(Action<TException> catchAction, TaskScheduler scheduler = null) where TException : Exception;
    }
}
