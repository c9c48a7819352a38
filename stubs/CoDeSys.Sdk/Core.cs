// Stand-in for the CODESYS SDK: the engine, commands, components and online interfaces that TelriRa.CoDeSysPlugin calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.Core.Options;
using _3S.CoDeSys.Core.Views;
using Sdk = CoDeSys.Sdk;

namespace _3S.CoDeSys.Core
{
    /// <summary>The host's system instances, kept by the component manager's instance factory.</summary>
    public static class SystemInstances
    {
        public static IEngine Engine { get => Get<IEngine>(); set => Set(value); }
        public static IObjectManager ObjectMgr { get => Get<IObjectManager>(); set => Set(value); }
        public static IOnlineManager OnlineMgr { get => Get<IOnlineManager>(); set => Set(value); }
        public static ILanguageModelManager LanguageModelMgr { get => Get<ILanguageModelManager>(); set => Set(value); }
        public static IOptionStorage OptionStorage { get => Get<IOptionStorage>(); set => Set(value); }
        public static IWin32Window FrameForm { get => Get<IWin32Window>(); set => Set(value); }

        private static T Get<T>() => ComponentManager.Singleton.InstanceFactory.GetSystemInstance<T>();

        private static void Set(object instance) => ComponentManager.Singleton.InstanceFactory.AddSystemInstance(instance);
    }

    public interface IEngine
    {
        event Action UIReady;
        IProjects Projects { get; }
        ICommandManager CommandManager { get; }
    }

    public interface IEngine7 : IEngine
    {
        event Action ConsoleReady;
    }

    public enum ProjectAttributes
    {
        Primary,
        ProvidesLanguageModel
    }

    public interface IProjects
    {
        event Action<IProject, IProject> PrimaryProjectSwitched;
        IProject PrimaryProject { get; }
        IProject CreateProject(string location, string name, ProjectAttributes[] attributes);
        IProject OpenProject(string path, ProjectAttributes[] attributes);
    }

    public interface IProject
    {
        int Handle { get; }
        string Path { get; set; }
        Guid ActiveApplication { get; set; }
        bool Dirty { get; }
        void Save();
        void Close();
        void SelectSVNode(ISVNode node, bool expand);
    }

    public interface ICommandManager
    {
        ICommand[] GetCommands(Guid category);
        ICommand GetCommand(Guid command);
    }

    public interface ICommandManager2 : ICommandManager
    {
        void ExecuteCommand(Guid command, params string[] arguments);
    }

    public interface ICommandManager3 : ICommandManager2
    {
        string[] CreateStandardCommandBatchArguments(Guid command, bool interactive);
    }

    public interface ICommandManager9 : ICommandManager3
    {
        ICustomizedCommand GetCustomizedCommand(Guid command);
    }

    public interface ICustomizedCommand
    {
        void ExecuteBatch(string[] arguments, ICommand original);
    }
}

namespace _3S.CoDeSys.Core.Commands
{
    public interface ICommand
    {
        void ExecuteBatch(string[] arguments);
    }

    public interface IStandardCommand : ICommand
    {
    }
}

namespace _3S.CoDeSys.Core.Views
{
    public interface IStructuredView
    {
        ISVNode GetNode(Guid objectGuid);
    }

    public interface ISVNode
    {
    }
}

namespace _3S.CoDeSys.Core.Options
{
    public enum OptionRoot
    {
        Workspace
    }

    public interface IOptionStorage
    {
        void Save(OptionRoot root, Stream stream);
    }
}

