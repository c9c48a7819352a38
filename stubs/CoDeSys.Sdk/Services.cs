// Stand-in for the CODESYS host's services: language model, gateways, compiler versions, libraries, archives and the rest that the plug-in asks for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.Core.Options;
using _3S.CoDeSys.DeviceEditorSoftMotion;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.GVLObject;
using _3S.CoDeSys.LibManObject;
using _3S.CoDeSys.OnlineCommands;
using _3S.CoDeSys.ProjectArchive;
using _3S.CoDeSys.Refactoring;
using _3S.CoDeSys.VarDeclObject;
using _3S.CoDeSys.VersionCompatibilityManager;

namespace CoDeSys.Sdk
{
    /// <summary>The language model of the primary project: each POU, GVL and DUT has the signature of the declarations made in it.</summary>
    public class LanguageModelManager : ILanguageModelManager, ICompileContext, IPrecompileContext
    {
        public IEnumerable<ICompileContext> CompileContexts => new ICompileContext[] { this };

        public IEnumerable<ISignature> GVLSignatures => Signatures().Where(x => x.Owner is IGVLObject);

        /// <summary>
        /// Compile does no compilation and reports success for any application GUID. The host
        /// compiler can fail and report errors.
        /// </summary>
        public bool Compile(Guid applicationGuid)
        {
            return true;
        }

        public ISignature FindSignature(Guid objectGuid, out IPrecompileContext context)
        {
            context = this;
            return Signatures().FirstOrDefault(x => x.ObjectGuid == objectGuid);
        }

        public ICompileContext GetCompileContext(Guid applicationGuid)
        {
            return this;
        }

        public IPrecompileContext GetPrecompileContext(Guid applicationGuid)
        {
            return this;
        }

        /// <summary>
        /// No scope is built in this stub, so callers get null, whereas CODESYS returns a scope for
        /// the signature.
        /// </summary>
        public IScope CreateScope(ISignature signature, Guid applicationGuid)
        {
            return null;
        }

        /// <summary>
        /// The global scope is null here as well.
        /// </summary>
        public IScope CreateGlobalIScope()
        {
            return null;
        }

