namespace TelriRa.AutomationPortal.Builder
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Api.Builder;
    using TelriRa.CommonSystemServices.Assertion;

    /// <summary>
    /// An exception thrown when building fails.
    /// </summary>
    public class BuildException : Exception
    {
        /// <summary>
        /// A collection of inner exceptions.
        /// </summary>
        private readonly IEnumerable<Exception> partExceptions;

        /// <summary>
        /// Initializes a new instance of the <see cref="BuildException"/> class.
        /// </summary>
        /// <param name="partExceptions">A collection of inner exceptions.</param>
        public BuildException(IEnumerable<BuildPartException> partExceptions)
        {
            Assert.IsNotNull(partExceptions, nameof(partExceptions));
            // A build failure must carry at least one part exception. Note that a lazy query is
            // enumerated here and again by ToArray.
            Assert.IsTrue(partExceptions.Any(), $"Do not throw this exception without a part exception.");
            // Copying into an array fixes the set at construction, so later changes to the
            // caller's collection are not seen through PartExceptions.
            this.partExceptions = partExceptions.ToArray();
        }

        /// <summary>
        /// Gets the collection of part exceptions.
        /// </summary>
        public IEnumerable<Exception> PartExceptions => partExceptions;
    }
}
