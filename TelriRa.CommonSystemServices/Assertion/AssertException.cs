using System;

namespace TelriRa.CommonSystemServices.Assertion
{
    /// <summary>
    /// Exception used by assert-methods.
    /// </summary>
    [Serializable]
    public class AssertException : System.Exception
	{
        /// <summary>
        /// Initializes a new instance of the AssertException class
        /// </summary>
        /// <param name="message">Message attached to inner exception</param>
        /// <param name="innerException">Optional inner exception used by AssertException</param>
        public AssertException(string message = null, Exception innerException = null) : base(message, innerException) { }
	}
}
