/*
 * Holds the shell view model key, a string equal to its field name.
 */
namespace TelriRa.AutomationPortal
{
    public static class ViewModelLocatorConstants
    {
        public const string ShellViewModel = "ShellViewModel";
    }
}
