// Stand-in for the CODESYS SDK: the object, device, language-model and object-kind interfaces that TelriRa.CoDeSysPlugin calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.TextDocument;
using _3S.CoDeSys.VarDeclObject;

namespace _3S.CoDeSys.Core.Objects
{
    public interface IObject
    {
        IMetaObject MetaObject { get; }
    }

    public interface IFolderObject : IObject
    {
    }

    public interface IMetaObject
    {
        IObject Object { get; }
        Guid ObjectGuid { get; }
        string Name { get; }
        bool IsToModify { get; }
        Guid[] SubObjectGuids { get; }
    }

    public interface IMetaObjectStub
    {
        Guid ObjectGuid { get; }
        Guid ParentObjectGuid { get; }
        string Name { get; }
        Type ObjectType { get; }
        Guid[] SubObjectGuids { get; }
        object[] Properties { get; }
    }

    public interface IObjectFactory
    {
        IObject Create(string type, string id, string version);
        void ObjectCreated(int projectHandle, Guid objectGuid);
    }

    public interface IObjectFactoryManager
    {
        IObjectFactory GetFactory(Guid factoryGuid);
    }

    public interface IObjectManager
    {
        IObjectFactoryManager ObjectFactoryManager { get; }
        IMetaObject GetObjectToRead(int projectHandle, Guid objectGuid);
        IMetaObject GetObjectToModify(int projectHandle, Guid objectGuid);
        void SetObject(IMetaObject metaObject, bool commit, object tag);
        Guid[] GetAllObjects(int projectHandle);
        IMetaObjectStub GetMetaObjectStub(int projectHandle, Guid objectGuid);
        Guid AddObject(int projectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string name);
        Guid AddObject(int projectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string name, int index);
        void RenameObject(int projectHandle, Guid objectGuid, string name);
        bool ExistsObject(int projectHandle, Guid objectGuid);
        IStructuredView GetStructuredView(int projectHandle, Guid viewGuid);
    }

    public interface IObjectManager2 : IObjectManager
    {
    }

    public interface IObjectManager8 : IObjectManager2
    {
        IProjectStructure GetProjectStructure(int projectHandle);
    }

    public interface IProjectStructure
    {
        IPSNode FindNode(Guid objectGuid, bool recursive);
        void RemoveNodes(IPSNode[] nodes);
        IEnumerable<IPSNode> GetAllNodes();
    }

    public interface IPSNode
    {
        Guid ObjectGuid { get; }
        bool IsFolder { get; }
        IPSNode[] GetNodes();
        string GetName(bool withPath);
        IPSNode AddNode(Guid objectGuid, IObject obj, string name);
        IPSNode AddNode(Guid objectGuid, IObject obj, string name, int index);
        void RemoveWithoutParentCheck();
    }

    public interface ISVObjectStreamEntry
    {
    }

    /// <summary>Progress callback of the native XML import.</summary>
    public interface INativeImportProgressReporter
    {
    }

    /// <summary>Progress callback of the native XML export.</summary>
    public interface IArchiveReporter
    {
    }

    public interface INativeXmlImportService2
    {
        void Import(IPSNode target, string[] files, Func<ISVObjectStreamEntry[], ISVObjectStreamEntry[]> filter, INativeImportProgressReporter reporter);
    }

    public interface INativeXmlExportService2
    {
        void Export(List<IPSNode> nodes, string path, bool recursive, object profile, string profileName, IArchiveReporter reporter);
    }
}

namespace _3S.CoDeSys.Core.Device
{
    public interface IDeviceIdentification
    {
        int Type { get; }
        string Id { get; }
        string Version { get; }
    }

    public interface IDeviceInfo
    {
        string Name { get; }
    }

    public interface IDeviceDescription
    {
        IDeviceIdentification DeviceIdentification { get; }
        IDeviceInfo DeviceInfo { get; }
    }

    public interface IDeviceProperty
    {
        IDeviceIdentification DeviceIdentification { get; }
    }

    public interface IDeviceRepository
    {
        IDeviceDescription[] GetAllDevices();
        IDeviceDescription GetDevice(IDeviceIdentification identification);
        IDeviceIdentification ImportDevice(string path, object options);
        IDeviceIdentification ImportDevice(Stream stream, object options, string path);
        IDeviceIdentification CreateDeviceIdentification(int type, string id, string version);
    }

