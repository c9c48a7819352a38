/*
 * Defines a single public string constant that names a process.
 */
namespace TelriRa.BcsToolsDeviceTypePlugin
{
    public class BcsToolsConstants
    {
        public const string ProcessName = "MT8500";
    }
}
