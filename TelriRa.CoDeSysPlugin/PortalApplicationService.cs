/*
 * Serves a remote Portal client that drives a CODESYS project through this plugin over WCF,
 * turning each service call into CODESYS object, project, library and gateway operations. Creating
 * or opening a project runs a shared setup path that sets the compiler version, the top PLC
 * device, its Application, boot settings, a PLC_PRG POU and optionally a symbol configuration.
 * Connection setup, I/O mapping, task, variable and DUT work is mostly handed to injected
 * services, and this class supplies the order of calls and the logging. State kept between calls
 * includes the device-to-guid map, the current import folder, the scan-in-progress flag and the
 * lazily cached build commands. Network scans run asynchronously: ScanNetwork starts them and two
 * callbacks report each device and completion to the Portal.
 */
namespace TelriRa.CoDeSysPlugin
{
    using _3S.CoDeSys.ApplicationObject;
    using _3S.CoDeSys.Core;
    using _3S.CoDeSys.Core.Commands;
    using _3S.CoDeSys.Core.Components;
    using _3S.CoDeSys.Core.LanguageModel;
    using _3S.CoDeSys.Core.Objects;
    using _3S.CoDeSys.Core.Online;
    using _3S.CoDeSys.Core.Options;
    using _3S.CoDeSys.Core.Views;
    using _3S.CoDeSys.DUTObject;
    using _3S.CoDeSys.PlcLogicObject;
    using _3S.CoDeSys.POUObject;
    using _3S.CoDeSys.ProjectArchive;
    using _3S.CoDeSys.SymbolConfigObject;
    using _3S.CoDeSys.TaskConfig;
    using _3S.CoDeSys.WorkspaceObject;
    using _3S.CoDeSys.LibManObject;
    using _3S.CoDeSys.VarDeclObject;
    using Portal.Api.Contract;
    using TelriRa.CoDeSysPlugin.Services;
    using TelriRa.CoDeSysPlugin.Services.Connections;
    using TelriRa.CoDeSysPlugin.Services.Objects;
    using TelriRa.CoDeSysPlugin.Services.Tasks;
    using TelriRa.CoDeSysPlugin.Variables;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    using ConnectionDto = Contract.Connection.ConnectionDto;
    using _3S.CoDeSys.TextDocument;
    using CodesysObjects;
    using System.ServiceModel;
    using _3S.CoDeSys.GVLObject;
    using _3S.CoDeSys.DeviceObject;
    using Contract;
    using System.Net;

