/*
 * Builds interface stubs on top of RealProxy: every call on the transparent proxy lands in Invoke,
 * which logs it and looks up an answer by method name alone. Answers are registered with On before
 * or during a test. Calls keeps the log in call order for assertions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;

namespace CoDeSys.Tests
{
    /// <summary>
    /// An in-process fake of an interface: records each call as "Method(arg,...)" and answers with the given function,
    /// else with an empty sequence, a completed task or the default value.
    /// </summary>
    internal sealed class Fake<T> : RealProxy where T : class
    {
        /// <summary>
        /// Keyed by name only, so overloads share one answer. Properties are keyed by accessor
        /// name, such as "get_Service".
        /// </summary>
        private readonly Dictionary<string, Func<object[], object>> answers = new Dictionary<string, Func<object[], object>>();

        public Fake() : base(typeof(T))
        {
        }

        public List<string> Calls { get; } = new List<string>();

        public T Object => (T)GetTransparentProxy();

        public Fake<T> On(string method, Func<object[], object> answer)
        {
            answers[method] = answer;
            return this;
        }

        /// <summary>
        /// The same object is returned on every call. A list handed out this way is therefore
        /// shared with the caller, and changes made through the proxy are visible to the test.
        /// </summary>
        public Fake<T> On(string method, object value) => On(method, args => value);

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            var method = (System.Reflection.MethodInfo)call.MethodBase;
            var args = call.Args;
            // Event subscriptions and property getters are left out, so assertions on Calls see
            // only method calls; setters are still logged.
            if (!method.Name.StartsWith("add_") && !method.Name.StartsWith("remove_") && !method.Name.StartsWith("get_"))
            {
                // Collections other than strings print as [..], and null or empty arguments print
                // as nothing, so AddGlobalVariable("GVL","x","INT","") logs as
                // AddGlobalVariable(GVL,x,INT,).
                Calls.Add($"{method.Name}({string.Join(",", args.Select(a => a is IEnumerable && !(a is string) ? "[..]" : a))})");
            }
            var result = answers.TryGetValue(method.Name, out var answer) ? answer(args) : Default(method.ReturnType);
            // The incoming args are passed back as the out arguments, so ref and out parameters
            // leave with the values they came in with.
            return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
        }

        private static object Default(Type type)
        {
            if (type == typeof(Task))
            {
                return Task.CompletedTask;
            }
            // && binds tighter than ||, so arrays match regardless of the generic test. For
            // IEnumerable<int> the result is an empty int[].
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>) || type.IsArray)
            {
                return Array.CreateInstance(type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0], 0);
            }
            // System.Void counts as a value type, hence the explicit check. Other reference types,
            // List<T> included, get null, because only IEnumerable<T> and arrays are matched
            // above.
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }
}
