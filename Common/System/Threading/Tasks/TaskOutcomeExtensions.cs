namespace System.Threading.Tasks
{
    /// <summary>
    /// Extensions that run code after a task and hand a task's outcome on to a <see cref="TaskCompletionSource{TResult}"/>.
    /// </summary>
    public static class TaskOutcomeExtensions
    {
        /// <summary>
        /// Runs <paramref name="action"/> when the task has ended, whatever its outcome.
        /// </summary>
        public static Task Finally(this Task task, Action action)
        {
            // Continues on the caller's synchronization context when there is one, else on the
            // thread pool; the returned task does not carry the original task's fault.
            return task.ContinueWith(t => action(), FromCurrentSynchronizationContextOrDefault());
        }

        /// <summary>
        /// Sets the result of <paramref name="function"/>, or the exception it throws.
        /// </summary>
        public static void TrySetOutcome<TResult>(this TaskCompletionSource<TResult> source, Func<TResult> function)
        {
            try
            {
                // Try methods leave an already completed source unchanged instead of throwing.
                source.TrySetResult(function());
            }
            catch (Exception exception)
            {
                source.TrySetException(exception);
            }
        }

        /// <summary>
        /// Sets the outcome of <paramref name="task"/> when it has ended: faulted, canceled or done.
        /// </summary>
        public static void TrySetOutcome(this TaskCompletionSource<object> source, Task task)
        {
            // ExecuteSynchronously runs this on the thread that completes the task.
            task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    // Passes the inner exceptions so they are not wrapped in a second
                    // AggregateException.
                    source.TrySetException(t.Exception.InnerExceptions);
                }
                else if (t.IsCanceled)
                {
                    source.TrySetCanceled();
                }
                else
                {
                    // A plain Task has no result, so the source gets null.
                    source.TrySetResult(null);
                }
            }, TaskContinuationOptions.ExecuteSynchronously);
        }

        private static TaskScheduler FromCurrentSynchronizationContextOrDefault()
        {
            return SynchronizationContext.Current == null ? TaskScheduler.Default : TaskScheduler.FromCurrentSynchronizationContext();
        }
    }
}
