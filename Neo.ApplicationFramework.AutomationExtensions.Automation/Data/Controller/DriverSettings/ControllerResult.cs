namespace Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Controller.DriverSettings
{
    /// <summary>
    /// What iX did with a controller that the portal asked for; sent by name.
    /// </summary>
    public enum ControllerResult
    {
        /// <summary>
        /// Members travel by name, so renaming one changes what the portal receives. Reordering
        /// does not.
        /// </summary>
        Success,
        DriverNotFound,
        TerminalNotFound
    }
}
