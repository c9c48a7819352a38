namespace System
{
    /// <summary>
    /// Extensions to make event handlers easier to work with: firing a handler that may be null.
    /// </summary>
    public static class EventHandlerExtensions
    {
        public static void Fire(this EventHandler handler, object sender, EventArgs e)
        {
            // Does nothing when no handler is subscribed, so callers need no null check.
            handler?.Invoke(sender, e);
        }

        public static void Fire<T>(this EventHandler<T> handler, object sender, T e)
        {
            handler?.Invoke(sender, e);
        }
    }
}
