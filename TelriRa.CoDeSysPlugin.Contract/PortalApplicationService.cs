/*
 * Defines the duplex WCF contract through which a client drives the plug-in. It holds two
 * pipe-name constants, the service interface for opening, building, deploying and editing a
 * project, and the callback interface the service uses to report back. It also holds the LogLevel
 * and CodeSysPluginHost enums. A client connects on one of the two pipe names, implements
 * IPortalApplicationServiceCallback to receive scan results and progress messages, and then calls
 * service operations; three of them take a CodeSysPluginHost naming the host program in use.
 */
using System.Collections.Generic;
using System.Net;
using System;
using System.ServiceModel;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.CoDeSysPlugin.Contract.Device;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin.Contract
{
    public static class PortalApplicationServiceConstants
    {
        /// <summary>
        /// nameof yields the interface name itself, so this pipe is "IPortalApplicationService".
        /// </summary>
        public const string CoDeSysPluginNamedPipe = nameof(IPortalApplicationService);
        /// <summary>
        /// Appending "BCS" gives "IPortalApplicationServiceBCS", keeping the BCS Tools pipe
        /// distinct from the CODESYS one.
        /// </summary>
        public const string BcsToolsNamedPipe = nameof(IPortalApplicationService) + "BCS";
    }

    /// <summary>
    /// Declaring a CallbackContract makes the service duplex, so clients need a duplex-capable
    /// binding and must supply a callback instance when creating the channel.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IPortalApplicationServiceCallback))]
    public interface IPortalApplicationService
    {
        /// <summary>
        /// No operation sets IsOneWay, so each call, including void ones, waits for the service's
        /// reply or fault.
        /// </summary>
        [OperationContract]
        void SetNamingPrefix(string prefix);

        [OperationContract]
        bool CreateProject(string location, string name, int deviceType, string deviceId, string deviceVersion, string compilerVersion, bool createSymbolConfiguration);

        [OperationContract]
        bool OpenProjectAdvanced(CodeSysPluginHost pluginHost, string path, int deviceType, string deviceId, string deviceVersion, string compilerVersion, bool createSymbolConfiguration);

        [OperationContract]
        bool OpenProject(CodeSysPluginHost pluginHost, string path);

        [OperationContract]
        bool IsProjectOpen(string path);

        [OperationContract]
        string GetProjectPath();

        [OperationContract]
        void SaveProject();

        [OperationContract]
        void SaveProjectAs(string path);

        [OperationContract]
        void CloseProject();

        [OperationContract]
        void BuildProject(CodeSysPluginHost codeSysPluginHost);

        [OperationContract]
        void DeployProject(string ipAddress, bool runApplications);

        [OperationContract]
        void Logout();

        [OperationContract]
        void ImportArchive(string path);

        [OperationContract]
        void ImportDevice(string path);

        [OperationContract]
        Guid[] ImportXmlNative(string path);

        [OperationContract]
        void InstallAndAddLibrary(string path);

        [OperationContract]
        void AddLibrary(string name, string company, string version, string path);

        /// <summary>
        /// params affects only C# call sites; on the wire the names travel as an ordinary array.
        /// </summary>
        [OperationContract]
        bool ExportXmlNative(string path, params string[] names);

        [OperationContract]
        void ExportLibrary(string path, string libraryPath);

        [OperationContract]
        void SetCurrentImportFolder(string folderName);

        [OperationContract]
        DeviceIdentificationDto GetTopDevice();

        [OperationContract]
        Dictionary<string, Guid> SetConnections(IEnumerable<ConnectionDto> connectionDtos);

        [OperationContract]
        void ScanNetwork();

        [OperationContract]
        void RemoveGlobalVariable(string objectName, string variableName);

        [OperationContract]
        void AddPouToTask(string task, string pou);

        [OperationContract]
        void AddGlobalVariable(string rootName, string name, string type, string comment);

        [OperationContract]
        void AddVariableToSymbolConfiguration(string pou, string variableName);

        [OperationContract]
        void RemovePouFromTask(string pou, string task);

        [OperationContract]
        void DefineIOMappings(List<Variable> variables, List<ConnectionDto> connectionDtos);

        [OperationContract]
        void DeclareVariablesInGVL(List<Variable> variables);

        [OperationContract]
        List<Variable> GetGvlVariableDeclarations(string pouName);

        [OperationContract]
        List<string> RenameItemAndReferences(string pouName, string newName);

        [OperationContract]
        List<VariableType> GetRequiredTypes(string pouName);

        [OperationContract]
        List<string> GetRequiredLibraries(string objectInfoName);

        [OperationContract]
        List<CodesysObjectInfo> GetObjectInfos();

        [OperationContract]
        void DeleteObject(string name);

        [OperationContract]
        void DeleteObjectByGuid(Guid guid);

        [OperationContract]
        bool ObjectExists(string name);

        [OperationContract]
        bool ObjectExistsByGuid(Guid guid);

        [OperationContract]
        void DeletePortalSubFolder(string folderName);

        [OperationContract]
        void ConfigureTasks(List<ConnectionDto> connectionDtos);

        [OperationContract]
        void BringApplicationToFront();

        [OperationContract]
        void ClearLanguageModel();

        [OperationContract]
        void EnsureAllObjectsCommited();

        [OperationContract]
        void SetNextoIpAddress(string deviceName, IPAddress ipAddress);

        [OperationContract]
        bool IsProjectDirty();

        [OperationContract]
        void Cleanup();
    }

    public interface IPortalApplicationServiceCallback
    {
        /// <summary>
        /// Callback operations are request-reply as well, so the service waits for the client to
        /// return from each notification.
        /// </summary>
        [OperationContract]
        void OnScanNetworkDeviceDetected(string name, string ipAddress, string vendorName);

        [OperationContract]
        void OnScanCompleted();

        [OperationContract]
        void ProgressMessage(LogMessage logMessage);
    }

    /// <summary>
    /// None is 0 and Success is 5; Info and Notice are aliases, both equal to Information (2).
    /// </summary>
    public enum LogLevel
    {
        None,
        Debug,
        Information,
        Warning,
        Error,
        Success,
        Info = Information,
        Notice = Information
    }

    /// <summary>
    /// The program that hosts the plug-in: CODESYS (under the names the portal's callers use) or BCS Tools.
    /// </summary>
    public enum CodeSysPluginHost
    {
        /// <summary>
        /// CodeSysProfessional is 0 and is also the default value; BcsTools is 1.
        /// </summary>
        CodeSysProfessional,
        BcsTools,
        /// <summary>
        /// These three names all equal CodeSysProfessional and BcsAutomationSettings equals
        /// BcsTools, so a switch cannot list an alias and its original as separate cases.
        /// </summary>
        Device = CodeSysProfessional,
        CodeSysInstance = CodeSysProfessional,
        DeviceTaskSetup = CodeSysProfessional,
        BcsAutomationSettings = BcsTools
    }
}
