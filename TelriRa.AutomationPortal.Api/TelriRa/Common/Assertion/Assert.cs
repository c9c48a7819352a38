using System;

namespace TelriRa.Common.Assertion
{
    internal sealed class Assert
    {
        /// <summary>
        /// Assert method that checks if the target object is null and throws an argument exception if it is not null.
        /// </summary>
        /// <param name="target">The target object.</param>
        /// <param name="message">The message that shall be a part of the argument exception.</param>
        internal static void IsNull(object target, string message)
        {
            if (target != null)
            {
                // The target object shall be null
                // If we are here it is not so we need to throw an exception.

                throw new ArgumentException(message);
            }
        }

        /// <summary>
        /// Assert method checks that a target object is not null.
        /// </summary>
        /// <param name="target">Target object to assert.</param>
        internal static void IsNotNull(object target)
        {
            if (target == null)
            {
                // The target object must not be null.
                // If we are here it is so we are here we need to throw an exception.

                throw new ArgumentNullException();
            }
        }

        /// <summary>
        /// Assert method that checks that the passed reason isn't empty or whitespace.
        /// </summary>
        /// <param name="reason">Reason string to check.</param>
        internal static void IsNotNullOrWhiteSpace(string reason)
        {
            // Text that is only whitespace counts as empty after Trim, so "   " throws
            // ArgumentException.
            if (string.IsNullOrEmpty(reason.Trim()))
            {
                throw new ArgumentException();
            }
        }
    }
}
