/*
 * Creates interface fakes on a remoting RealProxy. The transparent proxy sends every member call
 * to Invoke, which logs it and returns either the answer function's result or a default for the
 * return type. IRemotingTypeInfo lets the proxy also be cast to the extra interfaces passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Ix.Tests
{
    /// <summary>
    /// An interface fake (of <typeparamref name="T"/> and the other interfaces given): records each call as
    /// "Method arg0 arg1 ...", answers through the given function and otherwise returns default values (empty sequences).
    /// </summary>
    internal sealed class Fake<T> : RealProxy, IRemotingTypeInfo
    {
        private readonly Func<IMethodCallMessage, object> m_Answer;
        private readonly Type[] m_Also;

        /// <summary>
        /// Entries are "MethodName" plus a space and the space-joined arguments. A call with no
        /// arguments therefore leaves a trailing space.
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        public Fake(Func<IMethodCallMessage, object> answer = null, params Type[] also)
            : base(typeof(T))
        {
            m_Answer = answer;
            m_Also = also;
        }

        public T Object => (T)GetTransparentProxy();

        public string TypeName { get; set; }

        /// <summary>
        /// The remoting runtime asks this whenever the proxy is cast. It allows T, T's base
        /// interfaces and the extra types.
        /// </summary>
        public bool CanCastTo(Type fromType, object o)
        {
            return fromType.IsAssignableFrom(typeof(T)) || m_Also.Any(fromType.IsAssignableFrom);
        }

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            // Locked so that calls arriving on several threads can be recorded together.
            lock (Calls)
            {
                Calls.Add(call.MethodName + " " + string.Join(" ", call.Args));
            }

            // If the answer function returns null, the default is used as well, so an answer
            // cannot force null for a value or sequence type.
            var result = m_Answer?.Invoke(call) ?? Default(((MethodInfo)call.MethodBase).ReturnType);
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }

        private static object Default(Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                // IEnumerable<X> gets an empty X[]. Other sequence types, such as List<X>, fall
                // through and get null.
                return Array.CreateInstance(type.GetGenericArguments()[0], 0);
            }

            // Value types get their zero value; void and all reference types get null.
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }
}
