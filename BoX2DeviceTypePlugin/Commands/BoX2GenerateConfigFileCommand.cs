/*
 * Lets the user pick a folder, checks it, then builds a JSON configuration model from the context
 * object and writes it into that folder. The folder is chosen and checked before any model is
 * built. A null or empty path at that point ends the command without building the model or writing
 * a file.
 */
using System;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Script;
using TelriRa.BoX2DeviceTypePlugin.JsonConfig;
using Microsoft.Practices.ServiceLocation;

namespace TelriRa.BoX2DeviceTypePlugin.Commands
{
    [Serializable]
    public class BoX2GenerateConfigFileCommand : Command
    {
        private readonly IBoX2JsonConfigGeneratorService m_BoX2JsonConfigGeneratorService;

        /// <summary>
        /// Resolves the generator service through the global service locator, so the locator must
        /// be set up before this constructor runs.
        /// </summary>
        public BoX2GenerateConfigFileCommand()
            : this(ServiceLocator.Current.GetInstance<IBoX2JsonConfigGeneratorService>())
        {
        }

        public BoX2GenerateConfigFileCommand(IBoX2JsonConfigGeneratorService boX2JsonConfigGeneratorService)
        {
            m_BoX2JsonConfigGeneratorService = boX2JsonConfigGeneratorService;
        }

        public override void Execute(IPortalObject context)
        {
            string folderPath = m_BoX2JsonConfigGeneratorService.GetPathFromFolderDialog();
            // ProcessConfigPath returns null if the dialog was cancelled or the user declines a
            // warning.
            folderPath = m_BoX2JsonConfigGeneratorService.ProcessConfigPath(folderPath);

            if (string.IsNullOrEmpty(folderPath))
            {
                return;
            }

            var session = m_BoX2JsonConfigGeneratorService.GenerateJsonConfigModel(context);

            m_BoX2JsonConfigGeneratorService.SerializeJsonConfigToFile(session, folderPath);
        }
    }
}
