/*
 * Carries out a command received as an XML document and turns that same document into its reply.
 * The CommandParser, built on first use over the inherited document, supplies the command type,
 * and ProcessCommand dispatches on it to one handler. Each of the four handlers raises a
 * message-receiving event, then sets the parser's CommandType to Response and its ResponseType to
 * the command it handled. The delete-files handler runs in a fixed order: it uninstalls listed
 * cabs, stores the terminal setting, replaces font links, and then deletes files under each listed
 * directory. Failures while deleting files and unrecognised command types are reported through the
 * parser's Error property.
 */
namespace CommunicationServer.Protocols
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;
    using System.IO;
    using Microsoft.Win32;
    using CommunicationServer.Protocols.Interfaces;
    using CommunicationServer.Protocols.Interfaces.Events;

    /// <summary>
    /// Defines the Command class.
    /// </summary>
    public class Command : InformationDocument
    {
        #region Fields

        /// <summary>
        /// Stays null until the CommandParser property first runs, so a Command that is never
        /// processed never builds a parser.
        /// </summary>
        private CommandParser m_commandParser;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Command"/> class.
        /// </summary>
        /// <param name="xmlDocument">The XML document.</param>
        public Command(XmlDocument xmlDocument) : base(xmlDocument,MessageType.Command)
        {
        }

        #endregion

        /// <summary>
        /// Processes the command.
        /// </summary>
        protected override void ProcessCommand()
        {
            switch (CommandParser.CommandType)
            {
                // None and Response leave the document as it is; any type not listed here falls to
                // default and sets Error.
                case CommandTypes.None:                    
                    break;

                case CommandTypes.Response:                    
                    break;

                case CommandTypes.TerminalInfo:
                    ProcessTerminalInfo();
                    break;

                case CommandTypes.DeleteFiles:
                    ProcessDeleteFilesAndFolders();
                    break;

                case CommandTypes.TransferReady:
                    TransferReady();
                    break;

                case CommandTypes.FileBackup:
                    ProcessFileBackup();
                    break;

                default:
                    WriteErrorCommand();
                    break;
            }
        }

        #region Properties

        /// <summary>
        /// Builds the parser on first access and reuses it afterwards. It passes m_XmlDocument by
        /// reference, so the parser works on the inherited field itself and not on a separate
        /// variable.
        /// </summary>
        private CommandParser CommandParser
        {
            get
            {
                if (m_commandParser == null)
                {
                    m_commandParser = new CommandParser(ref m_XmlDocument);
                }

                return m_commandParser;
            }
        }

        /// <summary>
        /// This and the properties below return text from StringResources, used as event payloads
        /// or as error text.
        /// </summary>
        private string TerminalInfoMessage
        {
            get
            {
                return StringResources.TerminalInfoMessage;
            }
        }

        private string DeleteFilesMessage
        {
            get
            {
                return StringResources.DeleteFilesMessage;
            }
        }

        private string DeleteFileMessageFormat
        {
            get
            {
                return StringResources.DeleteFileMessageFormat;
            }
        }

        private string FileBackupMessage
        {
            get
            {
                return StringResources.FileBackupMessage;
            }
        }

        private string BackupFileMessageFormat
        {
            get
            {
                return StringResources.BackupFileMessageFormat;
            }
        }

        private string InvalidCommandReceivedMessage
        {
            get
            {
                return StringResources.InvalidCommandReceivedMessage;
            }
        }

        private string UnknownExceptionMessage
        {
            get
            {
                return StringResources.UnknownExceptionMessage;
            }
        }

        #endregion

        /// <summary>
        /// Processes the terminal info command.
        /// </summary>
        private void ProcessTerminalInfo()
        {
            // The event is raised before the parser's types are changed, so handlers of the event
            // still see the original command type.
            FireMessageReceiving(new ObjectEventArgs(TerminalInfoMessage));
            CommandParser.CommandType = CommandTypes.Response;
            CommandParser.ResponseType = CommandTypes.TerminalInfo;
        }

        /// <summary>
        /// Processes the delete files command.
        /// </summary>
        private void ProcessDeleteFilesAndFolders()
        {
            FireMessageReceiving(new ObjectEventArgs(DeleteFilesMessage));
            CommandParser.CommandType = CommandTypes.Response;
            CommandParser.ResponseType = CommandTypes.DeleteFiles;
            // These three steps run even when the document has no directory node, because that
            // null check only comes after them.
            UninstallCabs();
            UpdateTerminalSettings();
            UpdateFontLinks();
            // Without a directory node, processing stops here and no files are deleted.
            XmlElement directoriesElement = GetDirectoryInfoNode();
            if (directoriesElement == null)
            {
                return;
            }

            // Only element children are used, so text and comment nodes between them are ignored.
            foreach (XmlNode childNode in directoriesElement.ChildNodes)
            {
                XmlElement dirElement = childNode as XmlElement;
                if (dirElement != null)
                {
                    // The path comes from the attribute named by ProtocolResource.TypeAttribute,
                    // and a path that does not exist on disk is skipped.
                    string currentDir = dirElement.GetAttribute(ProtocolResource.TypeAttribute);
                    if (!Directory.Exists(currentDir))
                        continue;

                    // A fresh list is used for each directory. DeleteDirectories only collects
                    // file paths, and RemoveFilesNode then deletes them. The directories
                    // themselves are not removed by this code.
                    List<string> allFiles = new List<string>();
                    DeleteDirectories(currentDir, allFiles);
                    RemoveFilesNode(dirElement, allFiles.ToArray());
                }
            }
        }

        /// <summary>
        /// Processes the file backup command.
        /// </summary>
        private void ProcessFileBackup()
        {
            FireMessageReceiving(new ObjectEventArgs(FileBackupMessage));
            CommandParser.CommandType = CommandTypes.Response;
            CommandParser.ResponseType = CommandTypes.FileBackup;
        }

        /// <summary>
        /// Replaces the font links with the ones in the font link node.
        /// </summary>
        private void UpdateFontLinks()
        {
            // With no font link node the current links stay untouched. With a node present, every
            // link is cleared first, so an empty node removes all links.
            XmlElement fontLinkElement = GetFontLinkNode();
            if (fontLinkElement == null)
            {
                return;
            }

            RegistryHelper.ClearFontLinks();
            foreach (XmlNode childNode in fontLinkElement.ChildNodes)
            {
                XmlElement linkElement = childNode as XmlElement;
                // Only child elements with the FontLinkElement name count. A missing font or link
                // attribute reaches SetFontLink as an empty string, since GetAttribute returns
                // that for absent attributes.
                if (linkElement != null && linkElement.Name == ProtocolResource.FontLinkElement)
                {
                    RegistryHelper.SetFontLink(linkElement.GetAttribute(ProtocolResource.FontAttribute),
                                               linkElement.GetAttribute(ProtocolResource.LinkAttribute));
                }
            }
        }

        /// <summary>
        /// Stores the terminal setting in the registry when it has changed.
        /// </summary>
        private void UpdateTerminalSettings()
        {
            // A null or empty setting from the document leaves the registry value alone.
            string setting = GetNodeAttributeFromName();
            string currentSetting = RegistryHelper.GetStringValueOrDefault(Registry.CurrentUser,
                                                            ProtocolResource.TerminalSettingsKey,
                                                            ProtocolResource.TerminalSettingsValue);
            // Writing only when the value differs means NotifySettingsChanged fires only for a
            // real change. For example, a stored value equal to the incoming one causes no write
            // and no notification.
            if (!string.IsNullOrEmpty(setting) && setting != currentSetting)
            {
                RegistryHelper.RegistrySetValue(Registry.CurrentUser,
                                        ProtocolResource.TerminalSettingsKey,
                                        ProtocolResource.TerminalSettingsValue,
                                        setting);
                RegistryHelper.NotifySettingsChanged();
            }
        }

        /// <summary>
        /// Uninstalls the installed cabs listed in the uninstall node.
        /// </summary>
        private void UninstallCabs()
        {
            XmlElement uninstallElement = GetUninstallNode();
            if (uninstallElement == null)
            {
                return;
            }

            // The installed list is read once, before the loop, and each listed name is checked
            // against it.
            IList<string> installedCabs = RegistryHelper.ListCabs();
            foreach (XmlNode childNode in uninstallElement.ChildNodes)
            {
                // Nodes such as text have null Attributes and are skipped. A name is uninstalled
                // only if it is non-empty and appears in the installed list.
                if (childNode.Attributes == null)
                    continue;

                XmlNode nameAttribute = childNode.Attributes.GetNamedItem(ProtocolResource.CabNameAttribute);
                if (nameAttribute != null)
                {
                    string cabName = nameAttribute.Value;
                    if (!string.IsNullOrEmpty(cabName) && installedCabs.Contains(cabName))
                    {
                        UninstallCab(cabName);
                    }
                }
            }
        }

        /// <summary>
        /// Uninstalls the cab.
        /// </summary>
        /// <param name="cabName">The cab name.</param>
        private static void UninstallCab(string cabName)
        {
            // An empty name returns at once, without any registry lookup.
            if (string.IsNullOrEmpty(cabName))
            {
                return;
            }

            string installPath = RegistryHelper.GetCabInstallPath(cabName);
            string installType = RegistryHelper.GetCabInstallType(cabName);
            // An empty or default install type goes to CabHelper.Uninstall, even when the install
            // path is empty. Any other type removes the application only when its install path
            // exists as a file; otherwise nothing happens.
            if (string.IsNullOrEmpty(installType) || installType == ProtocolResource.DefaultInstallType)
            {
                CabHelper.Uninstall(installPath, cabName);
                return;
            }

            if (!string.IsNullOrEmpty(installPath) && File.Exists(installPath))
            {
                RegistryHelper.RemoveApplication(cabName);
            }
        }

        /// <summary>
        /// Deletes the directories.
        /// </summary>
        /// <param name="dir">The dir.</param>
        /// <param name="files">The files.</param>
        private void DeleteDirectories(string dir, List<string> files)
        {
            // Depth first: subdirectories are handled before this directory's files. For A holding
            // a.txt and subdirectory B holding b.txt, the list becomes A\B\b.txt, then A\a.txt.
            // Exceptions from GetDirectories or GetFiles are not caught here and leave
            // ProcessDeleteFilesAndFolders.
            string[] dirs = Directory.GetDirectories(dir);
            for (int i = 0; i < dirs.Length; ++i)
            {
                string currDir = dirs[i];
                DeleteDirectories(currDir, files);
            }

            string[] filesarr = Directory.GetFiles(dir);
            for (int i = 0; i < filesarr.Length; ++i)
            {
                string file = filesarr[i];
                files.Add(file);
            }
        }

        /// <summary>
        /// Removes the files node.
        /// </summary>
        private void RemoveFilesNode(XmlElement rmvNode, string[] files)
        {
            // Each file is skipped if it has vanished or is marked to keep. Otherwise a COM helper
            // unregisters it when it self-registers, the helper is disposed, and the file is
            // deleted.
            for (int i = 0; i < files.Length; ++i)
            {
                ICOMHelper comHelp = null;
                string currFile = files[i];                
                if (!File.Exists(currFile))
                    continue;

                if (EvaluateElement(rmvNode, currFile))
                    continue;               
                
                // Any exception from creating the helper, unregistering or deleting is written to
                // Error with the file path and exception text, and the loop moves on to the next
                // file.
                try
                {
                    comHelp = COMHelperFactory.Create(currFile, true);
                    try
                    {
                        if (comHelp.ShouldSelfRegister())
                            comHelp.SelfUnregister();
                    }
                    finally
                    {
                        if (comHelp != null)
                        {
                            comHelp.Dispose();
                        }
                    }

                    // This is reached only if unregistration did not throw. The finally above
                    // disposes the helper either way, but an exception skips this delete and jumps
                    // to the catch.
                    File.Delete(currFile);
                }
                catch (Exception ex)
                {
                    CommandParser.Error = string.Format(CultureInfo.CurrentCulture, DeleteFileMessageFormat, currFile, ex.ToString());
                }
            }
        }

        /// <summary>
        /// Evaluates the element.
        /// </summary>
        /// <param name="rmvNode">The RMV node.</param>
        /// <param name="file">The file.</param>
        private bool EvaluateElement(XmlElement rmvNode, string file)
        {
            // Returning true means keep the file. It looks up a node for the bare file name inside
            // rmvNode and returns true when that node's DeleteAttribute is non-empty. For
            // C:\x\sub\app.dll the lookup uses "app.dll", so files with the same name in different
            // subfolders get the same answer.
            if (rmvNode == null)
                return false;

            string fileName = Path.GetFileName(file);
            XmlElement node = GetInnerNode(rmvNode, fileName);
            if (node == null)
                return false;

            return !string.IsNullOrEmpty(node.GetAttribute(ProtocolResource.DeleteAttribute));
        }

        #region Setup Commands

        /// <summary>
        /// Gets the Uninstall node.
        /// </summary>        
        private XmlElement GetUninstallNode()
        {
            // CommandEnum values are passed through ToString(), which yields the member name, for
            // example "UninstallCab".
            return CommandParser.GetNode(CommandEnum.UninstallCab.ToString(),
                                                ProtocolResource.TypeAttribute,
                                                ProtocolResource.ProductName,
                                                true);
        }

        /// <summary>
        /// Gets the node attribute from name.
        /// </summary>
        /// <returns>
        /// The setting attribute of the terminal settings node
        /// </returns>
        private string GetNodeAttributeFromName()
        {
            // Its result is what UpdateTerminalSettings compares with the stored registry value.
            return CommandParser.GetNodeAttributeFromName(CommandEnum.TerminalSettings.ToString(),
                                                ProtocolResource.TerminalSettingAttribute);
        }

        /// <summary>
        /// Gets the directory info node.
        /// </summary>
        /// <returns>The XML element for the Directory node</returns>
        private XmlElement GetDirectoryInfoNode()
        {
            return CommandParser.GetNode(CommandEnum.DirectoryInfo.ToString(),
                                                ProtocolResource.DirectoryAttribute,
                                                CommandEnum.DirectoryInfo.ToString(),
                                                true);
        }

        /// <summary>
        /// Gets the font link node.
        /// </summary>
        /// <returns>The XML element containing the FontLink info</returns>
        private XmlElement GetFontLinkNode()
        {
            return CommandParser.GetNode(CommandEnum.FontLinkData.ToString(),
                                                ProtocolResource.Type,
                                                CommandEnum.FontLinkData.ToString(),
                                                true);
        }

        /// <summary>
        /// Gets the inner node.
        /// </summary>        
        /// <returns>The XML element contained within the element passed in.</returns>
        private XmlElement GetInnerNode(XmlElement node, string file)
        {
            // Called by EvaluateElement with a file name only, not a full path, and with false as
            // the final argument.
            return CommandParser.GetNode(node,
                                                ProtocolResource.ExcludeAttribute,
                                                ProtocolResource.Name,
                                                file,
                                                false);
        }
        #endregion

        /// <summary>
        /// Transfers the ready.
        /// </summary>
        protected virtual void TransferReady()
        {
            // Virtual, so derived classes can override it. It calls RegistryHelper.RegFlush after
            // the response types are set.
            FireMessageReceiving(new ObjectEventArgs(BackupFileMessageFormat));
            CommandParser.CommandType = CommandTypes.Response;
            CommandParser.ResponseType = CommandTypes.TransferReady;
            RegistryHelper.RegFlush();
        }

        /// <summary>
        /// Writes the error command.
        /// </summary>
        private void WriteErrorCommand()
        {
            // This compares the inherited CommandType string, not the parser's enum. An empty
            // string gives the invalid-command message, while any other value, including null,
            // gives the unknown-exception message.
            if (CommandType == string.Empty)
            {
                CommandParser.Error = InvalidCommandReceivedMessage;
            }
            else
            {
                CommandParser.Error = UnknownExceptionMessage;
            }
        }
    }
}
