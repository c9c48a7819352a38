namespace TelriRa.AutomationPortal.Data.Private
{
    /// <summary>
    /// Example: prefix "P_" and value "Motor" give "P_Motor".
    /// </summary>
    internal static class SolutionPropertyConstants
    {
        /// <summary>
        /// A prefixed solution property value: {0} the project's object name prefix, {1} the value.
        /// </summary>
        public const string ReferencesPrefix = "{0}{1}";
    }
}
