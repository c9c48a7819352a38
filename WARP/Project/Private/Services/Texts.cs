namespace TelriRa.AutomationPortal.Project.Private.Services
{
    /// <summary>
    /// Project sub-folders that a Save As copies, and the backstage stages that ask for a project name.
    /// </summary>
    internal static class Texts
    {
        /// <summary>
        /// Plain folder names without separators, ready to be combined with a project directory
        /// path.
        /// </summary>
        public const string SolutionFileSubdirectory = "Solutions";
        public const string GeneratedContentSubdirectory = "Generated";

        /// <summary>The backstage stage that saves an unnamed project (BackstageStageNames.SaveProject).</summary>
        public const string ProjectTabHeader = "SaveProject";

        /// <summary>The backstage stage that saves the project under a new name (BackstageStageNames.SaveProjectAs).</summary>
        public const string SaveAsTabHeader = "SaveProjectAs";
    }

    /// <summary>
    /// Assertion messages of the project services.
    /// </summary>
    internal static class Message
    {
        /// <summary>
        /// Plain English assertion texts; unlike the parser's messages, they are not fetched from
        /// ELRepository.
        /// </summary>
        public const string QA_Assertion_ObjectWithReferenceNull = "The object reference must not be null.";
        public const string QA_Assertion_ObjectWithReferenceAlreadyRegistered = "The object is already registered.";
        public const string QA_Assertion_ObjectWithReferenceNotRegistered = "The object is not registered.";
    }
}
