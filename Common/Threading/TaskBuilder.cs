/*
 * Builds tasks that are already finished: a shared completed task, faulted and canceled tasks made
 * with TaskCompletionSource, and tasks whose outcome is set by TrySetOutcome from a delegate or
 * from another task. The non-generic exception and cancel variants call the generic ones with
 * object as the result type.
 */
using System;
using System.Threading.Tasks;

namespace TelriRa.Common.Threading
{
    public static class TaskBuilder
    {
        /// <summary>
        /// This is created on first use and then shared by every caller, so FromIsCompleted returns
        /// one task instance instead of allocating a new one each time.
        /// </summary>
        private static readonly Lazy<Task> LazyIsCompletedTask = new Lazy<Task>(() => Task.FromResult(true));

        public static Task FromIsCompleted()
        {
            return LazyIsCompletedTask.Value;
        }

        public static Task<TResult> FromException<TResult>(Exception exception)
        {
            if (exception == null)
            {
                // A null exception is rejected before any task is created.
                throw new ArgumentNullException("exception");
            }

            var tcs = new TaskCompletionSource<TResult>();
            tcs.SetException(exception);
            return tcs.Task;
        }

        public static Task FromException(Exception exception)
        {
            return FromException<object>(exception);
        }

        public static Task<TResult> FromIsCanceled<TResult>()
        {
            var tcs = new TaskCompletionSource<TResult>();
            tcs.SetCanceled();
            return tcs.Task;
        }

        public static Task FromIsCanceled()
        {
            return FromIsCanceled<object>();
        }

        public static Task<TResult> FromResultFunction<TResult>(Func<TResult> resultFunction)
        {
            var tcs = new TaskCompletionSource<TResult>();
            tcs.TrySetOutcome(resultFunction);
            return tcs.Task;
        }

        public static Task FromResultAction(Action method)
        {
            // The action is wrapped in a function that returns null so that it can reuse
            // FromResultFunction, so the task's result is always null.
            return FromResultFunction(
                () =>
                {
                    method();
                    return default(object);
                });
        }

        public static Task<object> TypedTaskFromTask(Task task)
        {
            var tcs = new TaskCompletionSource<object>(); // Exception checking is done at the Task level
            tcs.TrySetOutcome(task);
            return tcs.Task;
        }
    }
}