    public interface IDeviceDescriptionConverter
    {
        int DeviceDescriptionCount { get; }
        bool Import(Stream stream, string path);
        void GetDeviceDescription(int index, Stream stream);
        void CleanUp();
    }

    public interface IDeviceDescriptionConverter4 : IDeviceDescriptionConverter
    {
    }
}

namespace _3S.CoDeSys.DeviceObject
{
    public enum ChannelType
    {
        None,
        NoChannel,
        Input,
        Output,
        Parameter,
        ReadVariable,
        WriteVariable
    }

    /// <summary>
    /// This stub's enum has only ReadWrite, while the CODESYS SDK's AccessRight enum also names
    /// other access rights.
    /// </summary>
    public enum AccessRight
    {
        ReadWrite
    }

    public enum AlwaysMappingMode
    {
        AlwaysInBusCycle,
        OnProgramDownload,
        AlwaysDisabled,
        AlwaysEnabled,
        Always,
        Variable
    }

    public enum StopResetBehaviour
    {
        SetToDefault,
        ClearOutputsOnStop
    }

    public interface IDeviceObject : IObject
    {
        IDeviceIdentification DeviceIdentification { get; }
        IList<IConnector> Connectors { get; }
        ICommunicationSettings CommunicationSettings { get; }
    }

    public interface IDeviceObject2 : IDeviceObject
    {
        IDriverInfo DriverInfo { get; }
    }

    public interface IDeviceObject11 : IDeviceObject2
    {
        bool CreateBitChannels { get; set; }
    }

    /// <summary>Driver settings of a device; <see cref="BusCycleTaskGuid"/> is the task that runs its bus cycle.</summary>
    public interface IDriverInfo
    {
        Guid BusCycleTaskGuid { get; set; }
    }

    public interface IDriverInfo4 : IDriverInfo
    {
        StopResetBehaviour StopResetBehaviourSetting { get; set; }
        bool UpdateIOsInStop { get; set; }
    }

    public interface IDriverInfo11 : IDriverInfo4
    {
        AlwaysMappingMode PlcAlwaysMappingMode { get; set; }
        bool PlcAlwaysMapping { get; set; }
    }

    public interface ICommunicationSettings
    {
        Guid Gateway { get; set; }
        object Address { get; set; }
    }

    public interface ICommunicationSettings2 : ICommunicationSettings
    {
        string Name { get; set; }
    }

    public interface IAdapter
    {
        int ModulesCount { get; }
        IList<Guid> Modules { get; }
    }

    public interface IConnector
    {
        IParameterSet HostParameterSet { get; }
        IList<IAdapter> Adapters { get; }
    }

    public interface IConnector11 : IConnector
    {
        AlwaysMappingMode AlwaysMappingMode { get; set; }
        bool AlwaysMapping { get; set; }
    }

    public interface IVariableMapping
    {
        string Variable { get; set; }
    }

    public interface IVariableMappingCollection : IEnumerable
    {
        int Count { get; }
        IVariableMapping this[int index] { get; }
        void AddMapping(string variable, bool createVariable);
    }

    public interface IIoMapping
    {
        IVariableMappingCollection VariableMappings { get; }
    }

    public interface IDataElement
    {
        string Value { get; set; }
        string Identifier { get; }
        bool HasSubElements { get; }
        IList<IDataElement> SubElements { get; }
        IIoMapping IoMapping { get; }
        long GetBitSize();
    }

    public interface IParameter : IDataElement
    {
        long Id { get; }
        string VisibleName { get; }
        string Description { get; }
        string BaseType { get; }
        ChannelType ChannelType { get; }
        string UserComment { set; }
        AccessRight GetAccessRight(bool online);
    }

    public interface IParameterSet : IEnumerable
    {
        IParameter GetParameter(long id);
        IParameter AddParameter(long id, string name, AccessRight onlineAccess, AccessRight offlineAccess, ChannelType channelType, string type);
        void RemoveParameter(long id);
        bool Contains(long id);
    }
}

namespace _3S.CoDeSys.TaskConfig
{
    public enum KindOfTask
    {
        Cyclic,
        External
    }

    public interface IPouObject
    {
        string Name { get; }
    }

    public interface ITaskObject : IObject
    {
        string Name { get; }
        IList<IPouObject> POUs { get; }
        string Interval { get; set; }
        KindOfTask KindOf { get; set; }
        string ExternalEvent { get; set; }
        IPouObject CreatePOU(string name);
    }