        public ISignature GetSignature(string name)
        {
            return Signatures().FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<ISignature> FindSignature(string name)
        {
            return Signatures().Where(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private IEnumerable<Signature> Signatures()
        {
            var project = SystemInstances.Engine.Projects.PrimaryProject as Project;
            return project == null ? Enumerable.Empty<Signature>() : project.Objects
                .Where(x => x.Object is DeclaringObject).Select(x => new Signature(x)).ToArray();
        }
    }

    internal class Signature : ISignature6
    {
        internal Signature(ObjectEntry entry)
        {
            Name = entry.Name;
            ObjectGuid = entry.ObjectGuid;
            Owner = entry.Object;
            All = ((DeclaringObject)entry.Object).Interface.Declarations.Select(x => (IVariable)new DeclaredVariable(x)).ToArray();
        }

        public string Name { get; }

        public object Owner { get; }

        public Guid ObjectGuid { get; }

        public IVariable[] All { get; }

        public string LibraryPath => null;

        public bool GetFlag(SignatureFlag flag)
        {
            return false;
        }
    }

    /// <summary>A declared variable; its type is the declared type text.</summary>
    internal class DeclaredVariable : IVariable, ICompiledType
    {
        private readonly IVarDeclaration m_Declaration;

        internal DeclaredVariable(IVarDeclaration declaration)
        {
            m_Declaration = declaration;
        }

        public string Name => m_Declaration.Name;

        public string OrgName => m_Declaration.Name;

        public ICompiledType Type => this;

        public ICompiledType OriginalType => this;

        public string Comment => m_Declaration.Comment;

        public object Initial => m_Declaration.InitValue;

        public TypeClass Class => 0;

        public ICompiledType BaseType => null;

        public bool HasFlag(VarFlag flag)
        {
            return flag == VarFlag.Constant && m_Declaration.Flags.HasFlag(VarDeclarationFlags.Constant);
        }

        public override string ToString()
        {
            return m_Declaration.Type;
        }
    }

    /// <summary>The gateways; a gateway's <see cref="Gateway.Targets"/> are the devices its scan finds.</summary>
    public class OnlineManager : IOnlineManager
    {
        private readonly List<IGateway> m_Gateways = new List<IGateway>();

        public IGateway[] GetGateways()
        {
            return m_Gateways.ToArray();
        }

        public IGatewayDriver[] GetGatewayDrivers()
        {
            return new IGatewayDriver[] { new GatewayDriver() };
        }

        public IGateway AddGateway(string name, Guid gatewayGuid, Guid driverGuid, object parameters)
        {
            var gateway = new Gateway(gatewayGuid);
            m_Gateways.Add(gateway);
            return gateway;
        }
    }

    internal class GatewayDriver : IGatewayDriver
    {
        public string Name => "TCP/IP";

        public Guid DriverGuid { get; } = Guid.NewGuid();

        public object CreateParams()
        {
            return null;
        }
    }

    public class Gateway : IGateway
    {
        internal Gateway(Guid gatewayGuid)
        {
            GatewayGuid = gatewayGuid;
        }

        public IGatewayDriver Driver { get; } = new GatewayDriver();

        public Guid GatewayGuid { get; }

        public List<ITargetDescription> Targets { get; } = new List<ITargetDescription>();

        public bool IsConnected { get; private set; }

        /// <summary>Reports each target, then the end of the scan, on a worker thread.</summary>
        public IAsyncResult BeginEnumDevices(EnumDevicesCallback deviceCallback, AsyncCallback completed, object state)
        {
            var result = new ScanResult(state);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Targets.ForEach(x => deviceCallback(x, result));
                result.Done.Set();
                completed?.Invoke(result);
            });
            return result;
        }

        public void EndEnumDevices(IAsyncResult asyncResult)
        {
            asyncResult?.AsyncWaitHandle.WaitOne();
        }

        public void Connect()
        {
            IsConnected = true;
        }

        public void Disconnect()
        {
            IsConnected = false;
        }

        private class ScanResult : IAsyncResult
        {
            public ScanResult(object state)
            {
                AsyncState = state;
            }

            public ManualResetEvent Done { get; } = new ManualResetEvent(false);

            public object AsyncState { get; }

            public WaitHandle AsyncWaitHandle => Done;

            public bool CompletedSynchronously => false;

            public bool IsCompleted => Done.WaitOne(0);
        }
    }

    public class TargetDescription : ITargetDescription2
    {
        public TargetDescription(string name, object address, string vendorName)
        {
            Name = name;
            Address = address;
            VendorName = vendorName;
        }

        public string Name { get; }

        public object Address { get; }

        public string VendorName { get; }
    }

    public class CompilerVersionManager : ICompilerVersionManager2
    {
        public CompilerVersionManager(params Version[] availableCompilerVersions)
        {
            AvailableCompilerVersions = availableCompilerVersions;
        }

        public Version[] AvailableCompilerVersions { get; }

        public Version CompilerVersion { get; private set; }

        public void SetCompilerVersion(Version version)
        {
            CompilerVersion = version;
        }
    }

    public class OptionStorage : IOptionStorage
    {
        /// <summary>
        /// Save writes nothing to the stream, so no option data is produced, unlike the host, which
        /// serialises the option tree.
        /// </summary>
        public void Save(OptionRoot root, Stream stream)
        {
        }
    }

    internal class ManagedLibraryManager : IManagedLibraryManager10
    {
        public object[] GetAllRepositories()
        {
            return new object[] { "System" };
        }

        /// <summary>
        /// InstallLibrary copies nothing into any repository and returns null instead of the
        /// installed library.
        /// </summary>
        public IManagedLibrary InstallLibrary(object repository, string path, bool overwrite)
        {
            return null;
        }

