namespace TelriRa.AutomationPortal.Api.PackageEditor.ValidationRules
{
    // Rules named by [Validate(typeof(...))] on Device; nothing reads them yet.
    public class NotEmptyValidationRule
    {
    }

    /// <summary>
    /// A marker type only, with no members.
    /// </summary>
    public class VersionValidationRule
    {
    }
}