namespace _3S.CoDeSys.Core.Components
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TypeGuidAttribute : Attribute
    {
        public TypeGuidAttribute(string guid)
        {
            Guid = new Guid(guid);
        }

        public Guid Guid { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class SystemInterfaceAttribute : Attribute
    {
        public SystemInterfaceAttribute(string interfaceName)
        {
        }
    }

    /// <summary>The host's system instances: the stand-in's host adds them with <see cref="AddSystemInstance"/>.</summary>
    public class InstanceFactory
    {
        private readonly List<object> m_Instances = new List<object>();

        public event EventHandler SystemInstanceCreated;

        public bool IsSystemInstanceAvailable(string interfaceName)
        {
            return m_Instances.Any(instance => instance.GetType().GetInterfaces().Any(x => x.FullName == interfaceName));
        }

        public bool IsSystemInstanceAvailable<T>()
        {
            return m_Instances.OfType<T>().Any();
        }

        public T GetSystemInstance<T>()
        {
            return m_Instances.OfType<T>().FirstOrDefault();
        }

        public void AddSystemInstance(object instance)
        {
            m_Instances.Insert(0, instance);
            SystemInstanceCreated?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The host's component manager: <see cref="CreateInstance{T}"/> answers the type GUIDs that the plug-in passes.</summary>
    public class ComponentManager
    {
        private readonly Dictionary<Guid, Func<object>> m_Types;

        public ComponentManager()
        {
            Singleton = this;
            var libraryManager = new Sdk.ManagedLibraryManager();
            m_Types = new Dictionary<Guid, Func<object>>
            {
                [new Guid("{639B491F-5557-464c-AF91-1471BAC9F549}")] = () => new Sdk.ApplicationObject(),
                [new Guid("{738BEA1E-99BB-4f04-90BB-A7A567E74E3A}")] = () => new Sdk.FolderObject(),
                [new Guid("{98A2708A-9B18-4f31-82ED-A1465B24FA2D}")] = () => new Sdk.TaskObject(),
                [new Guid("{AE1DE277-A207-4a28-9EFB-456C06BD52F3}")] = () => new Sdk.TaskConfigObject(),
                [new Guid("{21d4fe94-4123-4e23-9091-ead220afbd1f}")] = () => new Sdk.SymbolConfigObject(),
                [new Guid("{ffbfa93a-b94d-45fc-a329-229860183b1d}")] = () => new Sdk.GVLObject(),
                [new Guid("{2db5746d-d284-4425-9f7f-2663a34b0ebc}")] = () => new Sdk.DUTObject(),
                [new Guid("{6F9DAC99-8DE1-4efc-8465-68AC443B7D08}")] = () => new Sdk.POUObject(),
                [new Guid("{c2e2244b-c806-41b4-8ad3-7a0e25ce1393}")] = () => new Sdk.ImplementationFactory(),
                [new Guid("{CC393387-A21C-4f68-A3E3-84C36951965D}")] = () => new Sdk.ImplementationFactory(),
                [new Guid("{84d12aa5-3225-473b-9df6-18af40889bdf}")] = () => new Sdk.DeviceFactory(),
                [new Guid("{2846AD45-4AB1-4511-8FB7-FA0376C588D6}")] = () => libraryManager,
                [new Guid("{f23b52ad-f5ec-4785-bc13-f1fb7f998db5}")] = () => new Sdk.ProjectArchiveService(),
                [new Guid("{c4afd144-43da-4046-8c57-edd48e9be8ed}")] = () => new Sdk.DeviceDescriptionConverter(),
                [new Guid("{560CFF22-3AAB-4707-853D-91B6D702C666}")] = () => new Sdk.LoginService(),
                [new Guid("{024a0dc9-987d-42be-add4-5775c60d128a}")] = () => new Sdk.Command(new Guid("{024a0dc9-987d-42be-add4-5775c60d128a}"), null),
            };
        }

        public static ComponentManager Singleton { get; private set; }

        /// <summary>
        /// Never raised in this stub, so a handler waiting on it never runs; CODESYS raises it once
        /// all its system instances have been created.
        /// </summary>
        public event EventHandler AllSystemInstancesCreated;

        public InstanceFactory InstanceFactory { get; } = new InstanceFactory();

        public object ActiveProfile { get; } = new object();

        public string ActiveProfileName { get; } = "CODESYS";

        public T CreateInstance<T>(Guid typeGuid)
        {
            // Only the type GUIDs listed in the constructor are known, and any other gives
            // default(T), which is null for the interfaces and classes asked for; CODESYS creates
            // whichever registered component the GUID names.
            return m_Types.TryGetValue(typeGuid, out var create) ? (T)create() : default;
        }

        public T GetSystemInstance<T>()
        {
            return InstanceFactory.GetSystemInstance<T>();
        }
    }

    /// <summary>A CODESYS profile: the plug-in adds its controlled extension to it.</summary>
    public class Profile
    {
        internal Profile(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        internal List<string> Extensions { get; } = new List<string>();

        public void AddControlledExtension(string category, Guid guid, Version version)
        {
            Extensions.Add($"{category};{guid};{version}");
        }
    }

    /// <summary>CODESYS's list of profiles, one file each in its folder.</summary>
    public class ProfileList
    {
        private readonly string m_Folder;

        internal ProfileList(string directory, string name)
        {
            m_Folder = Path.Combine(directory, name);
        }

        public Profile GetProfile(string name)
        {
            return new Profile(name);
        }

        public string[] GetProfiles()
        {
            return Directory.Exists(m_Folder) ? Directory.GetFiles(m_Folder, "*.profile").Select(Path.GetFileNameWithoutExtension).ToArray() : new string[0];
        }

        public void SaveProfile(string path, Profile profile)
        {
            File.WriteAllLines(path, new[] { profile.Name }.Concat(profile.Extensions));
        }
    }
}

namespace _3S.CoDeSys.Core.Online
{
    public delegate void EnumDevicesCallback(ITargetDescription targetDescription, IAsyncResult asyncResult);

    public interface IOnlineManager
    {
        IGateway[] GetGateways();
        IGatewayDriver[] GetGatewayDrivers();
        IGateway AddGateway(string name, Guid gatewayGuid, Guid driverGuid, object parameters);
    }

    public interface IGateway
    {
        IGatewayDriver Driver { get; }
        Guid GatewayGuid { get; }
        IAsyncResult BeginEnumDevices(EnumDevicesCallback deviceCallback, AsyncCallback completed, object state);
        void EndEnumDevices(IAsyncResult asyncResult);
        void Connect();
        void Disconnect();
    }

    public interface IGatewayDriver
    {
        string Name { get; }
        Guid DriverGuid { get; }
        object CreateParams();
    }

    public interface ITargetDescription
    {
        string Name { get; }
        object Address { get; }
    }

    public interface ITargetDescription2 : ITargetDescription
    {
        string VendorName { get; }
    }

    public interface IBootApplicationSettings
    {
        bool CreateBootApplicationOnOnlineChange { get; set; }
    }

    public interface IOnlineApplicationObject5
    {
        IBootApplicationSettings BootApplicationSettings { get; }
    }

    public class OnlineManagerException : Exception
    {
        public OnlineManagerException(string message)
            : base(message)
        {
        }
    }
}

namespace _3S.CoDeSys.OnlineCommands
{
    /// <summary>The online login of an application (component {560CFF22-3AAB-4707-853D-91B6D702C666}).</summary>
    public interface ILoginService
    {
        void Login(Guid applicationGuid, bool startApplications);
        void Logout(Guid applicationGuid);
    }
}

namespace CoDeSysPlugin.Interface
{
    /// <summary>The system interface under which CODESYS creates the portal plug-in.</summary>
    public interface IPortalCoDeSysPlugin
    {
        void Test();
    }
}
