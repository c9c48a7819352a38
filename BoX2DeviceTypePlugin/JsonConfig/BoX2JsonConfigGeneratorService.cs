/*
 * Builds a JSON configuration model from a BoX2 portal object and writes it to a file named from a
 * fixed prefix plus the serial number. It also provides the folder selection and checks that come
 * before writing. The command calls GetPathFromFolderDialog, then ProcessConfigPath, then
 * GenerateJsonConfigModel and SerializeJsonConfigToFile. Write failures are shown through the
 * message box service rather than thrown. The folder checks also ask the user yes/no questions
 * through that service.
 */
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.BoX2DeviceTypePlugin.Api;
using BoX2DeviceTypePlugin.Api.JsonModels;
using TelriRa.BoX2DeviceTypePlugin.Brand.TelriRa;
using TelriRa.CommonSystemServices.IO;
using Cinch;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TelriRa.BoX2DeviceTypePlugin.JsonConfig
{
    [Export(typeof(IBoX2JsonConfigGeneratorService))]
    internal class BoX2JsonConfigGeneratorService : IBoX2JsonConfigGeneratorService
    {
        private const string JSON_FILE_PREFIX = "BoX2ConfigSet";
        private readonly IMessageBoxService m_MessageBoxService;
        private readonly IFileService m_FileService;

        [ImportingConstructor]
        public BoX2JsonConfigGeneratorService(IMessageBoxService messageBoxService, IFileService fileService)
        {
            m_MessageBoxService = messageBoxService;
            m_FileService = fileService;
        }

        public BoX2JsonConfigModel GenerateJsonConfigModel(object portalObject)
        {
            // A direct cast, so any object that is not a BoX2PortalObject throws
            // InvalidCastException.
            BoX2PortalObject boX2Object = (BoX2PortalObject)portalObject;

            // A null serial becomes empty, and SerializeJsonConfigToFile then leaves the serial
            // suffix out of the file name.
            string boX2SerialNumber = boX2Object.SerialNumber ?? string.Empty;

            var jsonConfigModel = new BoX2JsonConfigModel
            {
                CreationDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                Version = "1.0",
                SerialNumber = boX2SerialNumber,
                Commands = new List<BoX2JsonCommandModel>()
            };

            // Each port adds five commands in a fixed order: IP address, subnet mask, gateway, DNS
            // and assignment method. Two ports give ten commands, and no ports give an empty list.
            // Each key is the port name plus a setting, e.g. a port named P gives "P/IPAddress".
            foreach (EthernetPort ethernetPort in boX2Object.EthernetPorts)
            {
                jsonConfigModel.Commands.Add(new BoX2JsonCommandModel
                {
                    Enabled = true,
                    Command = $"{ethernetPort.PortName}/IPAddress",
                    Entry = new List<string>() { ethernetPort.IPAddress ?? string.Empty },
                    Comment = string.Empty
                });

                jsonConfigModel.Commands.Add(new BoX2JsonCommandModel
                {
                    Enabled = true,
                    Command = $"{ethernetPort.PortName}/SubNetMask",
                    Entry = new List<string>() { ethernetPort.SubnetMask ?? string.Empty },
                    Comment = string.Empty
                });

                jsonConfigModel.Commands.Add(new BoX2JsonCommandModel
                {
                    Enabled = true,
                    Command = $"{ethernetPort.PortName}/DefaultGateway",
                    Entry = new List<string>() { ethernetPort.DefaultGateway ?? string.Empty },
                    Comment = string.Empty
                });

                // The DNS entry always holds two items, with missing servers as empty strings so
                // primary and secondary keep their positions.
                jsonConfigModel.Commands.Add(new BoX2JsonCommandModel
                {
                    Enabled = true,
                    Command = $"{ethernetPort.PortName}/DNS",
                    Entry = new List<string>() { ethernetPort.Dns1 ?? string.Empty, ethernetPort.Dns2 ?? string.Empty },
                    Comment = string.Empty
                });

                // The boolean Dhcp flag becomes the text "DHCP" when true and "FIXED" otherwise.
                jsonConfigModel.Commands.Add(new BoX2JsonCommandModel
                {
                    Enabled = true,
                    Command = $"{ethernetPort.PortName}/IpAssignmentMethod",
                    Entry = new List<string>() { ethernetPort.Dhcp ? "DHCP" : "FIXED" },
                    Comment = string.Empty
                });
            }

            return jsonConfigModel;
        }

        public async Task SerializeJsonConfigToFile(BoX2JsonConfigModel model, string destinationPath)
        {
            // For example, serial 1234 gives "BoX2ConfigSet_1234.json", while a null or empty
            // serial gives "BoX2ConfigSet.json".
            string sNumber = !string.IsNullOrEmpty(model.SerialNumber) ? "_" + model.SerialNumber : "";
            string jsonFilePath = Path.Combine(destinationPath, JSON_FILE_PREFIX + sNumber + ".json");

            var json = JsonConvert.SerializeObject(model, Formatting.Indented);

            try
            {
                await m_FileService.WriteTextAsync(jsonFilePath, json);

                // check that the serialized json file exists and was written just now
                bool fileCreatedRecently = (DateTime.Now - m_FileService.GetLastWriteTime(jsonFilePath)) <= TimeSpan.FromSeconds(10);
                // An error is shown if the file is missing or its write time is more than 10
                // seconds before now.
                if (!m_FileService.Exists(jsonFilePath) || !fileCreatedRecently)
                {
                    m_MessageBoxService.ShowError(string.Format(PluginBrandTexts.ErrorCouldNotCreateFile, jsonFilePath));
                }
            }
            catch (Exception ex)
            {
                // Any exception from writing or checking is shown as its message, so the returned
                // task still completes normally.
                m_MessageBoxService.ShowError(ex.Message);
            }
        }

        public string GetPathFromFolderDialog()
        {
            // Preselects the root of the first removable drive, or nothing if no removable drive
            // is present.
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog
            {
                Description = PluginBrandTexts.SelectUsbDeviceText,
                RootFolder = System.Environment.SpecialFolder.MyComputer,
                ShowNewFolderButton = true,
                SelectedPath = DriveInfo.GetDrives().FirstOrDefault(x => x.DriveType == DriveType.Removable)?.Name ?? string.Empty
            };

            // Cancelling returns an empty string, which ProcessConfigPath turns into null.
            if (folderBrowserDialog.ShowDialog() != DialogResult.OK)
            {
                return string.Empty;
            }

            return folderBrowserDialog.SelectedPath;
        }
        public string ProcessConfigPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                // Null tells the caller to stop without writing.
                return null;
            }

            // Removable drives are matched by comparing the drive's Name with Path.GetPathRoot of
            // the chosen path.
            List<DriveInfo> removableDrives = DriveInfo.GetDrives().Where(x => x.DriveType == DriveType.Removable).ToList();
            // The path is not on a removable drive and is within sys root...
            if (path.Equals(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows)), StringComparison.OrdinalIgnoreCase))
            {
                // Ask user if os root should be used.
                if (m_MessageBoxService.ShowYesNo(string.Format(PluginBrandTexts.WarnSystemRootDriveSelected, path), CustomDialogIcons.Warning) != CustomDialogResults.Yes)
                {
                    // User canceled => return
                    return null;
                }
                // User accepted => use users documents folder instead
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else if (removableDrives.Any(x => x.Name == Path.GetPathRoot(path)))
            {
                // Path is on removable drive, no further checks needed
            }
            // The path is not on a removable drive and is NOT within sys root
            else
            {
                // Ask user path should be used anyway
                if (m_MessageBoxService.ShowYesNo(string.Format(PluginBrandTexts.WarnNotOnRemovableDevice, path), CustomDialogIcons.Warning) != CustomDialogResults.Yes)
                {
                    // User canceled => return null
                    return null;
                }
            }
            // Default case, path accepted
            return path;
        }
    }
}
