/*
 * Fills an incoming terminal-info XML request with facts about the device the code runs on,
 * through a NodeHelper base that reads and writes attributes and child nodes of the document's
 * root. The constructor does all the work: it stops unless the root carries a TerminalInfo command
 * type, then fills each piece of information only where the document lacks it, so values the
 * client already sent are kept. Most public properties are thin wrappers that read or write one
 * named attribute under a fixed XPath, while the collection properties parse child nodes and cache
 * the result in fields. Device facts come from the hardware API, the registry, the .NET
 * environment, native calls for drives and image version, and recursive file-system scans whose
 * results are appended as file and directory nodes. Project GUIDs are read from Project.xml files
 * at fixed or registry-derived paths.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using BeHwApiProvider;
using TelriRa.CommonSystemServices.Assertion;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Drawing;

namespace CommunicationServer.Protocols
{
    public partial class TerminalInfo : NodeHelper
    {
        #region constants and type declarations
        private const string TerminalDataBasePath = "TerminalData";
        /// <summary>
        /// Project.xml is looked up in this directory for the flash-drive project GUID; the
        /// trailing separator lets Path.Combine append the file name directly.
        /// </summary>
        private const string FlashDriveProjectDirectory = "\\FlashDrive\\Project\\";
        public const string FirstStorageCardPath = "\\Storage Card";
        public const string SecondStorageCardPath = "\\Storage Card2";
        private const string StorageCardProjectDirectory = "\\Storage Card\\Project\\";
        private const string ProjectXmlFileName = "Project.xml";
        /// <summary>
        /// Subkey under LocalMachine holding the application values read for the default project
        /// path, the application command attribute and the active project path.
        /// </summary>
        private const string TerminalSettingsRegistryPath = "TerminalSettings";
        public const string NoPreloadedIME = "No preloaded IME";
        
        /// <summary>
        /// Member names become the element names of the system-information entries through
        /// ToString, so renaming a member changes the XML the client receives.
        /// </summary>
        public enum SystemInformationEnum
        {
            SystemEnvironmentVersion,
            SystemEnvironmentOSVersionPlatform,
            SystemEnvironmentOSVersionVersion,
            ScreenPrimaryScreenBounds,
            LogicalDrivesAndFreeSpace,
        }
        /// <summary>
        /// Member names are used through ToString as attribute names and info node types in the
        /// document, so renaming a member changes what is read and written.
        /// </summary>
        public enum TerminalInfoPart
        {
            TerminalBrandName,
            NeoProcessId,
            NeoProcessName,
            DirectoryInfo,
            FlashDriveProjectGuid,
            StorageCardProjectGuid,
            TerminalBrandID,
            TerminalHwID,
            ImageVersion,
            InstalledCabs,
            ActiveIME,
            IsWindowsCE,
            IsPC,
            SystemInformation,
            ActiveProjectProjectGuid,
            DefaultProjectPath,
        }
        #endregion

        /// <summary>
        /// Set only when the constructor gets past the command-type checks; it stays null for
        /// documents of any other command type.
        /// </summary>
        private readonly BeHwApiProvider.IBeHwApi hwApi;
        /// <summary>
        /// Created lazily by InstalledCabs and refilled from the document each time HasCabInfo is
        /// read.
        /// </summary>
        private List<string> installedCabs;
        /// <summary>
        /// Cache behind SystemInformation; once it holds entries it is no longer re-read from the
        /// XML.
        /// </summary>
        private Dictionary<string, string> systemInformationValues;

        #region DemiDllImports
        /// <summary>
        /// Fills the buffer with UTF-16 code units read up to the first zero, and returns false on
        /// failure.
        /// </summary>
        [DllImport("BeHwApi", CharSet = CharSet.Unicode)]
        private static extern bool GetImageVersionString(ushort[] pImageVersionString, int nMaxChars);

        /// <summary>
        /// Reports the image version as three integers through the ref parameters.
        /// </summary>
        [DllImport("BeHwApi", CharSet = CharSet.Unicode)]
        private static extern int GetImageVersion(ref int nMajorVer, ref int nMinorVer, ref int nRevisionVer);

        /// <summary>
        /// Reports cluster geometry and the free cluster count for a root path; GetFreeSpace
        /// multiplies these into bytes.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool GetDiskFreeSpace(string lpRootPathName,
                                                    out uint lpSectorsPerCluster,
                                                    out uint lpBytesPerSector,
                                                    out uint lpNumberOfFreeClusters,
                                                    out uint lpTotalNumberOfClusters);

        /// <summary>
        /// Writes all drive roots into the buffer as zero-separated strings and returns the number
        /// of characters written, not counting the final terminator.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        private static extern uint GetLogicalDriveStrings(uint cchBuffer, [Out] char[] lpBuffer);
        #endregion

        #region ctor
        /// <summary>
        /// The document is updated in place; any early return leaves it untouched and hwApi null.
        /// </summary>
        public TerminalInfo(ref XmlDocument xmlDocument, BeHwApiProvider.IBeHwApi hwApi)
            : base(ref xmlDocument)
        {
            //RootNode can not be null
            if (null == RootNode)
                return;

            string commandType = RootNode.GetAttribute(HeaderParams.CommandType);
            if (String.IsNullOrEmpty(commandType))
                return;

            // Enum.Parse is case-sensitive here and throws ArgumentException for a name that is
            // not a CommandTypes member, so an unknown command type escapes the constructor, while
            // a known type other than TerminalInfo just returns.
            if ((CommandTypes)Enum.Parse(typeof(CommandTypes), commandType, false) != CommandTypes.TerminalInfo)
                return;

            Assert.IsNotNull(hwApi);
            this.hwApi = hwApi;

            // Each block below fills one value only when the incoming document lacks it, so
            // client-supplied values win over locally detected ones. IsWindowsCE is written only
            // inside this branch, so it is set only when the brand name was missing.
            if (String.IsNullOrEmpty(TerminalBrandName))
            {
                IsWindowsCE = isPocket;
                TerminalBrandName = this.hwApi.BrandTypeName;
            }

            if (String.IsNullOrEmpty(TerminalBrandID))
            {
                TerminalBrandID = this.hwApi.BrandId.ToString();
            }

            if (String.IsNullOrEmpty(TerminalHwID))
            {
                TerminalHwID = this.hwApi.HwType.ToString();
            }

            // DefineActiveIME returns empty off Windows CE, so there the attribute is written as
            // an empty string.
            if (String.IsNullOrEmpty(ActiveIME))
            {
                ActiveIME = DefineActiveIME();
            }
            
            // HasSystemInformation is true on any platform other than Windows CE, so this block
            // runs only on Windows CE with no system-information entries; isPocket is then true
            // and IsPC is written as False.
            if (HasSystemInformation == false)
            {
                IsPC = !isPocket;
                //<Info type="SystemInformation">
                XmlElement infoNode = AddNode(RootNode,
                                              TerminalInfoPart.SystemInformation.ToString(),
                                              InfoElementName,
                                              TerminalInfoPart.SystemInformation.ToString(),
                                              true);

                // One child per collected entry, named after its SystemInformationEnum key, with
                // the collected string as value.
                foreach (var item in GetSystemInformation())
                {
                    AddNode(infoNode, item.Key, InfoElementName, item.Value, true);
                }
            }

            // Scanning happens only when the client already sent a DirectoryInfo node without file
            // entries; that node's children name the roots to scan.
            if (HasFileInfo == false)
            {
                XmlElement infoNode = RootNode.SelectSingleNode(String.Format(InfoNodeXPathTemplate, CommandEnum.DirectoryInfo.ToString())) as XmlElement;
                if (null != infoNode)
                {
                    // The PC branch handles only the supported-notebook entry and scans just the
                    // application's folder, while the terminal branch scans every listed root in
                    // full.
                    if (IsPC)
                    {
                        // An absent registry value gives an empty default project path.
                        DefaultProjectPath = RegistryHelper.GetValueOrDefault(Registry.LocalMachine, TerminalSettingsRegistryPath, Globals.NEOPROCESS_PATH_VALUE, String.Empty);
                        AddNodeInfo(infoNode);
                    }
                    else
                    {
                        AddTerminalFilesInfo(infoNode);
                    }
                }
            }

            // Reading HasCabInfo also clears and refills InstalledCabs from the document.
            if (HasCabInfo == false)
            {
                XmlElement infoNode = AddNode(RootNode,
                                              TerminalInfoPart.InstalledCabs.ToString(),
                                              InfoElementName,
                                              TerminalInfoPart.InstalledCabs.ToString(),
                                              true);

                // Each cab name from the registry becomes a child of the new InstalledCabs info
                // node.
                foreach (var item in RegistryHelper.ListCabs())
                {
                    AddNode(infoNode, CabsElementName, InfoElementName, item, true);
                }
            }

            // Each GUID lookup returns empty when its Project.xml is missing or does not hold
            // exactly one Project element; the attribute is then left unset rather than written
            // blank.
            if (String.IsNullOrEmpty(FlashDriveProjectGuid))
            {
                string flashProjectGuid = GetTerminalFlashDriveProjectId();

                if (!String.IsNullOrEmpty(flashProjectGuid))
                {
                    FlashDriveProjectGuid = flashProjectGuid;
                }
            }

            if (String.IsNullOrEmpty(StorageCardProjectGuid))
            {
                string storageCardProjectGuid = GetTerminalStorageCardProjectnId();
                
                if (!String.IsNullOrEmpty(storageCardProjectGuid))
                {
                    StorageCardProjectGuid = storageCardProjectGuid;
                }
            }

            if (String.IsNullOrEmpty(ActiveProjectProjectGuid))
            {
                // Depends on the registry application path; an absent value yields an empty result
                // and no attribute.
                string activeProjectProjectGuid = GetActiveProjectProjectGuid();

                if (!String.IsNullOrEmpty(activeProjectProjectGuid))
                {
                    ActiveProjectProjectGuid = activeProjectProjectGuid;
                }
            }
        }
        #endregion
        #region properties
        /// <summary>
        /// Evaluated on every access; true only when the runtime reports Windows CE.
        /// </summary>
        private static bool isPocket { get { return Environment.OSVersion.Platform == PlatformID.WinCE; } }

        /// <summary>
        /// Operating system version string.
        /// Querrying: BeHwApi ImageVersionString as OS version string. If not available BeHwApi GetImageVersion is used as fallback.
        /// </summary>
        private string ImageVersionString()
        {
            // Stays empty on any platform other than Windows CE.
            string imageStr = string.Empty;

            if (isPocket)
            {
                try
                {
                    // Fixed 100-element buffer whose length is passed as the character limit.
                    ushort[] pImageVersionString = new ushort[100];
                    bool result = GetImageVersionString(pImageVersionString, pImageVersionString.Length);

                    if (!result)
                    {
                        // A false result is turned into MissingMethodException so it falls into
                        // the same silent handler as a missing export.
                        throw new MissingMethodException();
                    }

                    StringBuilder unicodeString = new StringBuilder();
                    // Copies code units up to the first zero; for example the units of '5', '.',
                    // '0' followed by 0 give "5.0".
                    for (int i = 0; pImageVersionString[i] != 0; i++)
                        unicodeString.Append((char)pImageVersionString[i]);

                    imageStr = unicodeString.ToString();
                }
                catch (DllNotFoundException)
                {
                }
                catch (MissingMethodException)
                {
                }

                // This call runs whether or not the string query succeeded, and when it does not
                // throw, its text replaces the string result; the string result survives only if
                // this call throws one of the two caught exceptions. For example 7, 0 and 3 give
                // "7.0.3".
                try
                {
                    int nMajorVer = 0, nMinorVer = 0, nRevisionVer = 0;
                    GetImageVersion(ref nMajorVer, ref nMinorVer, ref nRevisionVer);
                    // String containg entire version
                    imageStr = string.Format("{0}.{1}.{2}", nMajorVer, nMinorVer, nRevisionVer);
                }
                catch (DllNotFoundException)
                {
                }
                catch (MissingMethodException)
                {
                }
            }

            return imageStr;
        }

        #region Attributes
        /// <summary>
        /// Terminal is Windows CE.
        /// </summary>
        public bool IsWindowsCE 
        {
            // Read from InfoNodeXPath, unlike most attributes here, which use
            // TerminalInfoNodeXpath. A missing attribute (null passed to bool.Parse) or text
            // bool.Parse rejects yields false.
            get
            {
                bool value = false;

                try
                {
                    value = bool.Parse(GetNodeAttribute(InfoNodeXPath, TerminalInfoPart.IsWindowsCE.ToString()));
                }
                catch (ArgumentNullException)
                {
                    value = false;
                }
                catch(FormatException)
                {
                    value = false;
                }
                
                return value;
            }
            // Stored as bool.ToString, "True" or "False", which the getter parses back.
            set
            {
                SetNodeAttribute(InfoNodeXPath, TerminalInfoPart.IsWindowsCE.ToString(), value.ToString());
            }
            
        }

        /// <summary>
        /// Terminal type is Notebook.
        /// </summary>
        public bool IsPC
        {
            // Same parsing rules as IsWindowsCE, but stored under TerminalInfoNodeXpath.
            get
            {
                bool value = false;
                
                try
                {
                    value = bool.Parse(GetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.IsPC.ToString()));
                }
                catch (ArgumentNullException)
                {
                    value = false;
                }
                catch (FormatException)
                {
                    value = false;
                }
                
                return value;
            }
            set
            {
                SetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.IsPC.ToString(), value.ToString());
            }
        }
        /// <summary>
        /// Terminal Brand Name.
        /// </summary>
        public string TerminalBrandName 
        { 
            get
            {
                // Plain pass-through to the attribute named after the enum member; the string
                // properties below follow the same pattern under TerminalInfoNodeXpath.
                return GetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.TerminalBrandName.ToString());
            }
            set
            {
                SetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.TerminalBrandName.ToString(), value);
            }
        }
        /// <summary>
        /// Terminal Brand ID
        /// </summary>
        public string TerminalBrandID 
        {
            get
            {
                return GetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.TerminalBrandID.ToString());
            }
            set
            {
                SetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.TerminalBrandID.ToString(), value);
            }
        }
        /// <summary>
        /// Terminal Hardware ID.
        /// </summary>
        public string TerminalHwID
        {
            get
            {
                return GetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.TerminalHwID.ToString());
            }
            set
            {
                SetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.TerminalHwID.ToString(), value);
            }
        }
        /// <summary>
        /// Image version.
        /// </summary>
        public string ImageVersion
        {
            get
            {
                return GetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.ImageVersion.ToString());
            }
            set
            {
                SetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.ImageVersion.ToString(), value);
            }
        }
        /// <summary>
        /// FlashDrive project Guid.
        /// </summary>
        public string FlashDriveProjectGuid
        {
            get
            {
                return GetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.FlashDriveProjectGuid.ToString());
            }
            set
            {
                SetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.FlashDriveProjectGuid.ToString(), value);
            }
        }
        /// <summary>
        /// StorageCard project Guid.
        /// </summary>
        public string StorageCardProjectGuid
        {
            get
            {
                return GetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.StorageCardProjectGuid.ToString());
            }
            set
            {
                SetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.StorageCardProjectGuid.ToString(), value);
            }
        }

        /// <summary>
        /// ActiveProject project Guid.
        /// </summary>
        public string ActiveProjectProjectGuid
        {
            get
            {
                return GetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.ActiveProjectProjectGuid.ToString());
            }
            set
            {
                SetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.ActiveProjectProjectGuid.ToString(), value);
            }
        }

        /// <summary>
        /// Active IME.
        /// </summary>
        public string ActiveIME
        {
            get
            {
                return GetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.ActiveIME.ToString());
            }
            set
            {
                SetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.ActiveIME.ToString(), value);
            }
        }

        /// <summary>
        /// Default project path.
        /// </summary>
        public string DefaultProjectPath
        {
            get
            {
                return GetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.DefaultProjectPath.ToString());
            }
            set
            {
                SetNodeAttribute(TerminalInfoNodeXpath, TerminalInfoPart.DefaultProjectPath.ToString(), value);
            }
        }
        #endregion
        #region nodes
        /// <summary>
        /// Defines if client sent system information data.
        /// </summary>
        public bool HasSystemInformation
        {
            get
            {
                // Off Windows CE the answer is true regardless of the document, which keeps the
                // constructor from collecting system information on those platforms.
                if (isPocket == false)
                {
                    return true;
                }
                // Populates the SystemInformation cache as a side effect.
                return SystemInformation.Count > 0;
            }
        }
        /// <summary>
        /// Dictonary of system information info node elements.
        /// </summary>
        public Dictionary<string, string> SystemInformation
        {
            get
            {
                if (systemInformationValues == null)
                {
                    systemInformationValues = new Dictionary<string, string>();
                }

                // Re-reads the XML only while the cache is empty, so an absent or empty node is
                // retried on every access, but a filled cache never changes afterwards.
                if (systemInformationValues.Count == 0)
                {
                    XmlElement informationNode = SystemInformationNode;
                    if (null != informationNode)
                    {
                        foreach (XmlElement e in informationNode.ChildNodes)
                        {
                            // Key is the child element name and value its ValueAttributeName
                            // attribute; a repeated element name makes Dictionary.Add throw
                            // ArgumentException.
                            systemInformationValues.Add(e.Name, e.Attributes.GetNamedItem(ValueAttributeName).Value);
                        }
                    }
                }
                return systemInformationValues;
            }
        }
        /// <summary>
        /// Cab file names list for installed Cab files.
        /// </summary>
        public List<string> InstalledCabs
        {
            get
            {
                // Created on first access so callers never get null.
                if (null == installedCabs)
                {
                    installedCabs = new List<string>();
                }
                return installedCabs;
            }
        }
        /// <summary>
        /// Defines if terminal info contains file / directories information.
        /// </summary>
        public bool HasFileInfo
        {
            get
            {
                // A missing DirectoryInfo node means no file info, and so does a present node with
                // no FilesPath matches.
                XmlElement fileInformationNode = DirectoryInformationNode;
                if (null == fileInformationNode)
                {
                    return false;
                }

                return fileInformationNode.SelectNodes(FilesPath).Count > 0;
            }
        }
        /// <summary>
        /// Defines if terminal file info contains .cab file information.
        /// </summary>
        public bool HasCabInfo
        {
            get
            {
                // Cleared first so repeated reads do not accumulate duplicates; the list mirrors
                // the document only as of the last read of this property.
                InstalledCabs.Clear();
                XmlElement infoNode = InstalledCabsNode;
                if (null == infoNode)
                {
                    return false;
                }

                XmlNodeList n = infoNode.SelectNodes(CabPath);
                foreach (XmlNode e in n)
                {
                    // Each matched cab node must carry CabsAttributeName, since its Value is read
                    // directly.
                    InstalledCabs.Add(e.Attributes.GetNamedItem(CabsAttributeName).Value);
                }

                return n.Count > 0;
            }
        }
        #endregion
        #endregion

        #region public methods
        /// <summary>
        /// Returns null when no file node matches the path; otherwise wraps the found element in
        /// DatabaseInfo.
        /// </summary>
        public DatabaseInfo GetDatabaseInfo(String databaseFilePath)
        {
            XmlElement fileNode = GetFileFromXml(databaseFilePath);
            return null != fileNode ? new DatabaseInfo(fileNode) : null;
        }

        /// <summary>
        /// Gets information about file information which is located under Files element parent node.
        /// </summary>
        /// <param name="filePath">Path to file where path is related to Files element node parent.</param>
        /// <returns></returns>
        public XmlElement GetFileFromXml(String filePath)
        {
            // Makes the directory key end in a separator; the loop runs at most once. For example
            // \Storage Card\db.sdf gives \Storage Card\ and db.sdf.
            String directoryPath = Path.GetDirectoryName(filePath);
            while (!directoryPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                directoryPath += Path.DirectorySeparatorChar;
            }

            String fileName = Path.GetFileName(filePath);
            // On a terminal the directory part is discarded and the file is looked up under the
            // TemporaryFolderName entry instead.
            if (!IsPC)
            {
                directoryPath = TemporaryFolderName;
            }

            // The directory node is found first, then the file node under it by file name.
            XmlElement filesNode = GetNode(DirectoryInformationNamePath, DirectoryInformationNodeXPath, directoryPath, false);
            
            return GetNode(filesNode, FileInformationNamePath, DirectoryInformationNodeXPath, fileName, false);
        }
        #endregion
        #region private information get methods

        private string DefineActiveIME()
        {
            // Only Windows CE consults the registry; elsewhere, or when the value is empty or
            // absent, the result is an empty string.
            PlatformID os = Environment.OSVersion.Platform;
            if (PlatformID.WinCE == os)
            {
                string imeValue = RegistryHelper.GetStringValueOrDefault(Registry.CurrentUser, Globals.CurrentIMERegistryPath, Globals.CurrentIMERegistryName);
                if(!String.IsNullOrEmpty(imeValue))
                {
                    return imeValue;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Returns dictonary of device information labels and values.
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetSystemInformation()
        {
            Dictionary<string, string> returnValues = new Dictionary<string, string>();

            //.Net Framework version.;
            returnValues.Add(SystemInformationEnum.SystemEnvironmentVersion.ToString(), Environment.Version.ToString());
            //What is platform type.
            returnValues.Add(SystemInformationEnum.SystemEnvironmentOSVersionPlatform.ToString(), Environment.OSVersion.Platform.ToString());
            //OperatingSystem version.
            returnValues.Add(SystemInformationEnum.SystemEnvironmentOSVersionVersion.ToString(), String.Format("{0}.{1}.{2}.{3}", Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor, Environment.OSVersion.Version.Build, Environment.OSVersion.Version.Revision));
            //Screen resolutions.
            returnValues.Add(SystemInformationEnum.ScreenPrimaryScreenBounds.ToString(), String.Format("{0}X{1}", System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height));
            //Drives info.
            returnValues.Add(SystemInformationEnum.LogicalDrivesAndFreeSpace.ToString(), GetDriveInformation());

            return returnValues;
        }

        /// <summary>
        /// Returns Drives and free space in gigabytes.
        /// </summary>
        /// <returns></returns>
        private string GetDriveInformation()
        {
            List<String> drives = GetLogicalDrives();
            // An empty drive list yields an empty string rather than a lone separator.
            if (0 == drives.Count)
            {
                return String.Empty;
            }

            StringBuilder returnValue = new StringBuilder();
            foreach (string drive in drives)
            {
                // The separator goes only between entries, so N drives give N-1 separators.
                if (returnValue.Length > 0)
                {
                    returnValue.Append(DriveValueSeparator);
                }
                
                // Each entry formats the drive root and its free-space text through
                // DriveInfoTemplate.
                returnValue.Append(String.Format(DriveInfoTemplate, drive, GetFreeSpace(drive)));
            }

            return returnValue.ToString();
        }

        /// <summary>
        /// Gets logical drivers.
        /// </summary>
        /// <returns>Logical drives and unavailable drives.</returns>
        private List<string> GetLogicalDrives()
        {
            List<String> drives = new List<string>();
            const uint bufferSize = 512;

            // Any exception, such as a missing native library, is swallowed and the drives
            // collected so far are returned.
            try
            {
                char[] buffer = new char[bufferSize];
                uint size = GetLogicalDriveStrings(bufferSize, buffer);

                int startPos = 0;
                // Walks only the reported length, and each zero ends one root. For C:\ and D:\ the
                // buffer holds C:\, zero, D:\, zero, zero and size is 8; zeros at 3 and 7 cut out
                // "C:\" and "D:\".
                for (int i = 0; i < size; i++)
                {
                    if (buffer[i] == '\0')
                    {
                        String drive = new string(buffer, startPos, i - startPos);
                        drives.Add(drive);

                        // The next root starts just past the terminator.
                        startPos = i + 1;
                    }
                }
            }
            catch (Exception)
            {
            }

            return drives;
        }

        /// <summary>
        /// Drive free space in gigabytes.
        /// </summary>
        /// <param name="driveLetter">Drive letter for example (C:\) is root parameter is C:\</param>
        /// <returns>Drive free space in gigabytes or not available text.</returns>
        private string GetFreeSpace(String driveLetter)
        {
            decimal result;
            try
            {
            uint SectorsPerCluster;
            uint BytesPerSector;
            uint NumberOfFreeClusters;
            uint TotalNumberOfClusters;
                GetDiskFreeSpace(driveLetter, out SectorsPerCluster, out BytesPerSector, out NumberOfFreeClusters, out TotalNumberOfClusters);
                // Casting the first operand to long makes the product of the three uint values
                // 64-bit; three integer divisions by 1024 truncate to whole gigabytes. For example
                // 8 × 512 × 1,000,000 = 4,096,000,000 bytes gives 3, not 3.81.
                result = ((long)SectorsPerCluster * BytesPerSector * NumberOfFreeClusters) / 1024 / 1024 / 1024;
                return String.Format(FreeSpaceInfoTemplate, result.ToString());                    
            }
            catch (Exception)
            {
            }

            // Reached when any exception occurs, such as the native library being missing.
            return DriveInfoisNotAvailable;
        }
        #endregion
        #region private node handling
        /// <summary>
        /// Gets file application file info elements node.
        /// </summary>
        /// <returns></returns>
        private XmlElement SystemInformationNode
        {
            get
            {
                // Uses TerminalInfoNodeXpath; on Windows CE the constructor adds this node with
                // AddNode when no entries exist.
                return GetNode(TerminalInfoPart.SystemInformation.ToString(), TerminalInfoNodeXpath, TerminalInfoPart.SystemInformation.ToString(), true);
            }
        }
        /// <summary>
        /// Only the first child whose FileNameAttribute equals Globals.IsSupportedNotebook is
        /// handled, and the method returns after it. It also returns without changes when the
        /// registry holds no application path.
        /// </summary>
        private void AddNodeInfo(XmlElement fileInformationNode)
        {
            foreach (XmlElement drive in fileInformationNode.ChildNodes)
            {
                if (drive.GetAttribute(FileNameAttribute) != Globals.IsSupportedNotebook)
                    continue;

                // Add application specific nodes information's to info element
                string applicationPath = RegistryHelper.GetValueOrDefault(Registry.LocalMachine, TerminalSettingsRegistryPath, Globals.NEOPROCESS_GUID_VALUE, String.Empty); 
                if(String.IsNullOrEmpty(applicationPath)) 
                    return;
                // The application path is recorded on that child as FileCommandAttribute before
                // its folder is scanned.
                XmlAttribute applicationCommand = drive.OwnerDocument.CreateAttribute(FileCommandAttribute);
                applicationCommand.Value = applicationPath;
                drive.Attributes.Append(applicationCommand);

                //Scan directory information where application is located.
                AddDirectoryInformation(drive, Path.GetDirectoryName(applicationPath)); // We need to add directory information also
                return;
            }
        }
        private void AddTerminalFilesInfo(XmlElement fileInformationNode)
        {
            // Each element child's FileNameAttribute is taken as a root path and scanned
            // recursively; non-element children are skipped by the as-cast, and roots that do not
            // exist on this device add nothing.
            foreach (XmlNode node in fileInformationNode.ChildNodes)
            {
                XmlElement drive = node as XmlElement;
                if (null != drive)
                {
                    String driveLetter = drive.GetAttribute(FileNameAttribute);
                    AddDirectoryInformation(drive, driveLetter);
                }
            }
        }
        private void AddDirectoryInformation(XmlElement element, string path)
        {
            // At a root, file nodes are appended before subdirectory nodes; a missing path adds
            // nothing.
            if (!Directory.Exists(path))
                return;

            AddFileInformation(element, path);
            AddSubDirectoryInformation(element, path);
        }
        /// <summary>
        /// Appends one file node per file with its last-write time; database files also get their
        /// system-table info through DatabaseHelper on the same owner document.
        /// </summary>
        private void AddFileInformation(XmlElement currentNode, string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
                return;

            string[] files = Directory.GetFiles(directoryPath);
            XmlElement fileElement = null;
            foreach (String file in files)
            {
                String fileName = Path.GetFileName(file);

                fileElement = AddNode(currentNode, FileElementName, InfoElementName, fileName, false);

                AddNodeAttribute(fileElement, LastWriteTimeAttributeName, GetLastWriteTime(file));

                if (DatabaseHelper.IsDatabaseFile(file))
                {
                    DatabaseHelper databaseModel = new DatabaseHelper(fileElement.OwnerDocument, file);
                    databaseModel.AddSystemTablesInfo(fileElement);
                }
            }
        }
        private string GetLastWriteTime(string path)
        {
            // Windows CE goes through TransferFile in UTC, while other platforms use local time
            // from File.GetLastWriteTime; both format with TerminalNode.DateTimeFormat.
            switch (Environment.OSVersion.Platform)
            {
                case PlatformID.WinCE:
                    return TransferFile.GetLastWriteTimeUtc(path).ToString(TerminalNode.DateTimeFormat);
                default:
                    return File.GetLastWriteTime(path).ToString(TerminalNode.DateTimeFormat);
            }
        }
        /// <summary>
        /// Recursion depth follows the directory tree. Each directory node is named with the path
        /// GetDirectories returns and is filled with its subdirectories before its own files, the
        /// reverse of the root order in AddDirectoryInformation.
        /// </summary>
        private void AddSubDirectoryInformation(XmlElement directoryInformationNode, string path)
        {
            if (!Directory.Exists(path))
                return;

            string[] directories = Directory.GetDirectories(path);
            foreach (string directory in directories)
            {
                XmlElement currentNode = AddNode(directoryInformationNode, DirectoryElementName, InfoElementName, directory, false);
                // Path.Combine returns the second argument unchanged when it is rooted, which
                // GetDirectories yields for a rooted path.
                AddSubDirectoryInformation(currentNode, Path.Combine(path, directory));
                AddFileInformation(currentNode, directory);
            }
        }
        /// <summary>
        /// Gets file system information .
        /// </summary>
        /// <returns></returns>
        private XmlElement DirectoryInformationNode
        {
            get
            {
                // Uses InfoNodeXPath, whereas the constructor's scan step locates the
                // DirectoryInfo node through InfoNodeXPathTemplate.
                return GetNode(TerminalInfoPart.DirectoryInfo.ToString(), InfoNodeXPath, TerminalInfoPart.DirectoryInfo.ToString(), true);
            }
        }
        /// <summary>
        /// Gets file application install info.
        /// </summary>
        /// <returns></returns>
        private XmlElement InstalledCabsNode
        {
            get
            {
                return GetNode(TerminalInfoPart.InstalledCabs.ToString(), InfoNodeXPath, TerminalInfoPart.InstalledCabs.ToString(), true);
            }
        }
        /// <summary>
        /// Gets terminal flashdrive project Guid.
        /// </summary>
        /// <returns>String empty or Guid</returns>
        private string GetTerminalFlashDriveProjectId()
        {
            return GetProjectIdFromXml(FlashDriveProjectPath);
        }
        /// <summary> 
        /// String where flash drive project xml is located.
        /// </summary>
        private string FlashDriveProjectPath
        {
            get 
            { 
                // Gives \FlashDrive\Project\Project.xml; the directory already ends with a
                // separator, so none is added.
                return Path.Combine(FlashDriveProjectDirectory, ProjectXmlFileName); 
            }
        }
        /// <summary>
        /// Gets terminal storage card project Guid.
        /// </summary>
        /// <returns>String empty or Guid</returns>
        private string GetTerminalStorageCardProjectnId()
        {
            return GetProjectIdFromXml(StorageCardProjectPath);
        }
        /// <summary>
        /// String where storage card project xml is located.
        /// </summary>
        private string StorageCardProjectPath
        {
            get
            {
                // Gives \Storage Card\Project\Project.xml in the same way.
                return Path.Combine(StorageCardProjectDirectory, ProjectXmlFileName); 
            }
        }
        /// <summary>
        /// Gets active project project Guid.
        /// </summary>
        /// <returns>String empty or Guid</returns>
        private string GetActiveProjectProjectGuid()
        {
            string path = ActiveProjectPath;
            // An empty path short-circuits to an empty GUID.
            if(string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            return GetProjectIdFromXml(path);
        }
        /// <summary>
        /// String where active project xml is located based on registry key where neoprocess.exe is located.
        /// </summary>
        private string ActiveProjectPath
        {
            get 
            {
                // The same registry value AddNodeInfo uses as the application path; Project.xml is
                // expected beside it, so \App\x.exe gives \App\Project.xml.
                string appPath = RegistryHelper.GetValueOrDefault(Registry.LocalMachine, TerminalSettingsRegistryPath, Globals.NEOPROCESS_GUID_VALUE, String.Empty); ;
                if( string.IsNullOrEmpty(appPath) )
                {
                    return string.Empty;
                }

                return Path.Combine(Path.GetDirectoryName(appPath), ProjectXmlFileName); 
            }
        }
        /// <summary>
        /// Gets project Guid.
        /// </summary>
        /// <returns>String empty or Guid</returns>
        private string GetProjectIdFromXml(string projectXmlPath)
        {
            // Returns empty for a missing file.
            if (!File.Exists(projectXmlPath))
            {
                return string.Empty;
            }

            // DTDs are skipped and no resolver is set, so no external resources are fetched while
            // parsing.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(projectXmlPath, settings))
            {
                // Takes the text of the root's direct Project children. The query is lazy and is
                // enumerated again by Count and First. Malformed XML makes Load throw, and that
                // exception propagates out of the constructor.
                var project = System.Xml.Linq.XElement.Load(reader)
                                                      .Elements("Project")
                                                      .Select(c => c.Value);
            
                // Zero or several Project elements both give an empty result.
                if (1 == project.Count())
                {
                    return project.First();
                }
            }

            return string.Empty;
        }
        #endregion
    }
}
