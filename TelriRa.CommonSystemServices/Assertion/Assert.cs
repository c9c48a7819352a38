using System;

namespace TelriRa.CommonSystemServices.Assertion
{
    /// <summary>
    /// Defines operative methods for verifying method arguments.
    /// Should be a replacement for if-null-throw-exceptions in method
    /// bodies.
    /// </summary>
    public static class Assert
    {
        /// <summary>
        /// These must be compile-time constants to serve as optional-parameter defaults. The text
        /// is compiled into each call site, so changing it means rebuilding the callers.
        /// </summary>
        const string NullValue = ExceptionAssertionMessages.ArgumentCannotBeNull;
        const string NotNullValue = "The value must be null";
        const string FalseValue = "The condition cannot be false";
        const string TrueValue = "The condition cannot be true";
        const string NullStringValue = ExceptionAssertionMessages.ArgumentCannotBeNullOrEmptyString;
        const string NullWhitespaceValue = "The value cannot be null or a whitespace string";
        const string IncorrectType = "The value is not of correct type";
        const string IncorrectCast = "The value cannot be cast to the preferred type";

        /// <summary>
        /// Verifies whether or not a given argument is not in a null state
        /// </summary>
        /// <typeparam name="T">Argument type</typeparam>
        /// <param name="value">Value in question</param>
        /// <param name="message">Optional message</param>
        /// <throws cref="AssertException">When value is null</throws>
        public static void IsNotNull<T>(T value, string message = NullValue) where T: class
        {
            // With only a class constraint, == on T compares references, so a type's own ==
            // overload is never called here.
            if (value == null)
            {
                // Every check except CastNotNull funnels through here, so catching AssertException
                // covers all of their failures.
                ThrowAssertException(message);
            }
        }

        /// <summary>
        /// Verifies whether or not a given argument is in a null state
        /// </summary>
        /// <typeparam name="T">Argument type</typeparam>
        /// <param name="value">Value in question</param>
        /// <param name="message">Optional message</param>
        /// <throws cref="AssertException">When value is not null</throws>
        public static void IsNull<T>(T value, string message = NotNullValue) where T : class
        {
            if (value != null)
            {
                ThrowAssertException(message);
            }
        }

        /// <summary>
        /// Verifies whether or not a given condition is true
        /// </summary>
        /// <param name="condition">Condition to be checked</param>
        /// <param name="message">Optional message</param>
        /// <throws cref="AssertException">When condition is false</throws>
        public static void IsTrue(bool condition, string message = FalseValue)
        {
            if (condition == false)
            {
                ThrowAssertException(message);
            }
        }

        /// <summary>
        /// Verifies whether or not a given condition is false
        /// </summary>
        /// <param name="condition">Condition to be checked</param>
        /// <param name="message">Optional message</param>
        /// <throws cref="AssertException">When condition is true</throws>
        public static void IsFalse(bool condition, string message = TrueValue)
        {
            if (condition == true)
            {
                ThrowAssertException(message);
            }
        }

        /// <summary>
        /// Verifies whether a given string is in a null or empty state
        /// </summary>
        /// <param name="value">String in question</param>
        /// <param name="message">Optional message</param>
        /// <throws cref="AssertException">When string is null or empty</throws>
        public static void IsNotNullOrEmpty(string value, string message = NullStringValue)
        {
            // Empty fails here, but a whitespace-only string such as "  " passes;
            // IsNotNullOrWhiteSpace rejects that too.
            if (string.IsNullOrEmpty(value))
            {
                ThrowAssertException(message);
            }
        }

        /// <summary>
        /// Verifies whether a given string is in a null or whitespace state
        /// </summary>
        /// <param name="value">String in question</param>
        /// <param name="message">Optional message</param>
        /// <throws cref="AssertException">When string is null or whitespace</throws>
        public static void IsNotNullOrWhiteSpace(string value, string message = NullWhitespaceValue)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                ThrowAssertException(message);
            }
        }

        /// <summary>
        /// Verifies whether a given value is of a known type
        /// </summary>
        /// <typeparam name="T">Expected type</typeparam>
        /// <param name="value">Value in question</param>
        /// <param name="message">Optional message</param>
        public static void IsType<T>(object value, string message = IncorrectType)
        {
            // A null value is never of type T, so null always fails, even when T is object or a
            // nullable type.
            if ((value is T) == false)
            {
                ThrowAssertException(message);
            }
        }

        /// <summary>
        /// Verifies whether a given value can be cast to an object, and returns the new persona of the object
        /// </summary>
        public static T CastNotNull<T>(object value, string message = IncorrectCast) where T: class
        {
            // Unlike the other checks, this throws ArgumentNullException and InvalidCastException,
            // not AssertException. Checking null first keeps null apart from the wrong-type case
            // below.
            if (value == null)
            {
                throw new ArgumentNullException(message);
            }

            // as yields null instead of throwing on a mismatch, which is why T is limited to
            // classes.
            T result = value as T;
            if (result == null)
            {
                throw new InvalidCastException("Casting operation is invalid. Source object is not type of " + typeof(T).FullName);
            }

            return result;
        }

        /// <summary>
        /// Simplest method of assert
        /// </summary>
        /// <param name="message">Message to be delivered to the exception message</param>
        /// <exception cref="AssertException">Throws always on this method</exception>
        /// <exception cref="ArgumentNullException">If they message is null</exception>
        /// <remarks>
        /// Exception is thrown directly, so users of this method can assume execution can
        /// never continue into a function where it is called.
        /// </remarks>
        public static void Fail(string message)
        {
            // Empty text is rejected as well, so every failure raised through Fail carries a
            // message.
            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentNullException(ExceptionAssertionMessages.ArgumentCannotBeNullOrEmptyString);
            }

            ThrowAssertException(message);
        }

        /// <summary>
        /// Helper method that reduces code duplicity in the assertion procedures
        /// </summary>
        /// <param name="message">Message attached to the thrown exception</param>
        private static void ThrowAssertException(string message)
        {
            // The compiler cannot see that this never returns, so callers that must return a value
            // still need a return or throw after calling it.
            throw new AssertException(message);
        }
    }
}
