using System;
using System.Linq;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using Microsoft.Practices.ServiceLocation;
using System.IO;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Script;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.CoDeSysDeviceTypePlugin.AutomationSolution;
using TelriRa.CoDeSysPlugin.Contract;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysDeviceTypePlugin.Script
{
    /// <summary>
    /// Each mutating call is forwarded to the CODESYS plug-in service. Some calls also record a
    /// script action describing the change.
    /// </summary>
    public class CoDeSysScriptObject : ScriptObject
    {
        private readonly IPluginService pluginService;

        private readonly IDeviceResourceService deviceResourceService;
        private readonly IUserSettings userSettings;
        private readonly IProjectPropertiesService projectPropertiesService;

        private IPluginCommunicationChannel pluginCommunicationChannel;


        public CoDeSysScriptObject(IPluginService pluginService, IDeviceResourceService deviceResourceService,
            IUserSettings userSettings, IProjectPropertiesService projectPropertiesService)
        {
            Name = "codesys";
            this.projectPropertiesService = projectPropertiesService;
            this.deviceResourceService = deviceResourceService;
            this.pluginService = pluginService;
            this.userSettings = userSettings;
        }

        /// <summary>
        /// Gets the path to the Codesys installation folder.
        /// </summary>
        public string CodesysPath
        {
            // The setting holds a file path, and GetDirectoryName strips the last segment. For
            // example, "C:\X\CODESYS.exe" gives "C:\X".
            get { return Path.GetDirectoryName(userSettings.GetPropertyOrDefault(CoDeSysExternalTool.CodesysPathKey, CoDeSysExternalTool.DefaultCodesysPath)); }
        }

        /// <summary>
        /// Gets the path to the solution in Codesys
        /// </summary>
        public string ProjectPath
        {
            // This reads the currently open channel directly, so it never opens or builds a
            // solution the way CurrentPluginCommunicationChannel can.
            get { return pluginService.GetOpenPluginCommunicationChannel().Service.GetProjectPath();}
        }

        /// <summary>
        /// Add a new variable to a global variable list (GVL)
        /// </summary>
        /// <param name="objectName"> The Codesys path of the gvl (including project name)</param>
        /// <param name="name"> The name of the new global variable</param>
        /// <param name="type"> The type of the new global variable</param>
        /// <param name="comment"> An optional comment to add to the variable declaration</param>
        public void AddGlobalVariable(string objectName, string name, string type, string comment)
        {
            // The action is recorded only after the service call returns. If the call throws,
            // ScriptActions stays unchanged.
            CurrentPluginCommunicationChannel.Service.AddGlobalVariable(objectName, name, type, comment);
            ScriptActions.Add(new CoDeSysAddGlobalVariableScriptActionInfo
            {
                GvlName = objectName,
                VariableName = name
            });
        }

        public void AddVariableToSymbolConfiguration(string pou, string variableName)
        {
            // Unlike AddGlobalVariable, this records no script action.
            CurrentPluginCommunicationChannel.Service.AddVariableToSymbolConfiguration(pou, variableName);
        }

        /// <summary>
        /// Check if the object is located anywhere below the Application object.
        /// </summary>
        public bool ObjectExists(string name)
        {
            return CurrentPluginCommunicationChannel.Service.ObjectExists(name);
        }

        /// <summary>
        /// Import an XML file exported from codesys into this project.
        /// </summary>
        /// <param name="path">The path to the XML file, can be an absolute path or relative path. If the latter, relative means to the device's folder.</param>
        public Guid[] ImportFile(string path, bool shared = false)
        {
            Guid[] guids;
            int guidIndex;
            // A relative path is resolved against the device's folder.
            var absolutePath = deviceResourceService.GetAbsoluteResourcePath(path, Device);

            var xmlFileParser = new XmlFileParser
            {
                FilePath = absolutePath
            };

            // Solution properties are substituted into the XML first. The service receives the
            // updated XML text, not the file path.
            string updatedFile = xmlFileParser.SetProperties(Properties.OfType<SolutionProperty>().ToList());

            // Shared imports go into a folder named after the solution type. ScriptContext must
            // then be a SolutionPart, or the cast throws InvalidCastException.
            if (shared)
            {
                CurrentPluginCommunicationChannel.Service.SetCurrentImportFolder(((SolutionPart)ScriptContext).SolutionTypeName);
            }
            else
            {
                // Resetting here stops a non-shared import from landing in a folder left set by an
                // earlier shared import.
                CurrentPluginCommunicationChannel.Service.SetCurrentImportFolder(String.Empty);
            }

            //Update xml file, for example in the case of device properties being set as XmlProperties

            guids = CurrentPluginCommunicationChannel.Service.ImportXmlNative(updatedFile);

            // One action is recorded per imported object, each carrying the source path and the
            // shared flag.
            for (guidIndex = 0; guidIndex < guids.Length; guidIndex++)
            {
                Guid guid = guids[guidIndex];

                var addObjectActionInfo = new CoDeSysAddObjectScriptActionInfo
                {
                    Path = absolutePath,
                    ObjectGuid = guid.ToString(),
                    Shared = shared
                };

                ScriptActions.Add(addObjectActionInfo);
            }

            if (shared)
            {
                CurrentPluginCommunicationChannel.Service.SetCurrentImportFolder(String.Empty);
            }
            return guids;
        }

        /// <summary>
        /// This does nothing unless ScriptContext is a SolutionPart. Plain files are imported
        /// first, then POUs (each added to MainTask), libraries, function blocks, structs and
        /// enums.
        /// </summary>
        public void ImportFiles()
        {
            var solutionPart = ScriptContext as SolutionPart;
            if (solutionPart == null)
            {
                return;
            }
            // Files without ObjectInfo are imported as plain XML using their own shared flag.
            foreach (var file in solutionPart.Files.Where(file => file.ObjectInfo == null))
            {
                ImportFile(file.RelativeUri, file.Shared);
            }

            var objects = solutionPart.Files.Where(file => file.ObjectInfo != null).Select(file => file.ObjectInfo).ToArray();
            var sp = solutionPart;

            foreach (var pouObject in objects.OfType<CodesysPouObject>())
            {
                ImportFile(pouObject.RelativePath, false);

                // A solution property named after the POU supplies the name added to the task,
                // otherwise the POU's own name is used. A matching property that is not a
                // SolutionProperty makes the cast throw.
                SolutionProperty uniqueProperty = (SolutionProperty)sp.Properties.FirstOrDefault(p => p.Name == pouObject.Name);
                if (uniqueProperty != null)
                {
                    AddPouToTask("MainTask", uniqueProperty.Value);
                }
                else
                {
                    AddPouToTask("MainTask", pouObject.Name);
                }
            }

            foreach (var libraryObject in objects.OfType<CodesysLibraryObject>())
            {
                var absolutePath = deviceResourceService.GetAbsoluteResourcePath(libraryObject.RelativePath, Device);
                // Libraries are installed from their absolute path rather than imported as XML,
                // and they record no script action.
                CurrentPluginCommunicationChannel.Service.InstallAndAddLibrary(absolutePath);
            }

            foreach (var fbObject in objects.OfType<CodesysFunctionBlockObject>())
            {
                ImportFile(fbObject.RelativePath, false);
            }

            foreach (var structObject in objects.OfType<CodesysStructObject>())
            {
                ImportFile(structObject.RelativePath, false);
            }

            foreach (var enumObject in objects.OfType<CodesysEnumObject>())
            {
                ImportFile(enumObject.RelativePath, false);
            }
        }

        /// <summary>
        /// Remove a global variable from a global variable list (GVL)
        /// </summary>
        /// <param name="objectName"> The Codesys path of the gvl (including project name)</param>
        /// <param name="name"> The variable name</param>
        public void RemoveGlobalVariable(string objectName, string name)
        {
            CurrentPluginCommunicationChannel.Service.RemoveGlobalVariable(objectName, name);
        }

        public void AddPouToTask(string task, string pou)
        {
            CurrentPluginCommunicationChannel.Service.AddPouToTask(task, pou);
            ScriptActions.Add(new CoDeSysAddPouToTaskActionInfo
            {
                TaskName = task,
                PouName = pou,
            });
        }

        public void RemovePouFromTask(string task, string pou)
        {
            CurrentPluginCommunicationChannel.Service.RemovePouFromTask(task, pou);
        }

        /// <summary>
        /// Deletes the object by Guid if the object exists
        /// </summary>
        /// <param name="objectGuid"></param>
        public void DeleteObjectByGuid(string objectGuid)
        {
            Guid guid;
            // A string that is not a GUID is ignored without error, and so is a GUID with no
            // matching object.
            if (!Guid.TryParse(objectGuid, out guid))
            {
                return;
            }

            if (CurrentPluginCommunicationChannel.Service.ObjectExistsByGuid(guid))
            {
                CurrentPluginCommunicationChannel.Service.DeleteObjectByGuid(guid);
            }
        }



        /// <summary>
        /// Solution parts, and buildables that are currently building, always use the shared open
        /// channel. Any other context opens its solution once and caches the channel for the
        /// lifetime of this object. In that case ScriptContext must be an ICoDeSysBuildable,
        /// because OpenBuildableSolution dereferences it.
        /// </summary>
        private IPluginCommunicationChannel CurrentPluginCommunicationChannel
        {
            get
            {
                var buildable = ScriptContext as ICoDeSysBuildable;
                var solutionPart = ScriptContext as SolutionPart;
                if (solutionPart != null || (buildable != null && buildable.IsBuilding))
                {
                    return pluginService.GetOpenPluginCommunicationChannel();
                }

                return pluginCommunicationChannel ?? (pluginCommunicationChannel = OpenBuildableSolution(buildable));
            }
        }


        private IPluginCommunicationChannel OpenBuildableSolution(ICoDeSysBuildable buildable)
        {
            // FilePath is relative to the portal project folder.
            string codesysSolutionPath = Path.Combine(projectPropertiesService.ProjectPath, buildable.FilePath);
            // The build is waited on synchronously, blocking the calling thread. A failure
            // surfaces as an AggregateException from Wait().
            if (!File.Exists(codesysSolutionPath))
            {
                // Build if the expected output (solution) file doesn't exist...
                ServiceLocator.Current.GetInstance<IBuildService>().BuildAsync(new[]{buildable}, new []{typeof(ICoDeSysBuildable)}).Wait();
            }
            var pluginCommunicationChannel = pluginService.GetPluginCommunicationChannelFromPath(codesysSolutionPath, true, true);

            // The project is opened before the channel is returned and cached, so callers always
            // get a channel with this solution loaded.
            pluginCommunicationChannel.Service.OpenProject(CodeSysPluginHost.DeviceTaskSetup, codesysSolutionPath);

            return pluginCommunicationChannel;
        }
    }
}
