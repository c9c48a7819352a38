namespace TelriRa.CommonSystemServices.Assertion
{
    /// <summary>
    /// Shared messages used by assertion failures
    /// </summary>
    internal static class ExceptionAssertionMessages
    {
        /// <summary>
        /// Used as Assert's parameter defaults, so this text is compiled into callers.
        /// </summary>
        public const string ArgumentCannotBeNull = "The value cannot be null";
        public const string ArgumentCannotBeNullOrEmptyString = "The value cannot be null or a empty string";
    }
}
