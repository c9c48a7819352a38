using Microsoft.Practices.Prism.Modularity;



namespace TelriRa.AutomationPortal.Messages.Private.Services
{
    /// <summary>
    /// These are the fixed category names, compared and shown exactly as written, including case.
    /// </summary>
    internal class MessageCategoryNames
    {
        /// <summary>
        /// General category.
        /// </summary>
        public const string General = "General";

        /// <summary>
        /// CODESYS category.
        /// </summary>
        public const string Codesys = "CODESYS";

        /// <summary>
        /// iX category.
        /// </summary>
        public const string Ix = "iX";

        /// <summary>
        /// The design category.
        /// </summary>
        public const string Design = "Design";
    }
}
