namespace TelriRa.AutomationPortal.Api.Builder
{
    using System;

    /// <summary>
    /// Exception that is to be thrown when there was a problem when building a
    /// <see cref="SolutionPart"/>
    /// </summary>
    public class BuildPartException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BuildPartException"/> class
        /// </summary>
        /// <param name="message">
        /// A message that describes the problem.
        /// </param>
        public BuildPartException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BuildPartException"/> class
        /// </summary>
        /// <param name="message">
        /// A message that describes the problem.
        /// </param>
        /// <param name="innerException">The inner exception.</param>
        public BuildPartException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
