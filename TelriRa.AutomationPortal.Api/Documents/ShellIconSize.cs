/*
 * The two sizes a shell icon for a file extension can be requested in.
 */
namespace TelriRa.AutomationPortal.Api.Documents
{
    public enum ShellIconSize
    {
        SmallIcon,
        LargeIcon
    }
}
