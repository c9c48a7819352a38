/*
 * Imports device description files into the CODESYS device repository and remembers, for each
 * device name, the identification that import produced. Import takes a single file or a directory
 * of .xml files. Each file's DeviceIdentification is first read straight from its XML, so a device
 * already in the repository is only cached. Otherwise a converter is tried, and either its
 * converted descriptions or the raw file are imported through the repository.
 * m_ImportedDescriptions lets repeated calls skip finished paths, and GetDeviceVersion scans the
 * repository for the highest version matching a device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml;
using TelriRa.CoDeSysPlugin.Contract;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.DeviceObject;

namespace TelriRa.CoDeSysPlugin.Services
{
    [Export(typeof(ICodesysDevicesService))]
    internal class CodesysDevicesService : ICodesysDevicesService
    {
        private readonly ILogService m_LogService;

        /// <summary>
        /// Resolved from the component manager on every access rather than stored, so each use asks
        /// for the current system instance.
        /// </summary>
        private IDeviceRepository DeviceRepository => ComponentManager.Singleton.InstanceFactory.GetSystemInstance<IDeviceRepository>();

        /// <summary>
        /// Maps the repository's display name of a device to its identification; it is filled by
        /// every successful import or repository hit, and a later entry for the same name
        /// overwrites the earlier one.
        /// </summary>
        private readonly Dictionary<string, IDeviceIdentification>  m_DeviceIdentificationCache = new Dictionary<string, IDeviceIdentification>();
        /// <summary>
        /// Holds paths whose import finished without error, and ImportFile returns early for these;
        /// paths resolved only through the repository lookup are not added here.
        /// </summary>
        private readonly List<string> m_ImportedDescriptions = new List<string>();

        [ImportingConstructor]
        public CodesysDevicesService(ILogService logService)
        {
            m_LogService = logService;
        }

        public void Import(string path)
        {
            // A directory is imported file by file; anything else is treated as a single file that
            // must exist, or ImportFile throws FileNotFoundException.
            if (Directory.Exists(path))
            {
                ImportDirectory(path);
                return;
            }

            ImportFile(path);
        }

        public IDeviceIdentification GetDeviceIdentification(string deviceName)
        {
            // Returns null for names never cached; the lookup is exact and case-sensitive under
            // the dictionary's default comparer.
            if(!m_DeviceIdentificationCache.TryGetValue(deviceName, out var deviceIdentification))
                return null;

            return deviceIdentification;
        }

        public void ClearCache()
        {
            // Only the imported-path list is emptied, so later imports of the same paths run again
            // while identifications already cached stay available.
            m_ImportedDescriptions.Clear();
        }

        /// <summary>
        /// Gets the version of the device
        /// </summary>
        /// <param name="deviceType">The device type</param>
        /// <param name="deviceId">The device Id</param>
        /// <param name="specificVersion">(Optional) Specific version if it should exist</param>
        /// <returns>The version of the device</returns>
        public string GetDeviceVersion(int deviceType, string deviceId, string specificVersion = null)
        {
            // Empty means no match yet; it is also the result when no repository device has this
            // Id and Type.
            var targetDescriptionVersion = string.Empty;
            foreach (IDeviceDescription description in DeviceRepository.GetAllDevices())
            {
                if (description.DeviceIdentification.Id != deviceId ||
                    description.DeviceIdentification.Type != deviceType)
                    continue;

                // An exact requested version returns at once; otherwise the loop keeps the highest
                // version seen.
                if (!string.IsNullOrEmpty(specificVersion) &&
                    string.Equals(description.DeviceIdentification.Version, specificVersion))
                    return specificVersion;

                if (string.IsNullOrEmpty(targetDescriptionVersion) ||
                    new Version(description.DeviceIdentification.Version) > new Version(targetDescriptionVersion))
                {
                    targetDescriptionVersion = description.DeviceIdentification.Version;
                }
            }

            return targetDescriptionVersion;
        }

        private void ImportDirectory(string path)
        {
           // Only files directly in the directory are listed, and EndsWith is case-sensitive, so a
           // name ending in .XML is not imported.
           foreach (var fileName in Directory.EnumerateFiles(path).Where(fileName => fileName.EndsWith(".xml")))
           {
               ImportFile(fileName);
           }
        }

        private void ImportFile(string path)
        {
            // Paths already imported successfully are skipped without touching the file system.
            if (m_ImportedDescriptions.Contains(path))
                return;

            if (!File.Exists(path))
                throw new FileNotFoundException($"Could not import device because the file was not found: {path}");

            // Null when the XML cannot be parsed or has no Device/DeviceIdentification element, in
            // which case the full import below runs.
            var identification = GetIdentificationFromFile(path);

            // If we can determine if it is already in the repository from the actual file we avoid the file stream handling of CodeSys
            // This is important for licensing purposes, since fetching details from the file will open and hold onto a file stream.
            if (identification != null)
            {
                var description = DeviceRepository.GetDevice(identification);
                if (description?.DeviceInfo != null)
                {
                    // Cached under the repository's name for the device, not the file name, and
                    // the path is not recorded as imported.
                    m_DeviceIdentificationCache[description.DeviceInfo.Name] = identification;
                    return;
                }
            }

            ImportFromFile(path);
        }

        private void ImportFromFile(string path)
        {
            m_LogService.LogUser($"Importing file: {path}...", LogLevel.Info);

            IDeviceDescriptionConverter4 deviceDescriptionConverter = null;
            try
            {
                // A converter with at least one description means the file must be converted
                // first; null means the repository reads the file itself.
                deviceDescriptionConverter = GetConverter(path);
                if (deviceDescriptionConverter == null)
                {
                    ImportDevice(path);
                }
                else
                {
                    ImportConvertedDevice(path, deviceDescriptionConverter);
                }

                // Recorded only after the import succeeded, so a failed path is tried again by a
                // later call.
                m_ImportedDescriptions.Add(path);
            }
            catch (Exception exception)
            {
                // Import errors are logged to the user and swallowed, so a directory import goes
                // on with its next file.
                m_LogService.LogUser($"Error while importing device description file: {path}. {exception.Message}", LogLevel.Error);
            }
            finally
            {
                // GetConverter already cleaned up and returned null when there were no
                // descriptions, so this only runs for a converter that was used.
                deviceDescriptionConverter?.CleanUp();
            }
        }

        private void ImportConvertedDevice(string path, IDeviceDescriptionConverter deviceDescriptionConverter)
        {
            // Each converted description is handled on its own: one already in the repository is
            // only cached, and the rest are imported from the stream together with the original
            // path.
            for (int i = 0; i < deviceDescriptionConverter.DeviceDescriptionCount; i++)
            {
                using var memoryStream = new MemoryStream();
                deviceDescriptionConverter.GetDeviceDescription(i, memoryStream);
                
                var identification = GetDeviceIdentificationFromStream(memoryStream);
                if (identification != null)
                {
                    var description = DeviceRepository.GetDevice(identification);
                    if (description?.DeviceInfo != null)
                    {
                        m_DeviceIdentificationCache[description.DeviceInfo.Name] = identification;
                        continue;
                    }
                }

                // Reading the identification moved the stream position, so it is rewound before
                // the repository reads the description.
                memoryStream.Position = 0;
                ImportDevice(path, memoryStream);
            }
        }

        /// <param name="memoryStream">Only used when parameter path points to a gsd/gsdx/gsdml file</param>
        private void ImportDevice(string path, MemoryStream memoryStream = null)
        {
            // The repository import is tried twice; a missing device name after the import counts
            // as failure, and a second miss throws, which ImportFromFile logs.
            var (identification, deviceName) = TryImportDevice(path, memoryStream);
            if (string.IsNullOrEmpty(deviceName))
            {
                (identification, deviceName) = TryImportDevice(path, memoryStream);
                if (string.IsNullOrEmpty(deviceName))
                {
                    throw new InvalidDataException(string.Format(Texts.DeviceImportFailedOnRetryErrorMessageFormat, path, 2));
                }
            }

            m_DeviceIdentificationCache[deviceName] = identification;
        }

        /// <param name="memoryStream">Only used when parameter path points to a gsd/gsdx/gsdml file</param>
        private (IDeviceIdentification, string) TryImportDevice(string path, MemoryStream memoryStream = null)
        {
            // A stream comes from a converter; without one the repository reads the file at path
            // directly.
            var identification = memoryStream == null
                ? DeviceRepository.ImportDevice(path, null)
                : DeviceRepository.ImportDevice(memoryStream, null, path);
            // Null when the repository cannot resolve the returned identification or the device
            // carries no info, which ImportDevice treats as a failed attempt.
            var name = DeviceRepository.GetDevice(identification)?.DeviceInfo?.Name;

            return (identification, name);
        }

        private static IDeviceDescriptionConverter4 GetConverter(string path)
        {
            // Creates the converter component by its class id and lets it read the file; a false
            // result from Import throws.
            var deviceDescriptionConverter = ComponentManager.Singleton.CreateInstance<IDeviceDescriptionConverter4>(new Guid("{c4afd144-43da-4046-8c57-edd48e9be8ed}"));
            using (var stream = File.OpenRead(path))
            {
                if (!deviceDescriptionConverter.Import(stream, path))
                    throw new InvalidDataException($"Device import failed: \"{path}\". Imported file could not be converted to a device description file.");
            }

            // No descriptions means the file needs no conversion; the converter is cleaned up here
            // because the caller then holds null and cannot do it.
            if (deviceDescriptionConverter.DeviceDescriptionCount == 0)
            {
                deviceDescriptionConverter.CleanUp();
                return null;
            }

            return deviceDescriptionConverter;
        }

        private IDeviceIdentification GetIdentificationFromFile(string path)
        {
            // Returns the children of the first node with the given name, or null when the list is
            // null or lacks that node, so calls can be chained.
            XmlNodeList FindNodes(XmlNodeList nodes, string nodeName)
            {
                return nodes?.OfType<XmlNode>()
                    .FirstOrDefault(x => x.Name == nodeName)?
                    .ChildNodes;
            }

            XmlNode FindNode(IEnumerable<XmlNode> nodes, string nodeName)
            {
                return nodes.FirstOrDefault(x => x.Name == nodeName);
            }

            try
            {
                var xmlDocument = new XmlDocument();
                xmlDocument.Load(path);

                // Expects root element, then Device, then DeviceIdentification; only the first
                // Device and first DeviceIdentification are examined.
                var deviceIdentificationNodes = FindNodes(FindNodes(xmlDocument.DocumentElement?.ChildNodes, "Device"), "DeviceIdentification");
                if (deviceIdentificationNodes == null)
                    return null;

                var nodes = deviceIdentificationNodes.OfType<XmlNode>().ToList();
                // Convert.ToInt32 turns a missing Type into 0 and throws on non-numeric text;
                // that, like a load or XML error, ends in the catch below with a null result.
                return DeviceRepository.CreateDeviceIdentification(Convert.ToInt32(FindNode(nodes, "Type")?.InnerText), FindNode(nodes, "Id")?.InnerText, FindNode(nodes, "Version")?.InnerText);
            }
            catch (Exception)
            {
                m_LogService.LogUser($"Error while parsing device description file: {path}.", LogLevel.Error);
            }

            return null;
        }

        private IDeviceIdentification GetDeviceIdentificationFromStream(Stream memoryStream)
        {
            // Reads from the start whatever position the writer left.
            memoryStream.Position = 0;
            var id = string.Empty;
            var deviceType = 0;
            var version  = string.Empty;
            using (var reader = XmlReader.Create(memoryStream))
            {
                reader.MoveToContent();
                // Scans forward for the first DeviceIdentification element anywhere in the
                // document; only that one is used, because the loop returns after it.
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element || reader.Name != "DeviceIdentification")
                        continue;

                    var subReader = reader.ReadSubtree();

                    // Moves the subtree reader onto the DeviceIdentification element itself before
                    // its children are walked.
                    subReader.Read();
                    while (!subReader.EOF)
                    {
                        if (subReader.NodeType != XmlNodeType.Element)
                        {
                            subReader.Read();
                            continue;
                        }
                        
                        // ReadInnerXml advances past the element it reads, so those cases need no
                        // extra Read; every other element is stepped over with Read so the loop
                        // always progresses.
                        switch (subReader.Name)
                        {
                            case "Id":
                                id = subReader.ReadInnerXml();
                                break;
                            case "Type":
                                // A non-numeric Type leaves deviceType at 0, which the check below
                                // treats as missing.
                                int.TryParse(subReader.ReadInnerXml(), out deviceType);
                                break;
                            case "Version":
                                version = subReader.ReadInnerXml();
                                break;
                            default:
                                subReader.Read();
                                break;
                        }
                    }

                    // Without an Id or with a Type of 0 or below the result is null, so the caller
                    // imports the description instead of only caching it.
                    if (string.IsNullOrEmpty(id) || deviceType <= 0)
                        return null;

                    return DeviceRepository.CreateDeviceIdentification(deviceType, id, version);
                }
            }

            // Reached when the stream has no DeviceIdentification element.
            return null;
        }
    }
}