    /// <summary>
    /// Class implementing the service created by the server (Device) which the client (Portal) uses to communicate with the Plugin.
    /// The <see cref="IPortalApplicationService"/> interface is shared between the Device and the Portal.
    /// </summary>
    [Export]
    [CLSCompliant(false)]
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant, IncludeExceptionDetailInFaults = true, MaxItemsInObjectGraph = int.MaxValue)]
    public class PortalApplicationService : IPortalApplicationService
    {
        /// <summary>
        /// Fixed guids that name CODESYS component types, commands and the workspace object; they
        /// are passed as keys to the component manager, command manager or object manager in the
        /// methods below.
        /// </summary>
        private static readonly Guid GuidApplicationObject = new Guid("{639B491F-5557-464c-AF91-1471BAC9F549}");
        private static readonly Guid GuidManagedLibraryManager = new Guid("{2846AD45-4AB1-4511-8FB7-FA0376C588D6}");
        private static readonly Guid GuidWorkspaceObject = new Guid("{6470A90F-B7CB-43ac-9AE5-94B2338B4573}");
        private static readonly Guid GuidCleanAllCommand = new Guid("{024a0dc9-987d-42be-add4-5775c60d128a}");
        private static readonly Guid GuidBuildCommands = new Guid("414200ce-c35b-4217-93a1-2d86f73732b0");
        private static readonly Guid GuidSymbolConfigObject = new Guid("{21d4fe94-4123-4e23-9091-ead220afbd1f}");
        private static readonly Guid GuidProjectArchiveService = new Guid("f23b52ad-f5ec-4785-bc13-f1fb7f998db5");
        /// <summary>
        /// Guid of the project-open command that OpenBcsToolsProject hands to the command manager,
        /// both as the command to fetch and as the key for its customized variant.
        /// </summary>
        private static readonly Guid OriginalOpenCommandGuid = new Guid("{9d09e965-6254-46fd-9c21-b27fd2e97b52}");

        /// <summary>
        /// Maps a device name to the guid of its object.
        /// </summary>
        private Dictionary<string, Guid> m_DeviceToGuidMapping;
        /// <summary>
        /// Maps a scanned device address string to the first name reported for it; DeviceCallback
        /// adds entries and ignores later names for an address already present, and nothing in this
        /// class removes entries.
        /// </summary>
        private readonly Dictionary<string, string> m_AddressToNameCache = new Dictionary<string, string>();

        /// <summary>
        /// Injected collaborators; this class orders the calls and logs, while the actual object
        /// editing happens inside these services.
        /// </summary>
        private readonly ILogService m_LogService;
        private readonly ICodesysDevicesService m_CodesysDevicesService;
        private readonly ICodesysObjectManager m_CodesysObjectManager;
        private readonly ICodesysLoginService m_CodesysLoginService;
        private readonly ITaskService m_TaskService;
        private readonly IVariablesService m_VariablesService;
        private readonly IObjectCreator m_ObjectCreator;
        /// <summary>
        /// All exported connection setups, each of which claims some connection DTOs in
        /// SetConnections and returns the device guids it configured.
        /// </summary>
        private readonly IConnectionSetup[] m_ConnectionSetups;
        private readonly ICodesysProjectService m_CodesysProjectService;
        private readonly IDutObjectGenerator m_DutObjectGenerator;
        private readonly IGlobalVariableService m_GlobalVariableService;
        private readonly IGatewayService m_GatewayService;

        /// <summary>
        /// Keeps track of the current import folder.
        /// </summary>
        private string m_CurrentImportFolder;
        /// <summary>
        /// Set by ScanNetwork and cleared by ScanComplete, so a new scan can first end an
        /// enumeration that is still running.
        /// </summary>
        private bool m_IsScanInProgress;
        /// <summary>
        /// Lazily filled caches for the two build commands; see the properties that fill them.
        /// </summary>
        private ICommand m_CodesysBuildProjectCommand;
        private ICommand m_BcsToolsBuildProjectCommand;

        /// <summary>
        /// MEF supplies every dependency; [ImportMany] gathers every exported IConnectionSetup into
        /// the array, and that array's order is the order SetConnections visits the setups.
        /// </summary>
        [ImportingConstructor]
        public PortalApplicationService(
            ILogService logService,
            ICodesysDevicesService codesysDevicesService,
            ICodesysObjectManager codesysObjectManager,
            ICodesysLoginService codesysLoginService,
            ITaskService taskService,
            IVariablesService variablesService,
            IObjectCreator objectCreator,
            ICodesysProjectService codesysProjectService,
            IDutObjectGenerator dutObjectGenerator,
            IGlobalVariableService globalVariableService,
            IGatewayService gatewayService,
            [ImportMany] IConnectionSetup[] connectionSetups)
        {
            m_LogService = logService;
            m_CodesysDevicesService = codesysDevicesService;
            m_CodesysObjectManager = codesysObjectManager;
            m_CodesysLoginService = codesysLoginService;
            m_TaskService = taskService;
            m_VariablesService = variablesService;
            m_ObjectCreator = objectCreator;
            m_CodesysProjectService = codesysProjectService;
            m_DutObjectGenerator = dutObjectGenerator;
            m_GatewayService = gatewayService;
            m_GlobalVariableService = globalVariableService;
            // The setups array is stored as given; SetConnections iterates it once per call.
            m_ConnectionSetups = connectionSetups;
        }

        /// <summary>
        /// Read through the project service on every access rather than cached, so it follows
        /// project open and close.
        /// </summary>
        private IProjects Projects
        {
            get
            {
                return m_CodesysProjectService.Projects;
            }
        }

        /// <summary>
        /// Re-read on each access, so after CloseCurrentProject or an open the next use already
        /// sees the new project, or null.
        /// </summary>
        private IProject CurrentProject
        {
            get
            {
                return m_CodesysProjectService.CurrentProject;
            }
        }

        /// <summary>
        /// Fetched from the component manager's system instances each time; SetCompilerVersion
        /// checks availability of ICompilerVersionManager before reading this.
        /// </summary>
        private static ICompilerVersionManager2 CompilerVersionManager
        {
            get
            {
                return ComponentManager.Singleton.InstanceFactory.GetSystemInstance<ICompilerVersionManager2>();
            }
        }

        /// <summary>
        /// Resolves on first use the commands registered under GuidBuildCommands and caches the
        /// element at index 0 for every later build on the CodeSysProfessional host.
        /// </summary>
        private ICommand CodesysBuildProjectCommand
        {
            get
            {
                if (m_CodesysBuildProjectCommand == null)
                {
                    var commands = SystemInstances.Engine.CommandManager.GetCommands(GuidBuildCommands);
                    m_CodesysBuildProjectCommand = commands[0];
                }
                return m_CodesysBuildProjectCommand;
            }
        }

        /// <summary>
        /// Same lookup as CodesysBuildProjectCommand, but caches the element at index 4 of the
        /// returned commands; BuildProject uses it for the BcsTools host.
        /// </summary>
        private ICommand BcsToolsBuildProjectCommand
        {
            get
            {
                if (m_BcsToolsBuildProjectCommand == null)
                {
                    var commands = SystemInstances.Engine.CommandManager.GetCommands(GuidBuildCommands);
                    m_BcsToolsBuildProjectCommand = commands[4];
                }
                return m_BcsToolsBuildProjectCommand;
            }
        }

        /// <summary>
        /// Applies the Portal's connection list to the project and returns, for each configured
        /// device name, the guid of its object. Steps run in order: reset the DUT cache, normalize
        /// names, register BFI struct types and the all-BFIs global, let each connection setup
        /// configure the DTOs it supports, adjust the top device, strip the EtherCAT POU from other
        /// tasks and finally generate the DUTs into the portal folder.
        /// </summary>
        public Dictionary<string, Guid> SetConnections(IEnumerable<ConnectionDto> connectionDtos)
        {
            // The DUT generator accumulates content between calls, so it is reset first so that
            // DUTs from an earlier connection list are not generated again.
            m_DutObjectGenerator.ResetCache();

            // The map is replaced on every call, so the returned dictionary holds only devices
            // configured by this call.
            m_DeviceToGuidMapping = new Dictionary<string, Guid>();

            if (connectionDtos == null)
            {
                throw new ArgumentNullException(nameof(connectionDtos));
            }

            try
            {
                // Materialized once so that the name rewrite below changes the same objects that
                // the Any checks and every setup's Where later enumerate; a lazy source could
                // otherwise yield fresh objects with the old names.
                connectionDtos = connectionDtos.ToList();
                foreach (var item in connectionDtos)
                {
                    // Each DTO name is rewritten in place through CoDeSysProjectConstants.GetName,
                    // and the setups see the rewritten names.
                    item.Name = CoDeSysProjectConstants.GetName(item.Name);
                }

                // EtherCAT BFI and Modbus TCP master BFI connections share one struct type, while
                // Modbus serial BFI connections get their own; both flags can be true at once.
                var hasBfis = connectionDtos.Any(x => x is Contract.Connection.EtherCatBFIConnectionDto || x is Contract.Connection.ModbusTcpMasterBFIConnectionDto);
                var hasModbusSerialBfis = connectionDtos.Any(x => x is Contract.Connection.ModbusSerialMasterBfiConnectionDto);

                // Only when at least one BFI-style connection exists are the BFI struct types, the
                // combined struct and the global variable of that combined type added.
                if (hasBfis || hasModbusSerialBfis)
                {
                    if (hasBfis)
                    {
                        m_DutObjectGenerator.AddBfiDutContent(CoDeSysProjectConstants.BfiStructName);
                    }
                    if (hasModbusSerialBfis)
                    {
                        m_DutObjectGenerator.AddBfiDutContent(CoDeSysProjectConstants.BfiModbusSerialStructName);
                    }

                    // The combined struct and its global variable are added once, whichever BFI
                    // kinds are present.
                    m_DutObjectGenerator.AddBfiDutContent(CoDeSysProjectConstants.AllBfisStructName);
                    m_GlobalVariableService.AddGlobalVariable(CoDeSysProjectConstants.AllBfisVariableName, CoDeSysProjectConstants.AllBfisStructName);
                }

                // Every setup sees the full DTO list and picks its own subset with IsSupported, so
                // a DTO supported by two setups is configured by both.
                foreach (var connectionSetup in m_ConnectionSetups)
                {
                    var supportedConnections = connectionDtos.Where(x => connectionSetup.IsSupported(x));
                    foreach (var keyValuePair in connectionSetup.ConfigureConnections(supportedConnections))
                    {
                        // Dictionary.Add throws on a device name already added by an earlier
                        // setup; that exception lands in the catch below and aborts the remaining
                        // steps.
                        m_DeviceToGuidMapping.Add(keyValuePair.Key, keyValuePair.Value);
                    }
                }

                // Runs after all setups so the top device settings and task cleanup act on the
                // devices the setups just created.
                SetPropertiesOnTopDevice();
                RemoveEtherCatPouFromNonEtherCatTasks();
                // DUT generation is last because the BFI registrations above and the setups feed
                // the generator's content.
                m_DutObjectGenerator.Generate(GetPortalFolder());

            }
            catch (Exception ex)
            {
                // Any failure is logged for the user and rethrown as a plain Exception carrying
                // only the message text, so the caller receives neither the original type nor its
                // inner exception.
                m_LogService.LogUser("Could not configure connections " + ex.Message, LogLevel.Error);
                throw new Exception(ex.Message);
            }

            return m_DeviceToGuidMapping;
        }

        public List<string> RenameItemAndReferences(string pouName, string newName)
        {
            return m_VariablesService.RenameItemAndReferences(pouName, newName);
        }

        /// <summary>
        /// Removes the objects and devices this plugin generated, clearing the device cache first.
        /// For the I/O mapping and parameter POUs the POU is taken out of the main task before its
        /// object is deleted.
        /// </summary>
        public void Cleanup()
        {
            m_CodesysDevicesService.ClearCache();
            m_CodesysObjectManager.DeleteObjectByName(CoDeSysProjectConstants.IOVariablesGvlName);
            m_TaskService.RemovePouFromMainTask(CoDeSysProjectConstants.IOMappingName);
            m_CodesysObjectManager.DeleteObjectByName(CoDeSysProjectConstants.IOMappingName);
            m_TaskService.RemovePouFromMainTask(CoDeSysProjectConstants.IOParameterConfigName);
            m_CodesysObjectManager.DeleteObjectByName(CoDeSysProjectConstants.IOParameterConfigName);

            // Only devices whose names start with the current naming prefix are considered, so
            // devices not created under that prefix are left in place.
            var deviceObjects = m_CodesysObjectManager.GetObjectsOfType<IDeviceObject>().Where(x => x.MetaObject.Name.StartsWith(CoDeSysProjectConstants.Prefix)).ToList();
            // EtherCAT master and Modbus Ethernet devices are matched by exact name ignoring case;
            // the loop after this removes every device whose name begins with the Modbus COM port
            // name.
            CleanupDevice(deviceObjects, CoDeSysProjectConstants.EtherCatMasterDeviceName);
            CleanupDevice(deviceObjects, CoDeSysProjectConstants.ModbusEthernetDeviceName);

            // Delete all Modbus serial portDevices
            deviceObjects.Where(x => x.MetaObject.Name.StartsWith(CoDeSysProjectConstants.ModbusComPortDeviceName,
                StringComparison.OrdinalIgnoreCase)).ToList().ForEach(x => m_CodesysProjectService.DeleteNode(x.MetaObject.ObjectGuid));
        }

        /// <summary>
        /// Opens the device for editing inside a using block and, when its driver info implements
        /// IDriverInfo11, switches PLC always-mapping on with the given mode; other driver info
        /// types are left unchanged without any log entry.
        /// </summary>
        private void SetAlwaysUpdateVariablesPropertyOnTopDevice(Guid deviceGuid, AlwaysMappingMode mode)
        {
            using (var editObject = m_CodesysObjectManager.EditObject<IDeviceObject2>(deviceGuid))
            {
                if (editObject.Object.DriverInfo is IDriverInfo11 driverInfo11)
                {
                    driverInfo11.PlcAlwaysMappingMode = mode;
                    driverInfo11.PlcAlwaysMapping = true;
                }
            }
        }

        /// <summary>
        /// Configures the top device in two edits: first the always-mapping mode through
        /// SetAlwaysUpdateVariablesPropertyOnTopDevice, then the stop/reset behaviour on a
        /// separately fetched modifiable object that is committed at the end.
        /// </summary>
        private void SetPropertiesOnTopDevice()
        {
            var id = m_CodesysObjectManager.GetTopDeviceGuid();

            // Set always variable mapping mode
            var alwaysMappingMode = AlwaysMappingMode.AlwaysInBusCycle;
            // Always in bus cycle is the fixed mode here; callers cannot pick another.
            SetAlwaysUpdateVariablesPropertyOnTopDevice(id, alwaysMappingMode);

            // Set Stop Reset behaviour
            IMetaObject topObject = m_CodesysObjectManager.GetToModify(id);
            IDeviceObject2 deviceObject = topObject.Object as IDeviceObject2;
            // If the top object is not an IDeviceObject2 the method returns without calling Commit
            // on it.
            if (deviceObject == null)
            {
                return;
            }

            // Stop/reset values are written only when the driver info implements IDriverInfo4; the
            // object is committed either way.
            IDriverInfo4 driverInfo4 = deviceObject.DriverInfo as IDriverInfo4;
            if (driverInfo4 != null)
            {
                driverInfo4.StopResetBehaviourSetting = StopResetBehaviour.SetToDefault;
                driverInfo4.UpdateIOsInStop = false;
            }

            m_CodesysObjectManager.Commit(topObject);
        }

        /// <summary>
        /// Deletes the first device whose name equals deviceName ignoring case; no match means
        /// nothing is deleted.
        /// </summary>
        private void CleanupDevice(IEnumerable<IDeviceObject> deviceObjects, string deviceName)
        {
            var obj = deviceObjects.FirstOrDefault(x => string.Equals(x.MetaObject.Name, deviceName, StringComparison.OrdinalIgnoreCase));
            if (obj != null)
            {
                m_CodesysProjectService.DeleteNode(obj.MetaObject.ObjectGuid);
            }
        }

        public void SetNextoIpAddress(string deviceName, IPAddress ipAddress)
        {
            var nextoObject = m_CodesysObjectManager.GetToModify(deviceName);

            if (nextoObject != null)
            {
                // The object is cast directly to IConnector, so an object of another type makes
                // this line throw an InvalidCastException.
                var connector = ((IConnector)nextoObject.Object);
                connector.HostParameterSet.GetParameter(1).Value = "[" + String.Join(", ", ipAddress.GetAddressBytes()) + "]";
                m_CodesysObjectManager.Commit(nextoObject);
            }
        }

        /// <summary>
        /// Creates a new project in CoDeSys.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <param name="name">The project name.</param>
        /// <param name="deviceType">Portal.Api.Contract.CoDeSysDeviceInfo.Type</param>
        /// <param name="deviceId">Portal.Api.Contract.CoDeSysDeviceInfo.Id</param>
        /// <param name="deviceVersion">Portal.Api.Contract.CoDeSysDeviceInfo.Version</param>
        /// <param name="compilerVersion">The compiler version should be a version string of which the numbers are seperated with a '.'. For example 3.5.13.1 </param>
        /// <param name="createSymbolConfiguration"></param>
        public bool CreateProject(string location, string name, int deviceType, string deviceId, string deviceVersion, string compilerVersion, bool createSymbolConfiguration)
        {
            // Any exception during close, create, save or setup is logged and turned into a false
            // return.
            try
            {
                CloseCurrentProject();

                m_LogService.LogUser("Creating project: " + name, LogLevel.Info);

                // The new project is marked primary and as the language model provider, the same
                // attributes both open methods pass.
                var project = Projects.CreateProject(location, name, new[] { ProjectAttributes.Primary, ProjectAttributes.ProvidesLanguageModel });
                // Saved immediately after creation, before any setup step changes it.
                SaveProject();
                if (!SetupCommonProjectSettings(deviceType, deviceId, deviceVersion, compilerVersion, createSymbolConfiguration, project))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                m_LogService.LogUser("Create project failed: " + ex.Message, LogLevel.Error);
            }

            return false;
        }

        /// <summary>
        /// Shared by CreateProject and OpenProjectAdvanced. It returns false when the compiler
        /// version string does not parse or the top device has no PLC logic child, and true once
        /// the Application, boot settings, PLC_PRG and the optional symbol configuration are in
        /// place.
        /// </summary>
        private bool SetupCommonProjectSettings(int deviceType, string deviceId, string deviceVersion, string compilerVersion, bool createSymbolConfiguration, IProject project)
        {
            Version version;
            if (!Version.TryParse(compilerVersion, out version))
            {
                m_LogService.LogUser($"Invalid coDeSys compiler version: {compilerVersion}", LogLevel.Info);
                return false;
            }

            SetCompilerVersion(project, version);

            // The current top device is read so it can be renamed when no object already carries
            // the top PLC name.
            TopDeviceGuid = m_CodesysObjectManager.GetTopDeviceGuid();

            IMetaObject codesysTestDevice = m_CodesysObjectManager.GetToModify(CoDeSysProjectConstants.TopPlcName);
            // Renaming happens only when no object named TopPlcName exists and the project has a
            // top device; when one already exists, the modifiable object fetched to test for it is
            // committed instead.
            if (codesysTestDevice == null && TopDeviceGuid != Guid.Empty)
            {
                m_CodesysObjectManager.RenameObject(m_CodesysObjectManager.GetTopDeviceGuid(), CoDeSysProjectConstants.TopPlcName);
            }

            if (codesysTestDevice != null)
            {
                m_CodesysObjectManager.Commit(codesysTestDevice);
            }

            // GetOrCreate returns the guid of the named top device, creating it from the given
            // device type, id and version when it is absent, and this replaces the guid read
            // earlier.
            TopDeviceGuid = m_ObjectCreator.GetOrCreate(CoDeSysProjectConstants.TopPlcName, new CoDeSysDeviceInfo { Type = deviceType, Id = deviceId, Version = deviceVersion });

            // Without a PlcLogic child under the top device there is no place for an Application,
            // so setup stops with false.
            if (!PlcLogicPresent(project, TopDeviceGuid, out var plcLogicObjectGuid))
            {
                return false;
            }

            CreateApplicationIfNotExists(project, plcLogicObjectGuid);

            // Needed to set BootProject to true at Project Open
            SetBootApplicationSettings();

            // An empty second argument is passed as PLC_PRG's content; whether an existing PLC_PRG
            // is kept is up to CreatePouIfNeeded.
            m_ObjectCreator.CreatePouIfNeeded("PLC_PRG", string.Empty);

            if (createSymbolConfiguration)
            {
                m_LogService.LogUser("Creating Symbol Configuration", LogLevel.Info);
                AddSymbolConfigurationIfNotExists();
            }

            return true;
        }

        /// <summary>
        /// Turns on "create boot application on online change" for the current project's
        /// Application. Every failure path, including exceptions, only logs the same Info message,
        /// so callers never see an error from this method.
        /// </summary>
        private void SetBootApplicationSettings()
        {
            const string ErrorMessage = "Failed to set 'Create Boot Application On Online Change'";
            try
            {
                var applicationNode = m_CodesysProjectService.GetApplicationNode(CurrentProject);
                if (applicationNode == null)
                {
                    m_LogService.LogUser(ErrorMessage, LogLevel.Info);
                    return;
                }

                // GetToModify hands out a modifiable object; when it is not an
                // IOnlineApplicationObject5 it is reverted below so no unsaved change is left
                // behind.
                IMetaObject applicationMetaObject = m_CodesysObjectManager.GetToModify(applicationNode.ObjectGuid);
                var onlineApplicationObject = applicationMetaObject?.Object as IOnlineApplicationObject5;
                if (onlineApplicationObject == null)
                {
                    if (applicationMetaObject != null)
                    {
                        m_CodesysObjectManager.Revert(applicationMetaObject);
                    }
                    m_LogService.LogUser(ErrorMessage, LogLevel.Info);
                    return;
                }

                onlineApplicationObject.BootApplicationSettings.CreateBootApplicationOnOnlineChange = true;
                m_CodesysObjectManager.Commit(applicationMetaObject);
            }
            catch
            {
                m_LogService.LogUser(ErrorMessage, LogLevel.Info);
            }
        }

        /// <summary>
        /// Determines whether the specified project is open.
        /// </summary>
        /// <param name="path">The path to a project.</param>
        /// <returns>
        ///   <c>True</c> if the project at the specified path is open, otherwise <c>false</c>.
        /// </returns>
        public bool IsProjectOpen(string path)
        {
            // Both paths pass through Path.GetFullPath, so relative paths and ".." segments are
            // resolved before comparing; the comparison itself is ordinal and case-sensitive, so
            // "C:\P\a.project" and "c:\p\A.project" count as different.
            return CurrentProject != null && Path.GetFullPath(CurrentProject.Path) == Path.GetFullPath(path);
        }

        /// <summary>
        /// Gets the path to the current project.
        /// </summary>
        /// <returns></returns>
        public string GetProjectPath()
        {
            // An empty string, not null, is returned when no project is open.
            if (CurrentProject != null)
            {
                return CurrentProject.Path;
            }

            return string.Empty;
        }

        /// <summary>
        /// Opens a project and runs the same setup as CreateProject on it. A project that is
        /// already open returns false without reloading it, and unlike CreateProject, exceptions
        /// here reach the caller.
        /// </summary>
        public bool OpenProjectAdvanced(CodeSysPluginHost pluginHost, string path, int deviceType, string deviceId, string deviceVersion, string compilerVersion, bool createSymbolConfiguration)
        {
            if (IsProjectOpen(path))
            {
                return false;
            }
            CloseCurrentProject();

            m_LogService.LogUser("Opening project: " + path, LogLevel.Info);
            var project = Projects.OpenProject(path, new[] { ProjectAttributes.Primary, ProjectAttributes.ProvidesLanguageModel });

            if (!SetupCommonProjectSettings(deviceType, deviceId, deviceVersion, compilerVersion, createSymbolConfiguration, project))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens a project without device or compiler setup and ensures it has a symbol
        /// configuration. Returns false only when that path is already open; on BcsTools the open
        /// goes through the customized command, otherwise the project is opened directly and boot
        /// settings are applied.
        /// </summary>
        public bool OpenProject(CodeSysPluginHost pluginHost, string path)
        {
            if (IsProjectOpen(path))
            {
                return false;
            }
            CloseCurrentProject();
            
            m_LogService.LogUser("Opening project: " + path, LogLevel.Info);
            if (pluginHost == CodeSysPluginHost.BcsTools)
            {
                OpenBcsToolsProject(path);
            }
            else
            {
                Projects.OpenProject(path, new[] { ProjectAttributes.Primary, ProjectAttributes.ProvidesLanguageModel });
                SetBootApplicationSettings();
            }

            // Runs for both hosts, after the open has finished, because it needs the Application
            // node of the now-current project.
            AddSymbolConfigurationIfNotExists();

            return true;
        }

        /// <summary>
        /// Runs the host's customized variant of the open command in batch mode with two arguments,
        /// the path and Guid.Empty as a string, passing the original open command along to
        /// ExecuteBatch.
        /// </summary>
        private void OpenBcsToolsProject(string path)
        {
            string[] str = new string[2]
            {
                path,
                Guid.Empty.ToString()
            };

            // The as-cast gives null when the command manager is not an ICommandManager9, and the
            // next line would then fail.
            ICommandManager9 engine = SystemInstances.Engine.CommandManager as ICommandManager9;
            ICommand command = ((ICommandManager)engine).GetCommand(OriginalOpenCommandGuid);
            var cmd = engine.GetCustomizedCommand(OriginalOpenCommandGuid);
            cmd.ExecuteBatch(str, command);
        }

        /// <summary>
        /// Save changes in the current CoDeSys project.
        /// </summary>
        public void SaveProject()
        {
            // Without an open project there is nothing to save and no log line is written.
            if (CurrentProject == null)
            {
                return;
            }

            m_LogService.LogUser("Saving project.", LogLevel.Info);
            CurrentProject.Save();
        }

        /// <summary>
        /// Saves the current project to a new location.
        /// </summary>
        /// <param name="path">New location to save the project.</param>
        public void SaveProjectAs(string path)
        {
            if (CurrentProject == null)
            {
                return;
            }

            // The current project's path is changed before saving, so afterwards it refers to the
            // new location and later SaveProject calls write there.
            CurrentProject.Path = path;
            CurrentProject.Save();
        }

        /// <summary>
        /// Closes the current project.
        /// </summary>
        public void CloseProject()
        {
            CloseCurrentProject();
        }

        /// <summary>
        /// Extracts a project archive into the temporary folder.
        /// </summary>
        /// <param name="path">The file path to the project archive.</param>
        public void ImportArchive(string path)
        {
            m_LogService.LogUser($"Importing project archive: {path}.", LogLevel.Info);
            
            // The archive service instance is created outside the try, so a failure to create it
            // reaches the caller instead of being logged.
            var projectArchiveService = ComponentManager.Singleton.CreateInstance<IProjectArchiveService>(GuidProjectArchiveService);

            try
            {
                using (var stream = File.OpenRead(path))
                {
                    string fileName;
                    IEnumerable<IProjectArchiveItem> items;
                    IEnumerable<string> infoBoxMessages;
                    string templateId;
                    // The first pass only reads the archive's file name and item list; the stream
                    // position is reset afterwards because extraction reads the same stream again
                    // from the beginning.
                    projectArchiveService.LoadArchiveFile(stream, out fileName, out items, out infoBoxMessages, out templateId);

                    stream.Position = 0;
                    // Extraction goes to the system temp folder under the archive's own file name.
                    var extractionPath = Path.Combine(Path.GetTempPath(), fileName);
                    projectArchiveService.ExtractArchiveFile(stream, extractionPath, items, new Dictionary<string, string>(), new ExtractionNotificationListener());
                }
            }
            catch (Exception ex)
            {
                // Extraction errors are only logged, so the caller cannot tell success from
                // failure.
                m_LogService.LogUser($"Could not extract project archive: {ex.Message}", LogLevel.Error);
            }
        }

        /// <summary>
        /// Imports a device file into the CoDeSys Device Repository.
        /// </summary>
        /// <param name="path">The file path to the device file.</param>
        public void ImportDevice(string path)
        {
            try
            {
                // Import errors are logged as Error and swallowed.
                m_CodesysDevicesService.Import(path);
            }
            catch (Exception ex)
            {
                m_LogService.LogUser(ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Imports a native XML file into the portal subfolder named by the last
        /// SetCurrentImportFolder call and returns the guids of objects that appeared during the
        /// import. The result is the difference of two snapshots of all object guids, so guids that
        /// existed before the import are never reported.
        /// </summary>
        public Guid[] ImportXmlNative(string path)
        {
            IPSNode importFolder = m_CodesysProjectService.GetPortalSubFolder(m_CurrentImportFolder);
            
            var nativeXmlImportService = CoDeSysServiceHelper.GetPlugin<INativeXmlImportService2>();

            var originalObjects = SystemInstances.ObjectMgr.GetAllObjects(CurrentProject.Handle);

            // EntryFilter passes every entry through, so nothing in the file is skipped.
            nativeXmlImportService.Import(importFolder, new[] { path }, EntryFilter, new NativeImportProgressReporter());

            var newObjects = SystemInstances.ObjectMgr.GetAllObjects(CurrentProject.Handle).Except(originalObjects).ToArray();

            return newObjects;
        }

        /// <summary>
        /// Exports the named project nodes to native XML. Names are matched exactly and
        /// case-sensitively against each node's GetName(false), and when none match it returns
        /// false without exporting.
        /// </summary>
        public bool ExportXmlNative(string path, params string[] names)
        {
            var nativeXmlExportService = CoDeSysServiceHelper.GetPlugin<INativeXmlExportService2>();

            IProjectStructure projectStructure = ((IObjectManager8)SystemInstances.ObjectMgr).GetProjectStructure(CurrentProject.Handle);

            if (projectStructure == null)
            {
                // A missing project structure is an exception rather than a false return, so false
                // always means no name matched.
                throw new Exception("Failed to get IProjectStructure interface");
            }

            var nodes = projectStructure.GetAllNodes().Where(x => names.Contains(x.GetName(false))).ToList();

            if (!nodes.Any())
            {
                return false;
            }

            // The DialogCloser is set up before Export because Export is a blocking call and
            // nothing after it runs until it returns.
            new DialogCloser().CloseNextDialog();
            nativeXmlExportService.Export(nodes, path, false, ComponentManager.Singleton.ActiveProfile, ComponentManager.Singleton.ActiveProfileName, new ArchiveReporter());
            return true;
        }

        /// <summary>
        /// Exports the library.
        /// </summary>
        /// <param name="path">The destination path.</param>
        /// <param name="libraryPath">The library path.</param>
        public void ExportLibrary(string path, string libraryPath)
        {
            // Looks up an installed library by display name ignoring case and copies its file to
            // path, overwriting any existing file; when no library matches, nothing is copied and
            // no error is raised.
            var managedLibraryManager = ComponentManager.Singleton.CreateInstance<IManagedLibraryManager10>(GuidManagedLibraryManager);
            var foundLibrary = managedLibraryManager.GetAllLibraries(false).FirstOrDefault(x => x.DisplayName.Equals(libraryPath, StringComparison.InvariantCultureIgnoreCase));
            if (foundLibrary != null)
            {
                File.Copy(managedLibraryManager.GetFilePath(foundLibrary), path, true);
            }
        }

        /// <summary>
        /// Must be called before ImportXmlNative, which reads this folder name to pick the target
        /// subfolder.
        /// </summary>
        public void SetCurrentImportFolder(string folderName)
        {
            m_CurrentImportFolder = folderName;
        }

        /// <summary>
        /// Filter handed to the native XML import; returning the array unchanged keeps every entry.
        /// </summary>
        public static ISVObjectStreamEntry[] EntryFilter(ISVObjectStreamEntry[] entries)
        {
            return entries;
        }

        /// <summary>
        /// Does nothing when no project is open.
        /// </summary>
        private void CloseCurrentProject()
        {
            CurrentProject?.Close();
        }

        /// <summary>
        /// Runs the build command matching the host; a host that is neither CodeSysProfessional nor
        /// BcsTools builds nothing. Only TargetInvocationException is caught and logged, so any
        /// other exception from the command reaches the caller.
        /// </summary>
        public void BuildProject(CodeSysPluginHost codeSysPluginHost)
        {
            if (CurrentProject == null)
            {
                m_LogService.LogUser("Could not build project because no project is open.", LogLevel.Error);
                return;
            }

            m_LogService.LogUser("Building project", LogLevel.Info);
            Console.WriteLine("BuildProject");
            try
            {
                if (codeSysPluginHost == CodeSysPluginHost.CodeSysProfessional && CodesysBuildProjectCommand != null)
                {
                    CodesysBuildProjectCommand.ExecuteBatch(new string[0]);
                }
                else if (codeSysPluginHost == CodeSysPluginHost.BcsTools && BcsToolsBuildProjectCommand != null)
                {
                    BcsToolsBuildProjectCommand.ExecuteBatch(new string[0]);
                }
            }
            catch (TargetInvocationException e)
            {
                m_LogService.LogUser(e.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Checks the direct children of the device for one whose object type implements
        /// IPlcLogicObject and returns the first match's guid through the out parameter. Guid.Empty
        /// stands for "not found", which the bool return reports.
        /// </summary>
        private static bool PlcLogicPresent(IProject project, Guid deviceObjectGuid, out Guid plcLogicObjectGuid)
        {
            plcLogicObjectGuid = Guid.Empty;
            var metaObject = SystemInstances.ObjectMgr.GetMetaObjectStub(project.Handle, deviceObjectGuid);

            foreach (var subObjectGuid in metaObject.SubObjectGuids)
            {
                var metaObeject = SystemInstances.ObjectMgr.GetMetaObjectStub(project.Handle, subObjectGuid);
                if (typeof(IPlcLogicObject).IsAssignableFrom(metaObeject.ObjectType))
                {
                    plcLogicObjectGuid = subObjectGuid;
                    Console.WriteLine("PlcLogic was found");
                    break;
                }
            }

            return plcLogicObjectGuid != Guid.Empty;
        }

        /// <summary>
        /// Finds the first direct child of the PlcLogic object that is an IApplicationObject, or
        /// creates one named "Application" with a new guid, and makes it the project's active
        /// application in either case.
        /// </summary>
        private void CreateApplicationIfNotExists(IProject project, Guid plcLogicObjectGuid)
        {
            var applicationID = Guid.Empty;
            var metaObject = SystemInstances.ObjectMgr.GetMetaObjectStub(project.Handle, plcLogicObjectGuid);

            foreach (var subObjectGuid in metaObject.SubObjectGuids)
            {
                var metaObeject = SystemInstances.ObjectMgr.GetMetaObjectStub(project.Handle, subObjectGuid);
                if (typeof(IApplicationObject).IsAssignableFrom(metaObeject.ObjectType))
                {
                    applicationID = subObjectGuid;
                    Console.WriteLine("Application was found");
                    break;
                }
            }

            if (applicationID == Guid.Empty)
            {
                m_LogService.LogUser(string.Format("Creating Application: {0}", "Application"), LogLevel.Info);
                var applicationObject = ComponentManager.Singleton.CreateInstance<IObject>(GuidApplicationObject);
                applicationID = SystemInstances.ObjectMgr.AddObject(project.Handle, plcLogicObjectGuid, Guid.NewGuid(), applicationObject, "Application");
            }

            // Set even when the Application already existed, because library loading and
            // GetObjectInfos use project.ActiveApplication.
            project.ActiveApplication = applicationID;
        }

        /// <summary>
        /// Installs a library file into the first repository and adds it to the current project
        /// using the installed library's title, company and version. An empty path does nothing,
        /// and any failure is logged as a Warning with the full exception text.
        /// </summary>
        public void InstallAndAddLibrary(string path)
        {
            try
            {
                if (!string.IsNullOrEmpty(path))
                {
                    IManagedLibraryManager managedLibraryManager = ComponentManager.Singleton.CreateInstance<IManagedLibraryManager>(GuidManagedLibraryManager);
                    IManagedLibrary library;

                    try
                    {
                        // The first install attempt uses the given file directly; any exception
                        // moves to the copy-based retry below.
                        library = managedLibraryManager.InstallLibrary(managedLibraryManager.GetAllRepositories()[0], path, true);
                    }
                    catch (Exception)
                    {
                        // codesys locks the file and don't allow us to remove it. So create a temp copy of the file, install it and remove the copy
                        // properly this is a bug in codesys

                        string tempfile = $"{Path.GetTempFileName()}.{".library"}";
                        // The retry installs from a temporary copy named after a fresh temp file
                        // plus ".library", for example "tmp1A2.tmp.library", and deletes that copy
                        // after installing.
                        File.Copy(path, tempfile);
                        library = managedLibraryManager.InstallLibrary(managedLibraryManager.GetAllRepositories()[0], tempfile, true);
                        File.Delete(tempfile);
                    }

                    AddLibrary(CurrentProject, library.Title, library.Company, library.Version.ToString());
                }
            }
            catch (Exception ex)
            {
                m_LogService.LogUser($"Could not install library {path}. {ex}", LogLevel.Warning);
            }
        }

        /// <summary>
        /// Installs the file first when a path is given, then adds the library by the caller's
        /// name, company and version instead of the installed library's metadata. Any failure is
        /// logged as a Warning without the exception details.
        /// </summary>
        public void AddLibrary(string name, string company, string version, string path)
        {
            try
            {
                if (!string.IsNullOrEmpty(path))
                {
                    IManagedLibraryManager managedLibraryManager = ComponentManager.Singleton.CreateInstance<IManagedLibraryManager>(GuidManagedLibraryManager);
                    managedLibraryManager.InstallLibrary(managedLibraryManager.GetAllRepositories()[0], path, true);
                }

                AddLibrary(CurrentProject, name, company, version);
            }
            catch (Exception)
            {
                m_LogService.LogUser($"Could not install library {name}, {company}, {version}, {path}", LogLevel.Warning);
            }
        }

        /// <summary>
        /// Adds a library reference to the project's active application. When a library with the
        /// same title and company is already referenced, that reference is replaced with the found
        /// version, otherwise the library is loaded fresh; returns false only when no matching
        /// library is installed.
        /// </summary>
        private bool AddLibrary(IProject project, string title, string company, string specificVersion)
        {
            // A null version is logged as "latest", which matches FindLibrary picking the highest
            // installed version when no version is given.
            m_LogService.LogUser($"Adding library: {title}. Version: {specificVersion ?? "latest"}.", LogLevel.Info);

            var library = FindLibrary(title, company, specificVersion);
            if (library == null)
            {
                m_LogService.LogUser($"Library is missing: {title}, version: {specificVersion ?? "latest"}", LogLevel.Warning);
                return false;
            }

            var libraryLoader = ComponentManager.Singleton.InstanceFactory.GetSystemInstance<ILibraryLoader10>();
            var displayNameOfAlreadyLoadedLibrary = FindReferencedLibraryDisplayName(title, company);

            // An empty display name means no matching reference exists yet, which is the value
            // FindReferencedLibraryDisplayName returns on no match.
            if (!string.IsNullOrEmpty(displayNameOfAlreadyLoadedLibrary))
            {
                if (!displayNameOfAlreadyLoadedLibrary.Equals(library.DisplayName, StringComparison.InvariantCultureIgnoreCase))
                {
                    m_LogService.LogUser($"Replacing library {displayNameOfAlreadyLoadedLibrary} with {library.DisplayName}", LogLevel.Notice);
                }

                // The replace runs even when the names are equal; only the log line is skipped in
                // that case.
                libraryLoader.ReplaceLibrary(CurrentProject.Handle, project.ActiveApplication, displayNameOfAlreadyLoadedLibrary, library.DisplayName);
            }
            else
            {
                libraryLoader.LoadLibrary(library.DisplayName, project.Handle, project.ActiveApplication, false);
            }

            return true;
        }

        private IManagedLibrary FindLibrary(string title, string company, string specificVersion = null)
        {
            var managedLibraryManager = ComponentManager.Singleton.CreateInstance<IManagedLibraryManager>(GuidManagedLibraryManager);

            if (string.IsNullOrEmpty(specificVersion))
            {
                var allLibraries = managedLibraryManager.GetAllLibraries(true).Where(library => library.Title.Equals(title, StringComparison.InvariantCultureIgnoreCase) && library.Company.Equals(company)).ToList();
                if (!allLibraries.Any())
                {
                    return null;
                }

                return allLibraries.OrderByDescending(lib => lib.Version).First();
            }

            return managedLibraryManager.FindLibrary(GetLibraryDisplayName(title, company, specificVersion), out var ilmr);
        }

        /// <summary>
        /// Scans the libraries referenced by the current project's Application node and returns the
        /// first whose parsed title and company both match ignoring case, or an empty string when
        /// none does.
        /// </summary>
        private string FindReferencedLibraryDisplayName(string title, string company)
        {
            var libraryLoader = ComponentManager.Singleton.InstanceFactory.GetSystemInstance<ILibraryLoader10>();
            string parsedTitle;
            string parsedCompany;
            string parsedVersion;

            // Needs an open project with an Application node; the caller's title and company are
            // also passed to GetReferencedLibraries, and the loop re-checks them after parsing.
            var referencedLibraries = libraryLoader.GetReferencedLibraries(CurrentProject.Handle, m_CodesysProjectService.GetApplicationNode(CurrentProject).ObjectGuid, title, company);
            foreach (var library in referencedLibraries)
            {
                libraryLoader.ParseDisplayName(library, out parsedTitle, out parsedVersion, out parsedCompany);
                if (parsedTitle.Equals(title, StringComparison.InvariantCultureIgnoreCase) && parsedCompany.Equals(company, StringComparison.InvariantCultureIgnoreCase))
                {
                    return library;
                }
            }

            return string.Empty;
        }

        private static string GetLibraryDisplayName(string title, string company, string specificVersion)
        {
            return string.Format("{0}, {1} ({2})", title, specificVersion, company);
        }

        /// <summary>
        /// Sets the project's compiler version, falling back to the newest available one when the
        /// requested version is absent or null. The choice is then written into the workspace
        /// object's option data, committed, and the language model is cleaned so it is rebuilt with
        /// that compiler.
        /// </summary>
        private void SetCompilerVersion(IProject project, Version specificVersion = null)
        {
            if (!ComponentManager.Singleton.InstanceFactory.IsSystemInstanceAvailable<ICompilerVersionManager>())
            {
                m_LogService.LogUser("Could not set compiler version because ICompilerVersionManager instance was not available", LogLevel.Error);
                return;
            }

            var compilerVersionManager = CompilerVersionManager;
            // The workspace object must exist because the chosen version is stored in its option
            // data below.
            if (compilerVersionManager == null || !SystemInstances.ObjectMgr.ExistsObject(project.Handle, GuidWorkspaceObject))
            {
                m_LogService.LogUser("Could not set compiler version", LogLevel.Error);
                return;
            }

            var availableVersions = compilerVersionManager.AvailableCompilerVersions;

            Version newestVersion = null;
            if (specificVersion != null)
            {
                newestVersion = availableVersions.FirstOrDefault(cv => cv == specificVersion);
            }

            if (newestVersion == null && specificVersion != null)
            {
                m_LogService.LogUser(string.Format(Texts.CompilerVersionNotFoundErrorMessageFormat, specificVersion, string.Join(", ", availableVersions.AsEnumerable())), LogLevel.Warning);
            }

            if (newestVersion == null)
            {
                newestVersion = GetNewestVersion(availableVersions);
            }

            compilerVersionManager.SetCompilerVersion(newestVersion);
            IMetaObject metaObject = SystemInstances.ObjectMgr.GetObjectToModify(project.Handle, GuidWorkspaceObject);
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The workspace option storage is serialized into memory and its bytes become the
                // workspace object's OptionData; MemoryStream.ToArray still returns the data after
                // Close.
                SystemInstances.OptionStorage.Save(OptionRoot.Workspace, memoryStream);
                memoryStream.Close();
                (metaObject.Object as IWorkspaceObject).OptionData = memoryStream.ToArray();
            }

            m_CodesysObjectManager.Commit(metaObject);
            // Cleaning runs only after the commit, so the rebuild sees the new compiler setting.
            ClearLanguageModel();
            m_LogService.LogUser(string.Format("Set compiler version: {0}", newestVersion), LogLevel.Info);
        }

        /// <summary>
        /// Linear maximum over the array; an empty array returns null.
        /// </summary>
        private static Version GetNewestVersion(Version[] versions)
        {
            Version newestVersion = null;
            foreach (var version in versions)
            {
                if (newestVersion == null || version > newestVersion)
                {
                    newestVersion = version;
                }
            }

            return newestVersion;
        }
        
        public void ClearLanguageModel()
        {
            ClearLanguageModel(SystemInstances.Engine.CommandManager);
        }

        /// <summary>
        /// Runs the clean-all command with "--force" through ICommandManager2 when the manager
        /// supports it, otherwise creates the command as a standard command and runs it in batch
        /// mode; when that instance is null nothing happens.
        /// </summary>
        private void ClearLanguageModel(ICommandManager commandManager)
        {
            var cmdMgr = commandManager as ICommandManager2;
            if (cmdMgr != null)
            {
                cmdMgr.ExecuteCommand(GuidCleanAllCommand, "--force");
            }
            else
            {
                var cmd = ComponentManager.Singleton.CreateInstance<IStandardCommand>(GuidCleanAllCommand);
                string[] parameters = new string[1] { "--force" };
                if (cmd != null)
                {
                    cmd.ExecuteBatch(parameters);
                }
            }
        }

        public void EnsureAllObjectsCommited()
        {
            m_CodesysObjectManager.EnsureAllObjectsCommitted();
        }

        /// <summary>
        /// Checks the primary project rather than CurrentProject; with no primary project it
        /// reports not dirty.
        /// </summary>
        public bool IsProjectDirty()
        {
            if (Projects.PrimaryProject == null)
            {
                return false;
            }

          return Projects.PrimaryProject.Dirty;
        }

        /// <summary>
        /// Prefix is static, so the change applies process-wide to every later use, including
        /// Cleanup's device filter.
        /// </summary>
        public void SetNamingPrefix(string prefix)
        {
            CoDeSysProjectConstants.Prefix = prefix;
        }

        public Contract.Device.DeviceIdentificationDto GetTopDevice()
        {
            return null;
        }

        /// <summary>
        /// Sends the main frame window to minimized and then to normal, so it ends up restored
        /// whatever its state was; both calls are asynchronous and return at once.
        /// </summary>
        public void BringApplicationToFront()
        {
            var window = SystemInstances.FrameForm;
            if (window == null)
            {
                return;
            }

            NativeMethods.ShowWindowAsync(window.Handle, ShowWindowCommand.ShowMinimized);
            NativeMethods.ShowWindowAsync(window.Handle, ShowWindowCommand.ShowNormal);
        }

        private Guid TopDeviceGuid { get; set; }

        /// <summary>
        /// Starts an asynchronous gateway device enumeration and returns before any device is
        /// found; results arrive through DeviceCallback, and ScanComplete ends the enumeration. A
        /// scan still running is ended and disconnected first so only one enumeration is active.
        /// </summary>
        public void ScanNetwork()
        {
            Console.WriteLine("Scanning network started");
            if (!m_GatewayService.IsGatewayPresent)
            {
                m_LogService.LogUser("Scan network failed because the Gateway is not available", LogLevel.Error);
                return;
            }

            // EndEnumDevices gets null here because the earlier enumeration's async result is not
            // kept.
            if (m_IsScanInProgress)
            {
                m_GatewayService.EndEnumDevices(null);
                m_GatewayService.Disconnect();
            }

            m_IsScanInProgress = true;
            _ = m_LogService.PortalApplicationServiceCallback; // keeps the caller for the gateway's callbacks
            // Connect must come before BeginEnumDevices; ScanComplete performs the matching
            // EndEnumDevices and Disconnect.
            m_GatewayService.Connect();
            m_GatewayService.BeginEnumDevices(DeviceCallback, ScanComplete, null);
            Console.WriteLine("ScanNetwork ended");
        }

        public void DeployProject(string ipAddress, bool runApplications)
        {
            m_CodesysLoginService.DeployProject(ipAddress, runApplications);
        }

        public void Logout()
        {
            m_CodesysLoginService.Logout();
        }

        #region BCS Tools methods
        public void RemoveGlobalVariable(string objectName, string variableName)
        {
            m_GlobalVariableService.RemoveGlobalVariable(objectName, variableName);
        }

        public void DeleteObject(string name)
        {
            m_CodesysObjectManager.DeleteObjectByName(name);
        }

        public bool ObjectExists(string name)
        {
            return m_CodesysObjectManager.ObjectExists<object>(name);
        }

        public bool ObjectExistsByGuid(Guid guid)
        {
            // Uses CurrentProject.Handle, so a project must be open.
            return SystemInstances.ObjectMgr.ExistsObject(CurrentProject.Handle, guid);
        }

        public void DeleteObjectByGuid(Guid guid)
        {
            m_CodesysProjectService.DeleteNode(guid);
        }

        /// <summary>
        /// Removes every direct child of the portal folder that is a folder with exactly this name;
        /// non-folder nodes with the same name are kept.
        /// </summary>
        public void DeletePortalSubFolder(string folderName)
        {
            foreach (var node in GetPortalFolder().GetNodes())
            {
                if (node.IsFolder && node.GetName(false) == folderName)
                {
                    node.RemoveWithoutParentCheck();
                }
            }
        }

        public void AddPouToTask(string task, string pou)
        {
            m_TaskService.AddPouToTask(task, pou);
        }

        public void AddGlobalVariable(string rootName, string name, string type, string comment)
        {
            m_GlobalVariableService.AddGlobalVariable(rootName, name, type, comment);
        }

        public void AddVariableToSymbolConfiguration(string pou, string variableName)
        {
            m_GlobalVariableService.AddVariablesToSymbolConfiguration(pou, new[] { variableName });
        }

        public void RemovePouFromTask(string task, string pou)
        {
            m_TaskService.RemovePouFromTask(task, pou);
        }

        /// <summary>
        /// Ensures the current Application has a symbol configuration. An existing one is fetched
        /// as modifiable only to test for it and then reverted, so it stays unchanged; otherwise a
        /// new object with a new guid is added under the Application node as "Symbol
        /// configuration".
        /// </summary>
        private void AddSymbolConfigurationIfNotExists()
        {
            var metaObject = m_CodesysObjectManager.GetToModify<ISymbolConfigObject4>(null);

            if (metaObject != null)
            {
                m_CodesysObjectManager.Revert(metaObject);
                return;
            }

            var symbolConfiguration = ComponentManager.Singleton.CreateInstance<IObject>(GuidSymbolConfigObject);
            var guid = Guid.NewGuid();

            m_CodesysProjectService.GetApplicationNode(CurrentProject).AddNode(guid, symbolConfiguration, "Symbol configuration");
        }

        /// <summary>
        /// Called by the gateway for each found device. It records the address-to-name pair the
        /// first time an address is seen and, when a Portal callback is registered, forwards name,
        /// address and vendor name, the vendor being empty unless the description implements
        /// ITargetDescription2.
        /// </summary>
        private void DeviceCallback(ITargetDescription targetDescription, IAsyncResult asyncResult)
        {
            Console.WriteLine("ScanNetwork DeviceCallback");
            var name = targetDescription.Name;
            var address = targetDescription.Address.ToString();
            if (!m_AddressToNameCache.ContainsKey(address))
            {
                m_AddressToNameCache.Add(address, targetDescription.Name);
            }

            if (m_LogService.PortalApplicationServiceCallback != null)
            {
                string vendorname = string.Empty;
                if (targetDescription is ITargetDescription2 targetDescriptionExtended)
                {
                    vendorname = targetDescriptionExtended.VendorName;
                }
                m_LogService.PortalApplicationServiceCallback.OnScanNetworkDeviceDetected(name, address, vendorname);
            }
        }

        /// <summary>
        /// Ends the enumeration and disconnects before telling the Portal the scan finished.
        /// Disposal and communication errors from the callback are ignored; the in-progress flag is
        /// cleared last, once notification returned or one of those two exceptions was swallowed.
        /// </summary>
        private void ScanComplete(IAsyncResult asyncRes)
        {
            Console.WriteLine("ScanNetwork ScanComplete");
            m_GatewayService.EndEnumDevices(asyncRes);
            m_GatewayService.Disconnect();
            try
            {
                if (m_LogService.PortalApplicationServiceCallback != null)
                {
                    m_LogService.PortalApplicationServiceCallback.OnScanCompleted();
                }
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is CommunicationException)
            {
                // Scan completed after user closed CoDeSys, ignore exception
            }

            m_IsScanInProgress = false;
        }

        /// <summary>
        /// Configures/creates tasks in the BCS environment
        /// </summary>
        /// <param name="connectionDtos">List of connection definitions</param>
        public void ConfigureTasks(List<ConnectionDto> connectionDtos)
        {
            m_TaskService.ConfigureTasks(connectionDtos);
        }

        /// <summary>
        /// Removes the EtherCAT bus POU from every task other than the EtherCAT bus task. If that
        /// task does not exist, etherCatTask is null, Except removes nothing and every task holding
        /// the POU loses it.
        /// </summary>
        private void RemoveEtherCatPouFromNonEtherCatTasks()
        {
            var tasks = m_CodesysObjectManager.GetObjectsOfType<ITaskObject>().ToArray();
            var etherCatTask = tasks.FirstOrDefault(task => task.Name == CoDeSysProjectConstants.EtherCatBusTaskName);
            
            var otherTasks = tasks.Except(new[] { etherCatTask });
            foreach (var task in otherTasks)
            {
                // The read-only task list is only used to decide which tasks need an edit; the POU
                // is then looked up again on the edited object because Remove acts on that
                // object's own POUs collection.
                if (task.POUs.Cast<IPouObject>().Any(pou => pou.Name == CoDeSysProjectConstants.EtherCatBusTaskPouName))
                {
                    using (var editObject = m_CodesysObjectManager.EditObject<ITaskObject>(task.MetaObject.ObjectGuid))
                    {
                        var pou = editObject.Object.POUs.Cast<IPouObject>().First(x => x.Name == CoDeSysProjectConstants.EtherCatBusTaskPouName);
                        editObject.Object.POUs.Remove(pou);
                    }
                }
            }
        }

        #endregion

        #region Variable declaration

        /// <summary>
        /// Creates a pou and declares all global variables passed in the pou.
        /// Also adds the pou to the GVL and to a task
        /// </summary>
        /// <param name="variables"></param>
        /// <param name="connectionDtos"></param>
        public void DefineIOMappings(List<Variable> variables, List<ConnectionDto> connectionDtos)
        {
            var allStandardVariables = new List<StandardVariable>();

            foreach (var variable in variables)
            {
                allStandardVariables.AddRange(variable.GetAllStandardVariables());
            }

            var standardVariables = allStandardVariables.Where(x => x.CanConnectToIO).ToList();

            if (standardVariables.Count > 0)
            {
                m_LogService.LogUser($"Declaring {standardVariables.Count} variables in IOMapping.", LogLevel.Info);
            }

            var stringBuilder = new System.Text.StringBuilder();

            stringBuilder.AppendLine("//Inputs");
            // Each declaration's type comes from GetVariableType, so a slot struct entry's data
            // type takes precedence over the variable's own type.
            standardVariables.Where(x => x.IoIsInput).ToList().ForEach(x => stringBuilder.AppendLine(x.GetVariableDeclarationString(GetVariableType(x, connectionDtos))));
            stringBuilder.AppendLine();
            stringBuilder.AppendLine();
            stringBuilder.AppendLine("//Outputs");
            standardVariables.Where(x => !x.IoIsInput).ToList().ForEach(x => stringBuilder.AppendLine(x.GetVariableDeclarationString(GetVariableType(x, connectionDtos))));

            var name = CoDeSysProjectConstants.IOMappingName;
            m_ObjectCreator.CreateOrUpdateStructuredPou(name, stringBuilder.ToString(), true);

            m_TaskService.AddPouToMainTask(connectionDtos, name);
        }

        /// <summary>
        /// Returns the data type of a slot struct entry when the variable sits under a connection
        /// slot, else the variable's own type. For IOAddress "EC1.Slot2.Status.Ready" on connection
        /// "EC1" with slot "Slot2", the last segment "Ready" is searched depth-first through that
        /// slot's struct entries.
        /// </summary>
        private string GetVariableType(Variable variable, List<ConnectionDto> connectionDtos)
        {
            // Only connections with at least one slot are searched; the first connection, slot and
            // entry that match win.
            var etherCatConnections = connectionDtos.Where(x => x.Slots.Any());
            foreach (var etherCat in etherCatConnections)
            {
                if (variable is StandardVariable standardVariable &&
                    etherCat.Slots.FirstOrDefault(x => standardVariable.IOAddress.StartsWith($"{etherCat.Name}.{x.Name}")) is Contract.Connection.Slot slot &&
                    TraverseStructEntries(slot.StructDefinition.StructEntries).FirstOrDefault(x => x.Name == standardVariable.IOAddress.Split('.').Last())
                        is Contract.Connection.SlotStructEntry slotStructEntry)
                {
                    return slotStructEntry.DataType;
                }
            }

            return variable.Type;
        }

        /// <summary>
        /// Lazy pre-order walk: each entry is yielded before its nested entries, at any depth.
        /// </summary>
        private IEnumerable<Contract.Connection.SlotStructEntry> TraverseStructEntries(IEnumerable<Contract.Connection.SlotStructEntry> slotStructEntries)
        {
            foreach (var entry in slotStructEntries)
            {
                yield return entry;
                foreach (var e in TraverseStructEntries(entry.StructEntries))
                {
                    yield return e;
                }
            }
        }

        /// <summary>
        /// Declares variables in a gvl.
        /// Creates a gvl if it does not exist.
        /// </summary>
        /// <param name="variables"></param>
        public void DeclareVariablesInGVL(List<Variable> variables)
        {
            // Delegates entirely to the global variable service.
            m_GlobalVariableService.DeclareInGvl(variables);
        }

        /// <summary>
        /// Returns GVL variable declarations.
        /// </summary>
        /// <param name="pouName"></param>
        /// <returns></returns>
        public List<Variable> GetGvlVariableDeclarations(string pouName)
        {
            return m_GlobalVariableService.GetGvlDeclarations(pouName);
        }

        #endregion


        /// <summary>
        /// Traverses all objects in the tree of the supplied object
        /// and finds all unknown objects
        /// </summary>
        /// <param name="pouName"></param>
        public List<VariableType> GetRequiredTypes(string pouName)
        {
            return m_VariablesService.GetRequiredVariableTypes(pouName);
        }

        /// <summary>
        /// The service's result is copied into a new list for the WCF reply.
        /// </summary>
        public List<string> GetRequiredLibraries(string objectInfoName)
        {
            return m_VariablesService.GetRequiredLibraries(objectInfoName).ToList();
        }

        /// <summary>
        /// Builds a list of codesys objects. Pous, function blocks, libraries, structs, enums and global variable lists are supported.
        /// </summary>
        /// <returns></returns>
        public List<CodesysObjectInfo> GetObjectInfos()
        {
            // The compile also fills the language model signatures that DutIsEnum reads further
            // down, so it must come before the DUT queries.
            if (!SystemInstances.LanguageModelMgr.Compile(CurrentProject.ActiveApplication))
            {
                m_LogService.LogUser("Your application failed to compile. It will not be posible to export objects unless the application compiles successfully.", LogLevel.Error);
                return new List<CodesysObjectInfo>();
            }

            var allObjects = SystemInstances.ObjectMgr.GetAllObjects(CurrentProject.Handle);
            var returnList = new List<CodesysObjectInfo>();
            foreach (var guid in allObjects)
            {
                var metaObjectStub = SystemInstances.ObjectMgr.GetMetaObjectStub(CurrentProject.Handle, guid);
                var typeName = metaObjectStub.ObjectType.Name;

                if (metaObjectStub.ObjectType.Name == "POUObject")
                {
                    using (var editObject = m_CodesysObjectManager.EditObject<IPOUObject>(metaObjectStub.ObjectGuid))
                    {
                        // A POU whose trimmed declaration text does not start with "PROGRAM" is
                        // reported as a function block, so functions and any other POU kind fall
                        // into that group too.
                        if (!((ITextVarDeclObject)editObject.Object.Interface).TextDocument.Text.Trim().StartsWith("PROGRAM"))
                        {
                            typeName = "FunctionBlockObject";
                        }
                    }
                }


                switch (typeName)
                {
                    case "POUObject":
                        returnList.Add(new CodesysPouObject { Name = metaObjectStub.Name });
                        break;
                    case "FunctionBlockObject":
                        returnList.Add(new CodesysFunctionBlockObject { Name = metaObjectStub.Name });
                        break;
                }
            }

            var managedLibraryManager = ComponentManager.Singleton.CreateInstance<IManagedLibraryManager10>(GuidManagedLibraryManager);
            var managedLibraries = managedLibraryManager.GetAllLibraries(false);

            // Libraries come from all installed libraries, not only those referenced by the
            // project, and the display name fills both Name and LibraryPath.
            returnList.AddRange(managedLibraries.Select(x => new CodesysLibraryObject { Name = x.DisplayName, LibraryPath = x.DisplayName }));

            returnList.AddRange(
                m_CodesysObjectManager.GetObjectsOfType<IDUTObject>()
                    .Where(x => !DutIsEnum(x))
                    .Select(x => new CodesysStructObject { Name = x.MetaObject.Name })
            );

            returnList.AddRange(
                m_CodesysObjectManager.GetObjectsOfType<IDUTObject>()
                .Where(DutIsEnum)
                .Select(x => new CodesysEnumObject { Name = x.MetaObject.Name })
            );

            returnList.AddRange(
                m_CodesysObjectManager.GetObjectsOfType<IGVLObject>()
                .Select(x => new CodesysGvlObject { Name = x.MetaObject.Name })
            );

            return returnList;
        }

        /// <summary>
        /// Reads the DUT's signature from the language model and tests its enum flag, which relies
        /// on a compiled model as GetObjectInfos ensures.
        /// </summary>
        private bool DutIsEnum(IDUTObject dutObject)
        {
            return SystemInstances.LanguageModelMgr.FindSignature(dutObject.MetaObject.ObjectGuid, out var preCompileContext).GetFlag(SignatureFlag.Enum);
        }

        /// <summary>
        /// The portal folder node is the target for DUT generation and the parent searched by
        /// DeletePortalSubFolder.
        /// </summary>
        private IPSNode GetPortalFolder()
        {
            return m_CodesysProjectService.GetPortalFolderNode();
        }
    }
}
