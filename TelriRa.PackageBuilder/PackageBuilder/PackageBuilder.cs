/*
 * Builds a package archive from device files and an installer. The constructor copies setup
 * template files into a new random folder under the system temp directory.
 * BuildPackageFromDirectory copies device and plugin files into that folder, records device ids
 * and stamps disclaimers. It then calls Build, which patches the template, runs build.bat, signs
 * the resulting msi and zips it with the serialized package info. After zipping, the temp folder
 * is deleted, so one instance serves one build. SetPackageProductCode then unpacks the archive
 * beside itself, writes each msi part's product code into the package info and re-zips it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TelriRa.CommonSystemServices.IO;
using TelriRa.CommonSystemServices.Registry;
using TelriRa.PackageBuilder.Common;
using TelriRa.PackageBuilder.Devices;
using TelriRa.PackageBuilder.IO;
using TelriRa.PackageBuilder.Package;
using TelriRa.PackageBuilder.PackageModel;
using TelriRa.PackageBuilder.Serialization;
using TelriRa.PackageBuilder.Texts;

namespace TelriRa.PackageBuilder.PackageBuilder
{
    internal class PackageBuilder : IPackageBuilder
    {
        private readonly IDirectoryService m_DirectoryService;
        private readonly IFileService m_FileService;
        private readonly IProcessService m_ProcessService;
        private readonly IExtraTypesImportingSerializationService m_SerializationService;
        private readonly IInstalledSoftwareService m_InstalledSoftwareService;
        private readonly IFancyConsoleService m_ConsoleService;
        private readonly ISignService m_SigningService;

        /// <summary>
        /// Layout of the per-instance temp folder: Builder holds the template copy with Devices,
        /// Plugins and PackageSetupTemplate beneath it, and Intermediate sits beside Builder to
        /// collect what goes into the zip.
        /// </summary>
        private readonly string m_BuilderDir;
        private readonly string m_DevicesDir;
        private readonly string m_PluginsDir;
        private readonly string m_PackageSetupTemplateDir;
        private readonly string m_PackageSetupTemplateOutputDir;
        private readonly string m_IntermediatePackageOutputDir;

        private const string WixSoftwareName = "wix toolset";
        private const string MsiFileName = "PackageSetup.msi";
        /// <summary>
        /// Set by both public build methods and read when naming the zip in
        /// CreateAndCopyPackageAsync.
        /// </summary>
        private string m_PackageFileExtension;

        public PackageBuilder(IDirectoryService directoryService, IFileService fileService, IProcessService processService,
            IExtraTypesImportingSerializationService serializationService, IFancyConsoleService consoleService,
            IInstalledSoftwareService installedSoftwareService, ISignService signingService)
        {
            // Setup Dependencies
            m_DirectoryService = directoryService;
            m_FileService = fileService;
            m_ProcessService = processService;
            m_SerializationService = serializationService;
            m_ConsoleService = consoleService;
            m_InstalledSoftwareService = installedSoftwareService;
            m_SigningService = signingService;

            // The random file name gives each builder its own folder, so separate builders never
            // patch the same template copy.
            string tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            m_BuilderDir = Path.Combine(tempDir, "Builder");
            m_DevicesDir = Path.Combine(m_BuilderDir, "Devices");
            m_PluginsDir = Path.Combine(m_BuilderDir, "Plugins");
            m_PackageSetupTemplateDir = Path.Combine(m_BuilderDir, "PackageSetupTemplate");
            // The template's build output folder. Build signs the msi here and
            // CreateAndCopyPackageAsync copies it from the same place, so the zip holds the signed
            // file.
            m_PackageSetupTemplateOutputDir = Path.Combine(m_PackageSetupTemplateDir, "bin", "Debug");
            m_IntermediatePackageOutputDir = Path.Combine(tempDir, "Intermediate");

            // Copy package setup template files to builder directory
            var currentDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); // Without file:\ part
            // The PackageSetup folder must sit next to the executing assembly; its contents become
            // the Builder folder that later steps patch in place.
            m_DirectoryService.Copy(Path.Combine(currentDir ?? "", "PackageSetup"), m_BuilderDir);
        }

        public async Task<string> BuildPackageFromDirectory(string sourceDir, string pluginSourceDir, string packageOutputDir, string packageInfoFile,
            string packageFileExtension, string disclaimerContent, string wixToolPath = "")
        {
            m_PackageFileExtension = packageFileExtension;
            // FilePath is set after deserializing because it comes from the argument, not from the
            // file's contents.
            var package = m_SerializationService.Deserialize<PortalPackage>(packageInfoFile);
            package.FilePath = packageInfoFile;

            // Copy the files that needs to be packaged to the builder directory
            var deviceFileDir = Path.Combine(m_DevicesDir, m_FileService.GetRelativePath(sourceDir, Path.GetDirectoryName(packageInfoFile)));
            // deviceFileDir is Devices joined with the path GetRelativePath returns for the info
            // file's folder against sourceDir, and the whole folder of the info file is copied
            // there.
            Directory.CreateDirectory(deviceFileDir);
            m_DirectoryService.Copy(Path.GetDirectoryName(packageInfoFile), deviceFileDir);

            // If the plugin flag is set the plugin directory is copied to the builder directory as well.
            if (!string.IsNullOrWhiteSpace(pluginSourceDir))
            {
                m_DirectoryService.Copy(pluginSourceDir, m_PluginsDir);
            }

            // Ids are added before Build serializes the package info, and disclaimers are stamped
            // before build.bat runs over the builder folder.
            AddDeviceIdsToPackage(deviceFileDir, package);
            AddDisclaimerToFiles(disclaimerContent, deviceFileDir);

            string packageFilePath = await Build(package, packageFileExtension, packageOutputDir, wixToolPath).ConfigureAwait(false);
            // Build returns null only when no WiX path was given and no installed WiX Toolset is
            // found; product codes are then skipped.
            if (packageFilePath == null)
            {
                return null;
            }

            // Runs after the zip exists because product codes are read from the msi inside the
            // finished archive.
            await SetPackageProductCode(packageFilePath).ConfigureAwait(false);
            return packageFilePath;
        }

        /// <summary>
        /// Can also be called directly with a prepared package, which skips the device copy, device
        /// ids, disclaimers and product code steps.
        /// </summary>
        public async Task<string> Build(PortalPackage package, string packageFileExtension, string packageOutputDir, string wixToolPath = null)
        {
            m_PackageFileExtension = packageFileExtension;

            // An explicit wixToolPath skips the installed-software check; only an empty path
            // requires an installed WiX Toolset.
            if (string.IsNullOrEmpty(wixToolPath) && !m_InstalledSoftwareService.IsSoftwareInstalled(WixSoftwareName))
            {
                m_ConsoleService.WriteErrorLine("Could not find any installed instance of WiX Toolset. " +
                                                "Please clone wix-repo or download it from http://wixtoolset.org and install it on your computer.");
                return null;
            }

            // Both setters rewrite template files in the builder folder and must run before
            // BuildInstaller compiles those files.
            SetProjectSetupId(package);
            SetMinimumWarpVersion(package);

            // PackageParts in the packageInfo is used to keep track of all subpackages and their version.
            // If no part is specified in the package then the default installer (*.msi) is used.
            if (!package.Parts.Any())
            {
                package.Parts.Add(new MsiPackagePart { MsiFileName = MsiFileName });
            }

            // Blocks until build.bat exits, so the msi exists before signing starts.
            BuildInstaller(wixToolPath);

            // The signing result is only printed; a failed signature does not stop the package
            // from being zipped and returned.
            SignInstaller(wixToolPath, Path.Combine(m_PackageSetupTemplateDir, "bin", "Debug", MsiFileName));

            return await CreateAndCopyPackageAsync(package, packageOutputDir).ConfigureAwait(false);
        }

        private void SetProjectSetupId(PortalPackage package)
        {
            // Set package version of the setup project
            var packageInfoFilePath = Path.Combine(m_BuilderDir, "PackageInfo.wxi");
            string content = File.ReadAllText(packageInfoFilePath);
            content = content.Replace("1.0.0.42", package.Version);

            // Set packageId of the setup project
            var upgradeCodeRegex = new Regex("(?<=UpgradeCodeSetup=\"{)(.*)(?=})");
            // The lookbehind and lookahead keep UpgradeCodeSetup="{ and } in place and replace
            // only what lies between them. For example, {abc-1} with Id 9f-2a becomes {9F-2A}. The
            // greedy group runs to the last } on that line.
            File.WriteAllText(packageInfoFilePath, upgradeCodeRegex.Replace(content, package.Id.ToUpper(CultureInfo.InvariantCulture)));
        }

        private void SetMinimumWarpVersion(PortalPackage package)
        {
            // Without a minimum version, the template's MinVersion stays as written.
            if (string.IsNullOrEmpty(package.MinimumWarpVersion))
            {
                return;
            }

            var packageFilePath = Path.Combine(m_BuilderDir, "PackageSetupTemplate", "PackageSetup.wxs");
            var content = File.ReadAllText(packageFilePath);
            // The search text must match the template attribute exactly, value included; otherwise
            // nothing is replaced and the file is written back unchanged.
            content = content.Replace($@"Name=""WARP.exe"" MinVersion=""1.0.0.0""", $@"Name=""WARP.exe"" MinVersion=""{package.MinimumWarpVersion}""");

            File.WriteAllText(packageFilePath, content);
        }

        private void BuildInstaller(string wixToolPath)
        {
            // Call build.bat to generate installer
            var buildProcessInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(m_PackageSetupTemplateDir, "build.bat"),
                Arguments = $"\"{wixToolPath?.Replace("\"", "")}\"",
                UseShellExecute = false,
                WorkingDirectory = m_PackageSetupTemplateDir
            };

            // The argument is the WiX path with any quotes removed and wrapped in one pair of
            // quotes, so a null or empty path passes "". The working directory lets build.bat
            // resolve its files relative to the template folder.
            IProcess buildProcess = m_ProcessService.Start(buildProcessInfo);
            buildProcess.WaitForExit();
        }

        private void SignInstaller(string wixToolPath, string installerPath)
        {
            (bool succeeded, string message) = m_SigningService.Sign(wixToolPath, installerPath);

            // The prefix line is written first so the sign result appears under it: success prints
            // in the default colour, failure in red.
            m_ConsoleService.WritePrefixLine();

            if (succeeded)
            {
                m_ConsoleService.WriteLine(message);
            }
            else
            {
                m_ConsoleService.WriteLine(message, ConsoleColor.Red);
            }
        }

        private async Task<string> CreateAndCopyPackageAsync(PortalPackage packageInfo, string outputDir)
        {
            // Serialize packageInfo and save to file, use the package info file extension.
            string packageInfoFile = packageInfo.Name + packageInfo.Version + PackageBuilderTexts.PackageInfoFileExtension;
            // The info file name joins Name and Version with no separator, so Name Pump and
            // Version 1.2 give Pump1.2.packageinfo. The zip below uses Pump_1.2 followed by the
            // package extension.
            string packageInfoPath = Path.Combine(m_IntermediatePackageOutputDir, packageInfoFile);

            // Copy files to destination and zip
            await m_SerializationService.SerializeAsync(packageInfoPath, packageInfo).ConfigureAwait(false);

            string toInstallerPath = Path.Combine(m_IntermediatePackageOutputDir, MsiFileName);
            // The Intermediate folder now holds the package info and the msi, and its contents
            // become the zip.
            await m_FileService.CopyAsync(Path.Combine(m_PackageSetupTemplateOutputDir, MsiFileName), toInstallerPath, false).ConfigureAwait(false);

            if (!m_DirectoryService.Exists(outputDir))
            {
                m_DirectoryService.Create(outputDir);
            }

            string zipPath = Path.Combine(outputDir, $"{packageInfo.Name}_{packageInfo.Version}{m_PackageFileExtension}");
            // ZipFile.CreateFromDirectory throws when the target file exists, so an older archive
            // with the same name is removed first.
            if (m_FileService.Exists(zipPath))
            {
                m_FileService.DeleteIfExists(zipPath);
            }

            ZipFile.CreateFromDirectory(m_IntermediatePackageOutputDir, zipPath);

            // Delete temp dir
            var tempDir = Path.Combine(m_BuilderDir, $"..{Path.DirectorySeparatorChar}");
            // The .. segment points at the random parent of Builder, so the recursive delete
            // removes the template, devices, plugins and Intermediate together.
            if (Directory.Exists(tempDir))
            {
                Directory.Delete(tempDir, true);
            }

            return zipPath;
        }

        private void AddDeviceIdsToPackage(string packageDir, PortalPackage package)
        {
            // Each matching device file yields its own id. A file without one is reported on
            // standard error and skipped, so the package still builds with fewer ids.
            var deviceIdProvider = new DeviceIdProvider(m_FileService, m_ConsoleService);
            foreach (var deviceFile in m_FileService.EnumerateFiles(packageDir, BrandTexts.DeviceFileSearchPattern))
            {
                var deviceId = deviceIdProvider.Provide(deviceFile);
                if (string.IsNullOrEmpty(deviceId))
                {
                    m_ConsoleService.WriteErrorLine($"Failed to get device Id from {deviceFile}. Package version information will not be available for this device.");
                }
                else
                {
                    package.DeviceIds.Add(deviceId);
                }
            }
        }

        /// <summary>
        /// Does nothing for a blank disclaimer. Otherwise device and include files get it as an XML
        /// comment and .cs files as a block comment, each file rewritten in place.
        /// </summary>
        private void AddDisclaimerToFiles(string disclaimerContent, string packageDir)
        {
            if (!string.IsNullOrWhiteSpace(disclaimerContent))
            {
                // Line endings are normalised to \n, so a disclaimer with \r\n or lone \r breaks
                // is written with LF-only line breaks.
                string disclaimer = Regex.Replace(disclaimerContent, "\r\n?", "\n");
                IEnumerable<string> filePaths = m_FileService.EnumerateFiles(packageDir, BrandTexts.DeviceFileSearchPattern)
                    .Concat(m_FileService.EnumerateFiles(packageDir, BrandTexts.IncludeFileSearchPattern));

                foreach (var filePath in filePaths)
                {
                    var fileContent = File.ReadAllText(filePath);
                    var disclaimerSnippet = "<!--\n" + disclaimer + "\n-->\n";

                    // If file is xml then add snippet after its xml declaration
                    if (fileContent.StartsWith("<?xml", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Splitting at the first \n keeps the declaration line intact, including
                        // any trailing \r, and puts the comment right after it, since nothing may
                        // precede an XML declaration.
                        var fileLines = fileContent.Split(new[] { '\n' }, 2);
                        var newFileContent = fileLines[0] + "\n" + disclaimerSnippet + "\n" + (fileLines.Length > 1 ? fileLines[1] : string.Empty);
                        File.WriteAllText(filePath, newFileContent);
                    }
                    else
                    {
                        // Files without a declaration get the comment at the very start.
                        File.WriteAllText(filePath, disclaimerSnippet + fileContent);
                    }
                }

                // C# sources get the same disclaimer as a block comment at their top.
                var csFiles = m_FileService.EnumerateFiles(packageDir, $"*.cs");
                foreach (var filePath in csFiles)
                {
                    var fileContent = File.ReadAllText(filePath);
                    File.WriteAllText(filePath, "/*\n" + disclaimer + "\n*/\n" + fileContent);
                }
            }
        }

        private async Task SetPackageProductCode(string packageFilePath)
        {
            // Extract package
            string tmpPackageDirectory = ExtractPackage(packageFilePath);
            // Takes the first packageinfo file found in the extracted folder;
            // CreateAndCopyPackageAsync writes exactly one into the archive.
            string packageInfoPath = m_DirectoryService.GetFiles(tmpPackageDirectory, $"*{PackageBuilderTexts.PackageInfoFileExtension}")[0];
            var packageInfo = m_SerializationService.Deserialize<PortalPackage>(packageInfoPath);
            List<MsiPackagePart> subMsiPackages = packageInfo.Parts.OfType<MsiPackagePart>().ToList();
            // Without msi parts the archive stays as built, and only the extracted folder is
            // removed below.
            if (subMsiPackages.Any())
            {
                // Edit package info product codes
                foreach (MsiPackagePart subPackage in subMsiPackages)
                {
                    // Each msi part's product code is read from its msi inside the extracted
                    // folder, so every MsiFileName must name a file in the archive, such as the
                    // default PackageSetup.msi.
                    subPackage.ProductCode = MsiPackagePart.GetProductCodeFromMsi(Path.Combine(tmpPackageDirectory, subPackage.MsiFileName));
                }

                // Save edited package info
                if (m_FileService.Exists(packageInfoPath))
                {
                    m_FileService.Delete(packageInfoPath);
                }

                // The info file is deleted and written again, then the original zip is replaced by
                // a new one built from the extracted folder.
                m_SerializationService.Serialize(packageInfoPath, packageInfo);

                // Delete package
                File.Delete(packageFilePath);
                // Compress package
                ZipFile.CreateFromDirectory(tmpPackageDirectory, packageFilePath);
            }

            // Delete temp dir
            await Task.Run(() =>
            {
                // Up to 20 tries 100 ms apart, about two seconds in total, absorb IOExceptions
                // while files in the extracted folder are still held open. After the last failure
                // the folder is left in place and no error is raised.
                for (int attempt = 0; attempt < 20; attempt++)
                {
                    try
                    {
                        m_DirectoryService.Delete(tmpPackageDirectory);
                        break;
                    }
                    catch (IOException)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// SetPackageProductCode uses this method for its unpack and re-zip round trip.
        /// </summary>
        public string ExtractPackage(string packageFilePath)
        {
            // A blank path or a missing file returns an empty string instead of throwing.
            if (string.IsNullOrWhiteSpace(packageFilePath) || !m_FileService.Exists(packageFilePath))
            {
                return string.Empty;
            }

            // The folder sits beside the archive and is named from the file name plus the
            // extension without its dot, so out\Pump_1.2.pkg extracts to out\Pump_1.2_pkg.
            string tmpPackageDirectory = Path.Combine(Path.GetDirectoryName(packageFilePath) ?? "",
                Path.GetFileNameWithoutExtension(packageFilePath) + '_' + Path.GetExtension(packageFilePath).Substring(1));
            ExtractZipArchive(packageFilePath, tmpPackageDirectory);

            return tmpPackageDirectory;
        }

        private void ExtractZipArchive(string zipArchivePath, string destinationDirectory)
        {
            if (string.IsNullOrWhiteSpace(zipArchivePath))
            {
                throw new ArgumentException("Zip archive path cannot be empty.");
            }

            if (string.IsNullOrWhiteSpace(destinationDirectory))
            {
                throw new ArgumentException("Destination path cannot be empty.");
            }

            // The destination is created first so entries at the archive root have a folder to
            // land in.
            m_DirectoryService.Create(destinationDirectory);

            using (ZipArchive archive = ZipFile.OpenRead(zipArchivePath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string entryFullName = entry.FullName;

                    string destinationFilePath = Path.Combine(destinationDirectory, entryFullName);
                    // Zip entries that name a folder end with /, so they become directories. Every
                    // other entry is written as a file, overwriting any existing one.
                    if (entryFullName.EndsWith(@"/", StringComparison.InvariantCultureIgnoreCase))
                    {
                        m_DirectoryService.Create(destinationFilePath);
                    }
                    else
                    {
                        entry.ExtractToFile(destinationFilePath, true);
                    }
                }
            }
        }
    }
}
