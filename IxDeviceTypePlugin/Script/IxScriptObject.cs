/*
 * Gives automation scripts a way to edit an IX project: tags, screens, alarms, data loggers,
 * recipes, reports, referenced assemblies and project items. Every call goes through the private
 * Ix property. When the script runs in a solution part or during a build, Ix uses the already open
 * channel; otherwise it opens the project once and caches the service. Import methods first
 * resolve paths against the Device. They then run the file through XmlFileParser with the
 * SolutionProperty values, rename the output to .hmi/.screen and hand it to the service. Many
 * edits are also recorded in ScriptActions.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Script;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.CoDeSysDeviceTypePlugin.AutomationSolution;
using TelriRa.IxDeviceTypePlugin.Properties;
using TelriRa.Common.Messages;
using TelriRa.IxDeviceTypePlugin.Api;
using Microsoft.Practices.ServiceLocation;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Data;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Alarm;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Screen;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Services;

#endregion

namespace TelriRa.IxDeviceTypePlugin.Script
{
    /// <summary>
    /// The integration plugin script object- part of the MEF extensibility plugin service, accessible by scripts
    /// </summary>
    [Export(typeof(IScriptObject))]
    public class IxScriptObject : ScriptObject
    {
        /// <summary>
        /// Supplies both the already open channel (used by Ix) and the per-path channel (used by
        /// OpenProject).
        /// </summary>
        private readonly IIxApiService _ixApiService;
        private readonly ILoggerFacade _logger;
        private readonly IDeviceResourceService _resourceService;
        private readonly IMessageService _messageService;
        private readonly IUserSettings _userSettings;
        private readonly IProjectPropertiesService _projectPropertiesService;
        /// <summary>
        /// Not readonly because Ix fills it lazily on first use outside a solution-part or building
        /// context. It is never reset, so later calls keep using the same opened project.
        /// </summary>
        private IProjectService _projectService;

        /// <summary>
        /// The constructor
        /// </summary>
        [ImportingConstructor]
        public IxScriptObject(IIxApiService ixApiService, ILoggerFacade loggerFacade, IDeviceResourceService deviceResourceService,
                                IMessageService messageService, IUserSettings userSettings, IProjectPropertiesService projectPropertiesService)
        {
            // _projectService is deliberately left unset here; the Ix property opens the project
            // on demand.
            Name = Resources.IxName;
            _messageService = messageService;
            _projectPropertiesService = projectPropertiesService;
            _ixApiService = ixApiService;
            _resourceService = deviceResourceService;
            _userSettings = userSettings;
            _logger = loggerFacade;
        }




        #region IxScriptObject API

        #region ImportProjectItem

        /// <summary>
        /// Import a file
        /// </summary>
        /// <param name="path">The screen file to import.</param>
        public void ImportScreen(string path)
        {
            // The message shows the path as the script passed it, before it is resolved against
            // the Device.
            _messageService.AddMessage(Resources.ImportScreenMessageTitle,
                string.Format(Resources.ImportScreenMessageText, path), LogLevel.Information);

            // The .hmi project file is expected next to the screen file with the same base name,
            // e.g. "screens/Main.screen" resolves to ".../screens/Main.hmi".
            var filePath = _resourceService.GetAbsoluteResourcePath(path, Device);
            var projectScreenFilePath = Path.ChangeExtension(filePath, ".hmi");

            //project settings replacement
            var projectXmlStr = new XmlFileParser { FilePath = projectScreenFilePath }.ReplaceTextInFile(Properties.OfType<SolutionProperty>());
            // ReplaceTextInFile returns the path of the processed copy. Its extension is changed
            // to .hmi and the file is moved there; File.Move throws if that target already exists.
            var dest = Path.ChangeExtension(projectXmlStr, ".hmi");
            System.IO.File.Move(projectXmlStr, dest);

            // The .screen file goes through the same property replacement. Its copy is placed next
            // to the moved .hmi with the same base name, and File.Copy without overwrite throws if
            // it exists.
            var screenFilePath = Path.ChangeExtension(filePath, ".screen");
            var screenXmlStr = new XmlFileParser { FilePath = screenFilePath }.ReplaceTextInFile(Properties.OfType<SolutionProperty>());
            var importScreenFilePath = Path.ChangeExtension(dest, ".screen");
            System.IO.File.Copy(screenXmlStr, importScreenFilePath);

            // The DTO points at the processed copy, not at the resource file the script named.
            var screens = new List<ScreenDto> { new ScreenDto { FilePath = importScreenFilePath } };

            // Writes a freshly replaced .screen beside the processed project file, named after it,
            // overwriting any existing file.
            SetScreenToIx(filePath, Path.GetFileName(projectXmlStr), Path.GetDirectoryName(projectXmlStr));
            // Brings the source's lib folder along next to the imported screen so the screen's
            // library files sit beside it.
            CopyLibraryFolder(filePath, importScreenFilePath);

            _logger.Info(Resources.ImportOneFileMessageStart + Path.GetFileName(filePath), Resources.Name, Resources.IxName);

            // The prefix is reset to empty before importing, as AddTag also does before adding a
            // tag.
            Ix.SetNamingPrefix(string.Empty);
            // Only the first result is examined; FirstOrDefault gives null when the service
            // returns none.
            var result = Ix.SetScreens(screens).FirstOrDefault(); //import screen

            // A script action is recorded only for a successful import, using ActualName, which
            // the service may have changed from the file name.
            if (result != null)
            {
                if (result.Succeeded)
                    ScriptActions.Add(new IxAddScreenScriptActionInfo { ScreenName = result.ActualName });
            }
        }
        /// <summary>
        /// Add a referenced dll to the Ix project.
        /// </summary>
        /// <param name="path">OEM library path</param>
        public void AddReferencedAssembly(string path)
        {
            // Unlike RemoveReferencedAssembly, the path is resolved against the Device first, and
            // the message shows the absolute path.
            var absolutePath = _resourceService.GetAbsoluteResourcePath(path, Device);
            _messageService.AddMessage(Resources.AddReferencedAssemblyMessageTitle, string.Format(Resources.AddReferencedAssemblyMessageTextArg, absolutePath), LogLevel.Information);
            // The action is recorded only when the service reports true.
            if(Ix.AddReferencedAssembly(absolutePath))
                ScriptActions.Add(new IxAddReferencesAssemblyScriptInfo { AssemblyPath = absolutePath});
        }

        /// <summary>
        /// Passes the path through unresolved and records no script action.
        /// </summary>
        internal void RemoveReferencedAssembly(string path)
        {
            _messageService.AddMessage(Resources.RemoveReferencedAssemblyMessageTitle, string.Format(Resources.RemoveReferencedAssemblyMessageTextArg, path), LogLevel.Information);
            Ix.RemoveReferencedAssembly(path);
        }

        /// <summary>
        /// path is the source file with any extension, name gives the target base name and
        /// directory the target folder. For example, path ".../Main.xml", name "a1.hmi" and
        /// directory "/tmp" copy the processed ".../Main.screen" to "/tmp/a1.screen".
        /// </summary>
        private void SetScreenToIx(string path, string name, string directory)
        {
            var screenFilePath = Path.ChangeExtension(path, ".screen");
            var screenFileName = Path.ChangeExtension(name, ".screen");
            var dest = Path.Combine(directory, screenFileName);

            // If there is no .screen file next to the source, nothing is copied and no error is
            // raised.
            if (!System.IO.File.Exists(screenFilePath))
                return;

            //project settings replacement
            var screenXmlStr = new XmlFileParser { FilePath = screenFilePath }.ReplaceTextInFile(Properties.OfType<SolutionProperty>());
            System.IO.File.Copy(screenXmlStr, dest,true);
        }


        /// <summary>
        /// Copies only the top-level files of "lib" next to source into "lib" next to target,
        /// overwriting them. Subfolders are not copied, and the method returns early if the source
        /// has no lib folder.
        /// </summary>
        private static void CopyLibraryFolder(string source, string target)
        {
            var dirPath = Path.Combine(Path.GetDirectoryName(source), "lib");
            if (!System.IO.Directory.Exists(dirPath)) return;
            var libDirectory = Path.Combine(Path.GetDirectoryName(target), "lib");
            if (!System.IO.Directory.Exists(libDirectory))
                System.IO.Directory.CreateDirectory(libDirectory);

            foreach (var file in System.IO.Directory.EnumerateFiles(dirPath))
            {
                System.IO.File.Copy(file, Path.Combine(libDirectory, Path.GetFileName(file)), true);
            }
        }
        #endregion

        #endregion


        #region Properties

        #region Project

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the open channel is used when the context is a
        /// SolutionPart, or an IIxBuildable that is building. That channel is fetched again on
        /// every access. In every other case ScriptContext must be an IIxBuildable, because
        /// OpenProject reads its FilePath.
        /// </summary>
        private IProjectService Ix
        {
            get
            {
                var buildable = ScriptContext as IIxBuildable;
                if (ScriptContext is SolutionPart || buildable != null && buildable.IsBuilding)
                {
                    return _ixApiService.GetOpenIxApiCommunicationChannel().Service;
                }

                if (_projectService == null)
                    _projectService = OpenProject(buildable).Service;

                return _projectService;
            }
        }

        /// <summary>
        /// Reads the loaded project on each access, which may open the project the first time.
        /// </summary>
        public string ProjectFilePath => Ix.GetLoadedProject().ProjectPath;

        /// <summary>
        /// Shortcut property to the IX project directory.
        /// </summary>
        public string ProjectPath => Path.GetDirectoryName(ProjectFilePath);

        /// <summary>
        /// The setting holds a file path, and only its directory is returned; IxDefaultPath is used
        /// when the setting is absent.
        /// </summary>
        public string IxPath => Path.GetDirectoryName(_userSettings.GetPropertyOrDefault(BundleNames.IxPath, IxExternalTool.IxDefaultPath));

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// The action is recorded whenever the service call returns. The data area is always
        /// Unknown, and the data type defaults to UINT16.
        /// </summary>
        public void AddTag(string name, string address, string dataType = "UINT16", string comment = null)
        {
            Ix.SetNamingPrefix(string.Empty);
            Ix.AddTag(name, IxApiDataArea.Unknown, address, dataType, comment);

            ScriptActions.Add(new IxAddTagScriptActionInfo { TagName = name });
        }

        public void AddTag(string name)
        {
            string address = name.Replace("Retain.", "IO://%MW");

            AddTag(name, address, "DINT", null);
        }


        /// <summary>
        /// Deletions and the simpler add methods below call the service directly and record no
        /// script action.
        /// </summary>
        public void DeleteScreen(string screenName)
        {
            Ix.DeleteScreen(screenName);
        }

        public void AddAlarmGroup(string groupName)
        {
            Ix.AddAlarmGroup(new AlarmGroupDto(groupName));
        }

        public void AddAlarmItem(string groupName, string name, string alarmText, string dataConnection, string comparerType,
            object triggerValue)
        {
            // Any exception is reported as an error message naming the alarm text and is not
            // rethrown, so the script continues and no action is recorded.
            try
            {
                Ix.AddAlarmItem(new AlarmItemDto(groupName, name, alarmText, dataConnection) { TriggerValue = triggerValue, ComparerType = comparerType });
                ScriptActions.Add(new IxAddAlarmItemScriptActionInfo
                {
                    AlarmGroupName = groupName,
                    AlarmName = name
                });
            }
            catch (Exception)
            {
                _messageService.AddMessage("Fail to AddAlarmItem", string.Format("{0} into group", alarmText), LogLevel.Error);
            }
        }

        /// <summary>
        /// Defaults to a 1000 interval with an empty trigger connection; LogIntervall is the DTO's
        /// own property name.
        /// </summary>
        public void AddDataLogger(string name, int logInterval = 1000, string triggerDataConnection = "")
        {
            Ix.AddDataLogger(new DataLoggerDto { Name = name, LogIntervall = logInterval, TriggerDataConnection = triggerDataConnection });
        }

        public void AddLogItem(string dataLoggerName, string dataConnection)
        {
            Ix.AddLogItem(dataLoggerName, new LogItemDto { DataConnection = dataConnection });
        }

        public void AddRecipe(string recipeName)
        {
            Ix.AddRecipe(new RecipeDto { Name = recipeName });
        }

        public void AddRecipeItem(string recipeName, string recipeItemName, string dataConnection)
        {
            Ix.AddRecipeItem(recipeName, new RecipeItemDto { Name = recipeItemName, DataConnection = dataConnection });
        }

        public void AddReport(string reportName, string reportTemplateFilePath)
        {
            // The template path is resolved against the Device like the other resource paths; only
            // the name goes into the DTO.
            var path = _resourceService.GetAbsoluteResourcePath(reportTemplateFilePath, Device);
            Ix.AddReport(new ReportDto { Name = reportName }, path);
        }

        /// <summary>
        /// The delete methods return the service's result unchanged.
        /// </summary>
        public bool DeleteAlarmGroup(string name)
        {
            return Ix.DeleteAlarmGroup(name);
        }

        public bool DeleteAlarmItem(string groupName, string name)
        {
            return Ix.DeleteAlarmItem(groupName, name);
        }

        public bool DeleteController(string name)
        {
            return Ix.DeleteController(name);
        }

        public bool DeleteDataLogger(string name)
        {
            return Ix.DeleteLogger(name);
        }

        public bool DeleteLogItem(string dataLoggerName, string logItemName)
        {
            return Ix.DeleteLogItem(dataLoggerName, logItemName);
        }

        public bool DeleteRecipe(string name)
        {
            return Ix.DeleteRecipe(name);
        }

        public bool DeleteRecipeItem(string recipeName, string recipeItemName)
        {
            return Ix.DeleteRecipeItem(recipeName, recipeItemName);
        }

        public bool DeleteReport(string name)
        {
            return Ix.DeleteReport(name);
        }

        public bool DeleteTag(string name)
        {
            return Ix.DeleteTag(name);
        }

        public bool ImportProjectItem(string filePath)
        {
            // Only the settings file gets this check. It is refused with a warning and false when
            // the project folder already has one, so the existing file is never replaced.
            if (Path.GetFileName(filePath) == Settings.Default.SettingName)
            {
                if (System.IO.File.Exists(Path.Combine(Path.GetDirectoryName(Ix.GetLoadedProject().ProjectPath), Settings.Default.SettingName
                    )))
                {
                    _messageService.AddMessage(Resources.MessageServiceMessageTitle,
                                               Resources.ImportProjectItemMessageSettingFile, LogLevel.Warning);
                    return false;
                }
            }

            var path = _resourceService.GetAbsoluteResourcePath(filePath, Device);
            // Same replace-then-rename step as ImportScreen: the processed copy is moved to a .hmi
            // file that the service imports.
            var xmlStr = new XmlFileParser { FilePath = path }.ReplaceTextInFile(Properties.OfType<SolutionProperty>());

            var dest = Path.ChangeExtension(xmlStr, ".hmi");

            System.IO.File.Move(xmlStr, dest);

            // Also carries over a matching .screen file from next to the source, if present.
            SetScreenToIx(path, Path.GetFileName(xmlStr), Path.GetDirectoryName(xmlStr));

            _messageService.AddMessage(Resources.ImportProjectItemMessageTitle,
                string.Format(Resources.ImportProjectItemMessageText, filePath), LogLevel.Information);

            // The result is used without a null check, and the action is recorded with ActualName
            // even when the import did not succeed.
            var result = Ix.ImportProjectItem(dest);

            ScriptActions.Add(new IxImportProjectItemScriptActionInfo { Name = result.ActualName });

            return result.Succeeded;
        }

        public void ImportFiles()
        {
            // Only a SolutionPart context has files to extract; any other context makes this a
            // no-op.
            var solutionPart = ScriptContext as SolutionPart;

            if (solutionPart == null)
            {
                return;
            }
            // Each file that has ObjectInfo is treated as a zip archive at its RelativePath.
            var filesNotYetExtracted = solutionPart.Files.Where(x => x.ObjectInfo != null).Select(x => x.ObjectInfo);

            foreach (var fileModel in filesNotYetExtracted)
            {
                var path = _resourceService.GetAbsoluteResourcePath(fileModel.RelativePath, Device);
                try
                {
                    //Create a new folder inside the Temp folder to extract the files in a specific folder
                    var temporaryFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    // A random folder per archive keeps entries from different archives apart.
                    System.IO.Directory.CreateDirectory(temporaryFolder);

                    using (var declarationZip = ZipFile.OpenRead(path))
                    {
                        foreach (var entry in declarationZip.Entries)
                        {
                            // entry.Name drops any folder part, so all entries land flat in one
                            // folder. ExtractToFile without overwrite throws on a duplicate name,
                            // which ends this archive through the catch below.
                            entry.ExtractToFile(Path.Combine(temporaryFolder, entry.Name));
                        }
                    }
                    // Only names ending in ".screen" (ordinal, case-sensitive) are imported.
                    // ImportScreen then expects the matching .hmi from the same archive in this
                    // folder.
                    foreach (var extractedFilePath in System.IO.Directory.EnumerateFiles(temporaryFolder).Where(x => x.EndsWith(".screen")))
                    {
                        ImportScreen(extractedFilePath);
                    }
                }
                catch (Exception)
                {
                    // A failure ends only the current archive; screens imported from it earlier
                    // stay, and the loop moves on to the next file.
                    _messageService.AddMessage(string.Format("Failed to extract files from {0}", path), LogLevel.Error);
                }
            }
        }

        private IIxApiCommunicationChannel OpenProject(IIxBuildable x)
        {
            // The buildable's FilePath is taken relative to the current project's folder.
            var projectFilePath = Path.Combine(_projectPropertiesService.ProjectPath, x.FilePath);

            // A missing project file is first built synchronously; Wait blocks until the build
            // finishes.
            if (!System.IO.File.Exists(projectFilePath))
                ServiceLocator.Current.GetInstance<IBuildService>().BuildAsync(new[] { x }, new [] { typeof(IIxBuildable) }).Wait();


            var ixApiCommunicationChannel = _ixApiService.GetPluginCommunicationChannelFromPath(projectFilePath, true, true);

            // The project is opened on the new channel, and the caller keeps its Service.
            ixApiCommunicationChannel.Service.OpenProject(projectFilePath);

            return ixApiCommunicationChannel;
        }

        public void DeleteProjectItem(string filename)
        {
            Ix.DeleteProjectItem(filename);
        }

        #endregion

        #region IxProject properties
        /// <summary>
        /// These properties query the service on every access and cache nothing.
        /// </summary>
        public IEnumerable<DataItemDto> Tags=> Ix.GetTags();


        public IList<DataLoggerDto> DataLoggers => Ix.GetDataLoggers();


        public IEnumerable<RecipeDto> Recipes => Ix.GetRecipes();


        public IEnumerable<ScreenDto> Screens => Ix.GetScreens();


        public IEnumerable<ReportDto> Reports => Ix.GetReports();


        public IEnumerable<AlarmGroupDto> AlarmGroups => Ix.GetAlarmGroups();

        #endregion

    }
}
