/*
 * Implements interface T at run time through a remoting proxy. Every call made on Object lands in
 * Invoke, which appends the method name and arguments to Calls and then answers either from a
 * handler registered with On or with a default value built by Empty. A handler must be registered
 * before the code under test makes the call, and a later On for the same name replaces the earlier
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;

namespace Warp.Tests
{
    /// <summary>
    /// An interface fake for the project/builder/package tests: records the calls, answers through handlers or with empty values
    /// (completed tasks, empty sequences). Only for interfaces without WPF types in their members (Mono cannot load those).
    /// </summary>
    internal sealed class Fake<T> : RealProxy where T : class
    {
        /// <summary>
        /// Handlers are keyed by method name alone, so all overloads share one handler, and a
        /// property getter is registered under its accessor name, such as "get_Name".
        /// </summary>
        private readonly Dictionary<string, Func<object[], object>> handlers = new Dictionary<string, Func<object[], object>>();

        public Fake() : base(typeof(T))
        {
            // The transparent proxy routes every member of T to Invoke, so Object can be handed to
            // code that expects T.
            Object = (T)GetTransparentProxy();
        }

        public T Object { get; }

        public List<(string Name, object[] Args)> Calls { get; } = new List<(string, object[])>();

        public Fake<T> On(string method, Func<object[], object> handler)
        {
            handlers[method] = handler;
            return this;
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            // The list is locked because the code under test may call the fake from several
            // threads at once.
            lock (Calls)
            {
                Calls.Add((call.MethodName, call.Args));
            }

            var returnType = ((MethodInfo)call.MethodBase).ReturnType;
            // A handler gets the raw argument array, and its result must be assignable to the
            // method's return type.
            var result = handlers.TryGetValue(call.MethodName, out var handler) ? handler(call.Args) : Empty(returnType);
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }

        /// <summary>
        /// Worked cases: Task&lt;int&gt; gives a completed task holding 0,
        /// Task&lt;IEnumerable&lt;string&gt;&gt; gives a completed task holding an empty string[],
        /// int gives 0, and any other reference type, such as IList&lt;T&gt;, gives null.
        /// </summary>
        private static object Empty(Type type)
        {
            if (type == typeof(void) || type == typeof(string))
            {
                return null;
            }

            if (type == typeof(Task))
            {
                return Task.CompletedTask;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                // Task.FromResult is closed over the task's type argument through reflection, and
                // the result value comes from a recursive call to Empty.
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type.GetGenericArguments()[0])
                    .Invoke(null, new[] { Empty(type.GetGenericArguments()[0]) });
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                return Array.CreateInstance(type.GetGenericArguments()[0], 0);
            }

            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
