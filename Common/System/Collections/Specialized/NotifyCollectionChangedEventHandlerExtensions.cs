namespace System.Collections.Specialized
{
    /// <summary>
    /// Extensions to make NotifyCollectionChangedEventHandlers easier to work with
    /// </summary>
    public static class NotifyCollectionChangedEventHandlerExtensions
    {
        /// <summary>
        /// Fires the specified handler.
        /// </summary>
        /// <param name="handler"><see cref="NotifyCollectionChangedEventHandler"/> to fire.</param>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Args related to the invocation.</param>
        public static void Fire(this NotifyCollectionChangedEventHandler handler, object sender, NotifyCollectionChangedEventArgs e)
        {
            // With no subscribers the handler is null, and firing does nothing instead of throwing
            // NullReferenceException. The parameter is a copy, so the check and the call use the
            // same delegate.
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
