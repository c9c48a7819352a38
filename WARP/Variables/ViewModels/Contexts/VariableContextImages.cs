namespace TelriRa.AutomationPortal.Variables.ViewModels.Contexts
{
    /// <summary>
    /// Image ids of the variable contexts that have no portal object of their own.
    /// </summary>
    internal static class ImagesIds
    {
        /// <summary>
        /// Image id used for struct contexts, which have no portal object whose image they could
        /// take.
        /// </summary>
        public const string StructIcon = "Struct";
    }

    /// <summary>
    /// Where variables are seen from: the project context holds the externally exposed variables.
    /// </summary>
    internal static class Exposure
    {
        internal enum ExposureKind
        {
            External,
        }
    }
}
