using System.Threading.Tasks;
using BoX2DeviceTypePlugin.Api.JsonModels;

namespace TelriRa.BoX2DeviceTypePlugin.JsonConfig
{
    /// <summary>
    /// Writes the JSON configuration of a BoX2 (its Ethernet port settings) to a folder that the user picks, usually on a USB stick.
    /// </summary>
    public interface IBoX2JsonConfigGeneratorService
    {
        BoX2JsonConfigModel GenerateJsonConfigModel(object portalObject);

        /// <summary>
        /// Failures are reported through a message box, not thrown.
        /// </summary>
        Task SerializeJsonConfigToFile(BoX2JsonConfigModel model, string destinationPath);

        /// <summary>
        /// Returns an empty string when the dialog is cancelled.
        /// </summary>
        string GetPathFromFolderDialog();

        /// <summary>
        /// The folder to write to, once the user has confirmed a system-root or non-removable choice; null when cancelled.
        /// </summary>
        string ProcessConfigPath(string path);
    }
}
