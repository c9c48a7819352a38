namespace Neo.ApplicationFramework.AutomationExtensions.Automation
{
    /// <summary>
    /// Level of a <see cref="LogMessage"/> that iX sends to the portal; sent by name.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Members travel by name, so renaming one changes what the portal receives. Reordering
        /// does not.
        /// </summary>
        Debug,
        Information,
        Warning,
        Error
    }
}
