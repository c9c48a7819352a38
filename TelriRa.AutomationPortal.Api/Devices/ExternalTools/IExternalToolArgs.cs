/*
 * Carries an array of argument strings for setting up external tools.
 */
namespace TelriRa.AutomationPortal.Api.Devices.ExternalTools
{
    public interface IExternalToolArgs
    {
        string[] Args { get; }
    }
}
