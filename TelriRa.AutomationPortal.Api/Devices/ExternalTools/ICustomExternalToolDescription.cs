/*
 * An editable name, path and argument string that describe a user-defined external tool.
 */
namespace TelriRa.AutomationPortal.Api.Devices.ExternalTools
{
    public interface ICustomExternalToolDescription
    {
        string Name { get; set; }

        string Path { get; set; }

        string Args { get; set; }
    }
}
