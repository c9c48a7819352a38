/*
 * Builds a device identifier of the form name|version from a device XML file. Provide reads the
 * root element's Name and Version children. When Version is missing, it follows the Include
 * element's path attribute, resolved against the device file's folder, and reads the version from
 * that second file while keeping the first file's name. Read failures are printed in red through
 * the console service and end as an empty result, so callers only ever see a string.
 */
using System;
using System.IO;
using System.Xml.Linq;
using TelriRa.CommonSystemServices.IO;
using TelriRa.PackageBuilder.IO;

namespace TelriRa.PackageBuilder.Devices
{
    internal class DeviceIdProvider
    {
        private readonly IFileService m_FileService;
        private readonly IFancyConsoleService m_FancyConsole;

        public DeviceIdProvider(IFileService fileService, IFancyConsoleService fancyConsole)
        {
            m_FileService = fileService;
            m_FancyConsole = fancyConsole;
        }

        public string Provide(string deviceFilePath)
        {
            // GetXDocument returns null on failure, and the null-conditional chain turns that into
            // a null name and version.
            XElement device = GetXDocument(deviceFilePath)?.Root;
            string name = device?.Element("Name")?.Value;
            string version = device?.Element("Version")?.Value;
            if (!string.IsNullOrEmpty(version))
            {
                return FormatDeviceId(name, version);
            }

            // Device query for inherited device id
            string includePath = device?.Element("Include")?.Attribute("path")?.Value;
            if (string.IsNullOrWhiteSpace(includePath))
            {
                return string.Empty;
            }

            // A relative include path resolves beside the device file; an absolute includePath
            // makes Path.Combine ignore the directory part.
            var inheritedDeviceFilePath = Path.Combine(Path.GetDirectoryName(deviceFilePath) ?? string.Empty, includePath);
            // Include is looked up at document level, so the inherited file's root element must
            // itself be named Include and hold a Version child.
            version = GetXDocument(inheritedDeviceFilePath)?.Element("Include")?.Element("Version")?.Value;

            return FormatDeviceId(name, version);
        }

        private XDocument GetXDocument(string filePath)
        {
            try
            {
                return m_FileService.GetXDocument(filePath);
            }
            catch (Exception e)
            {
                m_FancyConsole.WriteLine("Error reading " + filePath + "." + Environment.NewLine + e.Message, ConsoleColor.Red);
                return null;
            }
        }

        private static string FormatDeviceId(string name, string version)
        {
            // Both parts are required. Name Pump with version 2.0 gives Pump|2.0, while a blank
            // name gives an empty string even when a version is present.
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrEmpty(version))
            {
                return string.Empty;
            }

            return $"{name}|{version}";
        }
    }
}
