namespace TelriRa.AutomationPortal.Api.Builder
{
    using System;

    /// <summary>
    /// Exception that should be thrown when a builder/codegenerator cannot find a tool
    /// that is responsible to build/codegenerate
    /// </summary>
    public class ExternalToolNotFoundException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalToolNotFoundException"/> class
        /// </summary>
        /// <param name="message">
        /// A message that describes the problem.
        /// </param>
        public ExternalToolNotFoundException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalToolNotFoundException"/> class
        /// </summary>
        /// <param name="message">
        /// A message that describes the problem.
        /// </param>
        /// <param name="innerException">The inner exception.</param>
        public ExternalToolNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