    public interface ITaskConfigObject : IObject
    {
    }
}

namespace _3S.CoDeSys.TextDocument
{
    public interface ITextDocument
    {
        string Text { get; set; }
    }
}

namespace _3S.CoDeSys.VarDeclObject
{
    /// <summary>
    /// This stub's enum declares no members, while the CODESYS SDK's VarDeclarationScope names the
    /// scopes a declaration can have.
    /// </summary>
    public enum VarDeclarationScope
    {
    }

    [Flags]
    public enum VarDeclarationFlags
    {
        Constant = 1
    }

    public interface IVarDeclaration
    {
        VarDeclarationScope Scope { get; }
        string Name { get; }
        string Type { get; }
        string InitValue { get; }
        string Address { get; }
        string Comment { get; }
        VarDeclarationFlags Flags { get; }
    }

    public interface IVarDeclObject
    {
        void Declare(IVarDeclaration declaration);
    }

    public interface IVarDeclObject2 : IVarDeclObject
    {
        IObject OwnerObject { get; }
        void RemoveDeclaration(string name);
        void ReplaceDeclaration(string name, IVarDeclaration declaration);
    }

    public interface ITextVarDeclObject
    {
        ITextDocument TextDocument { get; }
    }
}

namespace _3S.CoDeSys.POUObject
{
    public interface IPOUObject : IObject
    {
        IVarDeclObject Interface { get; }
        object Implementation { get; set; }
    }
}

namespace _3S.CoDeSys.DUTObject
{
    public interface IDUTObject : IObject
    {
        IVarDeclObject Interface { get; }
    }
}

namespace _3S.CoDeSys.GVLObject
{
    public interface IGVLObject : IObject
    {
        IVarDeclObject Interface { get; }
    }
}

namespace _3S.CoDeSys.ImplementationObject
{
    public interface IImplementationObjectFactory
    {
        object Create();
    }
}

namespace _3S.CoDeSys.STObject
{
    public interface ISTImplementationObject
    {
        ITextDocument TextDocument { get; }
    }
}

namespace _3S.CoDeSys.ApplicationObject
{
    public interface IApplicationObject : IObject
    {
    }
}

namespace _3S.CoDeSys.PlcLogicObject
{
    public interface IPlcLogicObject : IObject
    {
    }
}

namespace _3S.CoDeSys.WorkspaceObject
{
    public interface IWorkspaceObject : IObject
    {
        byte[] OptionData { set; }
    }
}

namespace _3S.CoDeSys.Core.LanguageModel
{
    public enum TypeClass
    {
        Array = 1,
        MpArray,
        Enum,
        Userdef
    }

    [Flags]
    public enum VarFlag
    {
        Constant = 1,
        Retain = 2
    }

    public enum SignatureFlag
    {
        Enum
    }

    public interface IScope
    {
    }

    public interface ICompiledType
    {
        TypeClass Class { get; }
        ICompiledType BaseType { get; }
    }

    public interface IArrayDimension
    {
        int LowerBorderInt(out bool isNotConstant, IScope scope);
        int UpperBorderInt(ref bool isNotConstant, IScope scope);
    }

    public interface IArrayType : ICompiledType
    {
        IArrayDimension[] Dimensions { get; }
    }

    public interface IVariable
    {
        string Name { get; }
        string OrgName { get; }
        ICompiledType Type { get; }
        ICompiledType OriginalType { get; }
        string Comment { get; }
        object Initial { get; }
        bool HasFlag(VarFlag flag);
    }

    public interface ISignature
    {
        Guid ObjectGuid { get; }
        IVariable[] All { get; }
        string LibraryPath { get; }
        bool GetFlag(SignatureFlag flag);
    }

    public interface ISignature6 : ISignature
    {
    }

    public interface IPrecompileContext
    {
        IEnumerable<ISignature> FindSignature(string name);
    }

    public interface ICompileContext
    {
        IEnumerable<ISignature> GVLSignatures { get; }
        ISignature GetSignature(string name);
        IScope CreateGlobalIScope();
    }

    public interface ILanguageModelManager
    {
        IEnumerable<ICompileContext> CompileContexts { get; }
        bool Compile(Guid applicationGuid);
        ISignature FindSignature(Guid objectGuid, out IPrecompileContext context);
        ICompileContext GetCompileContext(Guid applicationGuid);
        IPrecompileContext GetPrecompileContext(Guid applicationGuid);
        IScope CreateScope(ISignature signature, Guid applicationGuid);
    }

