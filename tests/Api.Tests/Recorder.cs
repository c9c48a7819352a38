/*
 * Builds a fake of any interface through RealProxy. Calls go to Object, the transparent proxy, and
 * each one lands in Invoke, which logs it and returns a default value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Api.Tests
{
    /// <summary>
    /// An interface fake that records each call as "Method arg0 arg1 ..." and returns default values.
    /// </summary>
    internal class Recorder<T> : RealProxy
    {
        public readonly List<string> Calls = new List<string>();

        public Recorder() : base(typeof(T))
        {
        }

        public T Object => (T)GetTransparentProxy();

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            // Arguments are joined with spaces and not quoted, so a null argument leaves an empty
            // gap.
            Calls.Add(call.MethodName + " " + string.Join(" ", call.Args));
            var type = ((MethodInfo)call.MethodBase).ReturnType;
            // Value types get their default (0, false), while reference types and void get null.
            var result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            // The message carries no out arguments.
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
