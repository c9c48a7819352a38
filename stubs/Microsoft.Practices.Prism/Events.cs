// Stand-in for Prism 4 (Microsoft.Practices.Prism.Events): the event aggregator service type and the dispatcher facade.
using System;
using System.Windows;

namespace Microsoft.Practices.Prism.Events
{
    /// <summary>
    /// The event aggregator contract (the project exports its own subclass of <see cref="EventAggregator"/>; it publishes no events through it).
    /// </summary>
    public interface IEventAggregator
    {
    }

    public class EventAggregator : IEventAggregator
    {
    }

    /// <summary>
    /// Runs a delegate on the UI thread.
    /// </summary>
    public interface IDispatcherFacade
    {
        void BeginInvoke(Delegate method, object arg);
    }

    /// <summary>
    /// Queues the delegate on the application's dispatcher, or calls it at once when there is no application.
    /// </summary>
    public class DefaultDispatcher : IDispatcherFacade
    {
        public void BeginInvoke(Delegate method, object arg)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(method, arg);
            }
            else
            {
                method.DynamicInvoke(arg);
            }
        }
    }
}