    public interface ICompilerVersionManager
    {
    }

    public interface ICompilerVersionManager2 : ICompilerVersionManager
    {
        Version[] AvailableCompilerVersions { get; }
        void SetCompilerVersion(Version version);
    }
}

namespace _3S.CoDeSys.SymbolConfigObject
{
    public enum SymbolAccess
    {
        PlcReadPlcWritePlcVariable
    }

    public interface ISymbolVariable
    {
        string Name { get; }
        string Type { get; }
        SymbolAccess MaximalAccess { get; }
        object VariableType { get; }
    }

    public interface ISymbolSignature
    {
        string Name { get; }
        object LibraryId { get; }
        Guid SignatureGuid { get; }
        IList<ISymbolVariable> Variables { get; }
        ISymbolVariable CreateVariable(string name, string type, SymbolAccess access, SymbolAccess maximalAccess, object variableType);
    }

    public interface ISymbolConfigObject4 : IObject
    {
        IList<ISymbolSignature> SelectedSignatures { get; }
        IEnumerable<ISymbolSignature> GetAvailableTopLevelSignatures(bool includeLibraries);
        ISymbolSignature CreateSignature(string name, object libraryId, Guid signatureGuid);
    }
}

namespace _3S.CoDeSys.LibManObject
{
    public interface IManagedLibrary
    {
        string Title { get; }
        string Company { get; }
        Version Version { get; }
        string DisplayName { get; }
    }

    public interface IManagedLibraryManager
    {
        object[] GetAllRepositories();
        IManagedLibrary InstallLibrary(object repository, string path, bool overwrite);
        IManagedLibrary[] GetAllLibraries(bool includeHidden);
        IManagedLibrary FindLibrary(string displayName, out object repository);
    }

    public interface IManagedLibraryManager10 : IManagedLibraryManager
    {
        string GetFilePath(IManagedLibrary library);
    }

    public interface ILibraryLoader10
    {
        IEnumerable<string> GetReferencedLibraries(int projectHandle, Guid applicationGuid, string title, string company);
        void ParseDisplayName(string displayName, out string title, out string version, out string company);
        void LoadLibrary(string displayName, int projectHandle, Guid applicationGuid, bool system);
        void ReplaceLibrary(int projectHandle, Guid applicationGuid, string oldDisplayName, string newDisplayName);
    }
}

namespace _3S.CoDeSys.ProjectArchive
{
    public interface IProjectArchiveItem
    {
    }

    /// <summary>Callback of an archive extraction.</summary>
    public interface IExtractionNotificationListener
    {
    }

    public interface IProjectArchiveService
    {
        void LoadArchiveFile(Stream stream, out string fileName, out IEnumerable<IProjectArchiveItem> items, out IEnumerable<string> infoBoxMessages, out string templateId);
        void ExtractArchiveFile(Stream stream, string path, IEnumerable<IProjectArchiveItem> items, Dictionary<string, string> renames, IExtractionNotificationListener listener);
    }
}

namespace _3S.CoDeSys.Refactoring
{
    public interface IRefactoringRenameVariableOperation
    {
    }

    public interface IRefactoringFactories
    {
        IRefactoringRenameVariableOperation CreateRenameVariableOperation(ISignature signature, IVariable variable, string description, string newName);
    }

    public interface IRefactoringService
    {
        IRefactoringFactories Factories { get; }
        void PerformRefactoring(IRefactoringRenameVariableOperation operation, object tag);
    }
}

namespace _3S.CoDeSys.DeviceEditorSoftMotion
{
    public interface IStaticSoftMotionEditor3
    {
        void ChangeDriveScalingSettings(IDeviceObject drive, uint positionFactor, uint positionDivisor, uint velocityFactor, uint velocityDivisor, uint accelerationFactor, uint accelerationDivisor, bool interactive);
    }
}

namespace _3S.CoDeSys.VersionCompatibilityManager
{
    [Flags]
    public enum VersionUpdateFlags
    {
        KeepDeviceFirmware = 1,
        KeepPlcFirmware = 2
    }

    public interface IVersionCompatibilityManager2
    {
        void SetVersionUpdateFlags(VersionUpdateFlags flags);
    }
}