        public IManagedLibrary[] GetAllLibraries(bool includeHidden)
        {
            return new IManagedLibrary[0];
        }

        public IManagedLibrary FindLibrary(string displayName, out object repository)
        {
            repository = null;
            return null;
        }

        public string GetFilePath(IManagedLibrary library)
        {
            return null;
        }
    }

    public class LibraryLoader : ILibraryLoader10
    {
        public IEnumerable<string> GetReferencedLibraries(int projectHandle, Guid applicationGuid, string title, string company)
        {
            return new string[0];
        }

        public void ParseDisplayName(string displayName, out string title, out string version, out string company)
        {
            // All three parts come out empty for any input. The host splits a display name of the
            // form "Title, Version (Company)" into those parts.
            title = version = company = string.Empty;
        }

        public void LoadLibrary(string displayName, int projectHandle, Guid applicationGuid, bool system)
        {
        }

        public void ReplaceLibrary(int projectHandle, Guid applicationGuid, string oldDisplayName, string newDisplayName)
        {
        }
    }

    internal class ProjectArchiveService : IProjectArchiveService
    {
        public void LoadArchiveFile(Stream stream, out string fileName, out IEnumerable<IProjectArchiveItem> items, out IEnumerable<string> infoBoxMessages, out string templateId)
        {
            fileName = string.Empty;
            items = new IProjectArchiveItem[0];
            infoBoxMessages = new string[0];
            templateId = string.Empty;
        }

        /// <summary>
        /// Nothing is extracted to the path, and the listener gets no notification.
        /// </summary>
        public void ExtractArchiveFile(Stream stream, string path, IEnumerable<IProjectArchiveItem> items, Dictionary<string, string> renames, IExtractionNotificationListener listener)
        {
        }
    }

    internal class DeviceDescriptionConverter : IDeviceDescriptionConverter4
    {
        public int DeviceDescriptionCount => 0;

        public bool Import(Stream stream, string path)
        {
            return true;
        }

        public void GetDeviceDescription(int index, Stream stream)
        {
        }

        public void CleanUp()
        {
        }
    }

    internal class LoginService : ILoginService
    {
        /// <summary>
        /// Login and Logout do nothing in this stub: no connection to a runtime is made and no
        /// application is started or stopped.
        /// </summary>
        public void Login(Guid applicationGuid, bool startApplications)
        {
        }

        public void Logout(Guid applicationGuid)
        {
        }
    }

    public class RefactoringService : IRefactoringService, IRefactoringFactories, IRefactoringRenameVariableOperation
    {
        public IRefactoringFactories Factories => this;

        public IRefactoringRenameVariableOperation CreateRenameVariableOperation(ISignature signature, IVariable variable, string description, string newName)
        {
            return this;
        }

        public void PerformRefactoring(IRefactoringRenameVariableOperation operation, object tag)
        {
        }
    }

    public class NativeXmlService : INativeXmlImportService2, INativeXmlExportService2
    {
        public void Import(IPSNode target, string[] files, Func<ISVObjectStreamEntry[], ISVObjectStreamEntry[]> filter, INativeImportProgressReporter reporter)
        {
        }

        public void Export(List<IPSNode> nodes, string path, bool recursive, object profile, string profileName, IArchiveReporter reporter)
        {
        }
    }

    public class SoftMotionEditor : IStaticSoftMotionEditor3
    {
        public void ChangeDriveScalingSettings(IDeviceObject drive, uint positionFactor, uint positionDivisor, uint velocityFactor, uint velocityDivisor, uint accelerationFactor, uint accelerationDivisor, bool interactive)
        {
        }
    }

    public class VersionCompatibilityManager : IVersionCompatibilityManager2
    {
        public VersionUpdateFlags Flags { get; private set; }

        public void SetVersionUpdateFlags(VersionUpdateFlags flags)
        {
            Flags = flags;
        }
    }
}
