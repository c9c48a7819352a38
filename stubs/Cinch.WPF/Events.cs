// Stand-in for Cinch v2 (Cinch.WPF): PropertyObserver, weak event handlers and EventToCommandArgs.
namespace Cinch
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;

    public delegate void UnregisterCallback<E>(EventHandler<E> eventHandler);

    /// <summary>
    /// Calls handlers when named properties of a source change. The source holds the observer weakly,
    /// so the observer lives as long as its owner keeps it.
    /// </summary>
    public class PropertyObserver<T>
    {
        private readonly T source;
        private readonly Dictionary<string, Action<T>> handlers = new Dictionary<string, Action<T>>();

        public PropertyObserver(T source)
        {
            this.source = source;
            var notifier = (INotifyPropertyChanged)source;
            var observer = new WeakReference(this);
            PropertyChangedEventHandler relay = null;
            relay = (sender, e) =>
            {
                if (observer.Target is PropertyObserver<T> alive)
                {
                    alive.OnPropertyChanged(e);
                }
                else
                {
                    notifier.PropertyChanged -= relay;
                }
            };
            notifier.PropertyChanged += relay;
        }

        public PropertyObserver<T> RegisterHandler(Expression<Func<T, object>> expression, Action<T> handler)
        {
            string name = Members.NameOf(expression);
            this.handlers[name] = this.handlers.TryGetValue(name, out Action<T> existing) ? existing + handler : handler;
            return this;
        }

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName))
            {
                foreach (Action<T> handler in new List<Action<T>>(this.handlers.Values))
                {
                    handler(this.source);
                }
            }
            else if (this.handlers.TryGetValue(e.PropertyName, out Action<T> handler))
            {
                handler(this.source);
            }
        }
    }

    /// <summary>
    /// Wraps event handlers so that the event source does not keep the subscriber alive; once the subscriber is
    /// collected, the next raise calls the unregister callback. Handlers on closures or static methods stay strong.
    /// </summary>
    public static class EventHandlerUtils
    {
        public static EventHandler<E> MakeWeak<E>(this EventHandler<E> eventHandler, UnregisterCallback<E> unregister)
        {
            WeakReference target = WeakTarget(eventHandler);
            if (target == null)
            {
                return eventHandler;
            }

            var method = eventHandler.Method;
            EventHandler<E> weak = null;
            weak = (sender, e) =>
            {
                object instance = target.Target;
                if (instance == null)
                {
                    unregister?.Invoke(weak);
                    return;
                }

                ((EventHandler<E>)Delegate.CreateDelegate(typeof(EventHandler<E>), instance, method))(sender, e);
            };
            return weak;
        }

        public static EventHandler MakeWeak(this EventHandler eventHandler, Action<EventHandler> unregister)
        {
            WeakReference target = WeakTarget(eventHandler);
            if (target == null)
            {
                return eventHandler;
            }

            var method = eventHandler.Method;
            EventHandler weak = null;
            weak = (sender, e) =>
            {
                object instance = target.Target;
                if (instance == null)
                {
                    unregister?.Invoke(weak);
                    return;
                }

                ((EventHandler)Delegate.CreateDelegate(typeof(EventHandler), instance, method))(sender, e);
            };
            return weak;
        }

        private static WeakReference WeakTarget(Delegate handler)
        {
            object target = handler?.Target;
            bool weakable = target != null && handler.GetInvocationList().Length == 1
                && !target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false);
            return weakable ? new WeakReference(target) : null;
        }
    }

    /// <summary>What a command bound to an event receives: the event's arguments.</summary>
    public class EventToCommandArgs
    {
        public EventToCommandArgs(EventArgs eventArgs)
        {
            this.EventArgs = eventArgs;
        }

        public EventArgs EventArgs { get; }
    }
}
