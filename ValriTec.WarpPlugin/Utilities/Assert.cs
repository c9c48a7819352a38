using System;
using System.Collections.Generic;

namespace TelriRa.ValriTec.WarpPlugin.Utilities
{
    /// <summary>
    /// Connector Framework internal assert implementation
    /// </summary>
    public static class Assert
    {
        /// <summary>
        /// Asserts that the parameter is not equal to null.
        /// </summary>
        /// <param name="obj">Parameter, that will be asserted not to be null.</param>
        /// <typeparam name="T">Type, which used to specify, which parameter that were not initialized by the caller.</typeparam>
        public static void IsNotNull<T>(T obj)
        {
            // The value is boxed to object, so a value-type T never fails this check.
            IsNotNull($"Parameter of type {typeof(T).Name} must not be null.", new object[] { obj });
        }

        /// <summary>
        /// Asserts that the parameter are not equal to null.
        /// </summary>
        /// <param name="parameters">Parameter, that will be asserted not to be null.</param>
        public static void IsNotNull(params object[] parameters)
        {
            // Passes an empty message instead of the private overload's default text.
            IsNotNull(string.Empty, parameters);
        }

        /// <summary>
        /// Asserts that the parameter are not equal to null and displays the custom message in the exception.
        /// </summary>
        /// <param name="message">Custom message sent in the exception.</param>
        /// <param name="parameters">Parameter, that will be asserted not to be null.</param>
        private static void IsNotNull(string message = "Arguments are Asserted not to be null.", params object[] parameters)
        {
            // Every null argument adds one exception; with no nulls the method returns without
            // throwing.
            var exceptionList = new List<ArgumentException>();
            for (var i = 0; i < parameters.Length; i++)
            {
                if (parameters[i] == null)
                {
                    exceptionList.Add(new ArgumentException(message));
                }
            }

            var aggEx = new AggregateException(exceptionList);
            // Two or more nulls throw the aggregate; exactly one throws the plain
            // ArgumentException, so callers can catch that type directly.
            if (exceptionList.Count > 1)
            {
                throw aggEx;
            }
            else if (exceptionList.Count == 1)
            {
                // Throws the only inner exception.
                throw aggEx.InnerExceptions[0];
            }
        }
    }
}
