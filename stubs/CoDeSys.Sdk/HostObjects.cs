// Stand-in for the CODESYS host's objects (devices, tasks, POUs, GVLs, DUTs, symbol configuration): they keep what the plug-in sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DUTObject;
using _3S.CoDeSys.GVLObject;
using _3S.CoDeSys.ImplementationObject;
using _3S.CoDeSys.PlcLogicObject;
using _3S.CoDeSys.POUObject;
using _3S.CoDeSys.STObject;
using _3S.CoDeSys.SymbolConfigObject;
using _3S.CoDeSys.TaskConfig;
using _3S.CoDeSys.TextDocument;
using _3S.CoDeSys.VarDeclObject;
using _3S.CoDeSys.WorkspaceObject;

namespace CoDeSys.Sdk
{
    public abstract class ObjectBase : IObject
    {
        public IMetaObject MetaObject { get; internal set; }
    }

    internal class FolderObject : ObjectBase, IFolderObject
    {
    }

    public class PlcLogicObject : ObjectBase, IPlcLogicObject
    {
    }

    internal class TaskConfigObject : ObjectBase, ITaskConfigObject
    {
    }

    internal class WorkspaceObject : ObjectBase, IWorkspaceObject
    {
        public byte[] OptionData { get; set; }
    }

    public class ApplicationObject : ObjectBase, IApplicationObject, IOnlineApplicationObject5, IBootApplicationSettings
    {
        public IBootApplicationSettings BootApplicationSettings => this;

        public bool CreateBootApplicationOnOnlineChange { get; set; }
    }

    internal class TaskObject : ObjectBase, ITaskObject
    {
        public string Name => MetaObject?.Name;

        public IList<IPouObject> POUs { get; } = new List<IPouObject>();

        public string Interval { get; set; }

        public KindOfTask KindOf { get; set; }

        public string ExternalEvent { get; set; }

        public IPouObject CreatePOU(string name)
        {
            return new PouCall { Name = name };
        }

        private class PouCall : IPouObject
        {
            public string Name { get; set; }
        }
    }

    internal class TextDocument : ITextDocument
    {
        public string Text { get; set; } = string.Empty;
    }

    /// <summary>The declarations of a POU, GVL or DUT, as declared one by one.</summary>
    public class VarDeclarations : IVarDeclObject2, ITextVarDeclObject
    {
        internal VarDeclarations(IObject owner)
        {
            OwnerObject = owner;
        }

        public IObject OwnerObject { get; }

        public ITextDocument TextDocument { get; } = new TextDocument();

        internal List<IVarDeclaration> Declarations { get; } = new List<IVarDeclaration>();

        public void Declare(IVarDeclaration declaration)
        {
            Declarations.Add(declaration);
        }

        public void RemoveDeclaration(string name)
        {
            Declarations.RemoveAll(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public void ReplaceDeclaration(string name, IVarDeclaration declaration)
        {
            Declarations[Declarations.FindIndex(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase))] = declaration;
        }
    }

    /// <summary>A POU, GVL or DUT: an object with declarations.</summary>
    public abstract class DeclaringObject : ObjectBase
    {
        protected DeclaringObject()
        {
            Interface = new VarDeclarations(this);
        }

        public VarDeclarations Interface { get; }
    }

    public class POUObject : DeclaringObject, IPOUObject
    {
        IVarDeclObject IPOUObject.Interface => Interface;

        public object Implementation { get; set; }
    }

    internal class GVLObject : DeclaringObject, IGVLObject
    {
        IVarDeclObject IGVLObject.Interface => Interface;
    }

    public class DUTObject : DeclaringObject, IDUTObject
    {
        IVarDeclObject IDUTObject.Interface => Interface;
    }

    public class STImplementationObject : ISTImplementationObject
    {
        public ITextDocument TextDocument { get; } = new TextDocument();
    }

    internal class ImplementationFactory : IImplementationObjectFactory
    {
        public object Create()
        {
            return new STImplementationObject();
        }
    }

    /// <summary>The symbol configuration: the global variable lists of the language model are its top-level signatures.</summary>
    public class SymbolConfigObject : ObjectBase, ISymbolConfigObject4
    {
        public IList<ISymbolSignature> SelectedSignatures { get; } = new List<ISymbolSignature>();

        public IEnumerable<ISymbolSignature> GetAvailableTopLevelSignatures(bool includeLibraries)
        {
            return ((LanguageModelManager)SystemInstances.LanguageModelMgr).GVLSignatures.Cast<Signature>().Select(signature =>
            {
                var symbols = new SymbolSignature(signature.Name, null, signature.ObjectGuid);
                symbols.Variables.AddRange(signature.All.Select(x => new SymbolVariable(x.OrgName, x.Type.ToString(), SymbolAccess.PlcReadPlcWritePlcVariable, null)));
                return symbols;
            });
        }

        public ISymbolSignature CreateSignature(string name, object libraryId, Guid signatureGuid)
        {
            return new SymbolSignature(name, libraryId, signatureGuid);
        }
    }

    internal class SymbolSignature : ISymbolSignature
    {
        internal SymbolSignature(string name, object libraryId, Guid signatureGuid)
        {
            Name = name;
            LibraryId = libraryId;
            SignatureGuid = signatureGuid;
        }

        public string Name { get; }

        public object LibraryId { get; }

        public Guid SignatureGuid { get; }

        public List<ISymbolVariable> Variables { get; } = new List<ISymbolVariable>();

        IList<ISymbolVariable> ISymbolSignature.Variables => Variables;

        public ISymbolVariable CreateVariable(string name, string type, SymbolAccess access, SymbolAccess maximalAccess, object variableType)
        {
            return new SymbolVariable(name, type, maximalAccess, variableType);
        }
    }

    internal class SymbolVariable : ISymbolVariable
    {
        internal SymbolVariable(string name, string type, SymbolAccess maximalAccess, object variableType)
        {
            Name = name;
            Type = type;
            MaximalAccess = maximalAccess;
            VariableType = variableType;
        }

        public string Name { get; }

        public string Type { get; }

        public SymbolAccess MaximalAccess { get; }

        public object VariableType { get; }
    }

    internal class DeviceIdentification : IDeviceIdentification
    {
        public DeviceIdentification(int type, string id, string version)
        {
            Type = type;
            Id = id;
            Version = version;
        }

        public int Type { get; }

        public string Id { get; }

        public string Version { get; }
    }

    /// <summary>A device of the repository: what a device description file would tell CODESYS.</summary>
    public class DeviceDescription : IDeviceDescription, IDeviceInfo
    {
        public DeviceDescription(int type, string id, string version, string name)
        {
            DeviceIdentification = new DeviceIdentification(type, id, version);
            Name = name;
        }

        public IDeviceIdentification DeviceIdentification { get; }

        public IDeviceInfo DeviceInfo => this;

        public string Name { get; }

        /// <summary>Creates the device's connectors with their host parameters.</summary>
        public Func<Connector[]> Connectors { get; set; } = () => new Connector[0];

        /// <summary>Whether the device is a PLC that holds a PLC logic.</summary>
        public bool PlcLogic { get; set; }
    }

    public class DeviceRepository : IDeviceRepository
    {
        public List<DeviceDescription> Devices { get; } = new List<DeviceDescription>();

        public IDeviceDescription[] GetAllDevices()
        {
            return Devices.ToArray();
        }

        public IDeviceDescription GetDevice(IDeviceIdentification identification)
        {
            return Devices.FirstOrDefault(x => identification != null && x.DeviceIdentification.Type == identification.Type
                && x.DeviceIdentification.Id == identification.Id && x.DeviceIdentification.Version == identification.Version);
        }

        /// <summary>
        /// ImportDevice ignores the path and the options, adds nothing to Devices and returns null.
        /// The CODESYS repository, by contrast, installs the device description and returns the
        /// identification of the imported device.
        /// </summary>
        public IDeviceIdentification ImportDevice(string path, object options)
        {
            return null;
        }

        /// <summary>
        /// The stream overload behaves the same way in this stub: nothing is read or installed, and
        /// the result is null.
        /// </summary>
        public IDeviceIdentification ImportDevice(System.IO.Stream stream, object options, string path)
        {
            return null;
        }

        public IDeviceIdentification CreateDeviceIdentification(int type, string id, string version)
        {
            return new DeviceIdentification(type, id, version);
        }
    }

    /// <summary>Creates devices of the repository; once added, a device gets its PLC logic and the empty slots of its adapters.</summary>
    internal class DeviceFactory : IObjectFactory
    {
        public IObject Create(string type, string id, string version)
        {
            var repository = ComponentManager.Singleton.GetSystemInstance<IDeviceRepository>();
            var description = repository?.GetDevice(new DeviceIdentification(int.Parse(type), id, version)) as DeviceDescription;
            return new DeviceObject(description ?? throw new ArgumentException($"No device {type} {id} {version} in the repository."));
        }

        public void ObjectCreated(int projectHandle, Guid objectGuid)
        {
            var project = Project.Handles[projectHandle];
            if (!(project[objectGuid].Object is DeviceObject device) || device.Description == null)
            {
                return;
            }

            if (device.Description.PlcLogic)
            {
                project.Add(objectGuid, Guid.NewGuid(), new PlcLogicObject(), "Plc Logic", -1);
            }

            foreach (var connector in device.Connectors.Cast<Connector>().Where(x => x.Slots > 0))
            {
                var adapter = new Adapter();
                connector.Adapters.Add(adapter);
                for (int i = 0; i < connector.Slots; i++)
                {
                    adapter.Modules.Add(project.Add(objectGuid, Guid.NewGuid(), new DeviceObject(null), "<Empty>", -1).ObjectGuid);
                }
            }
        }
    }

    /// <summary>A device; without a description it is an empty slot.</summary>
    public class DeviceObject : ObjectBase, IDeviceObject11, IDeviceProperty
    {
        internal DeviceObject(DeviceDescription description)
        {
            Description = description;
            DeviceIdentification = description?.DeviceIdentification ?? new DeviceIdentification(0, string.Empty, string.Empty);
            Connectors = description?.Connectors().ToList<IConnector>() ?? new List<IConnector>();
        }

        internal DeviceDescription Description { get; }

        public IDeviceIdentification DeviceIdentification { get; }

        public IList<IConnector> Connectors { get; }

        public ICommunicationSettings CommunicationSettings { get; } = new CommunicationSettings();

        public IDriverInfo DriverInfo { get; } = new DriverInfo();

        public bool CreateBitChannels { get; set; }
    }

    internal class DriverInfo : IDriverInfo11
    {
        public Guid BusCycleTaskGuid { get; set; }

        public StopResetBehaviour StopResetBehaviourSetting { get; set; }

        public bool UpdateIOsInStop { get; set; }

        public AlwaysMappingMode PlcAlwaysMappingMode { get; set; }

        public bool PlcAlwaysMapping { get; set; }
    }

    internal class CommunicationSettings : ICommunicationSettings2
    {
        public Guid Gateway { get; set; }

        public object Address { get; set; }

        public string Name { get; set; }
    }

    internal class Adapter : IAdapter
    {
        public int ModulesCount => Modules.Count;

        public IList<Guid> Modules { get; } = new List<Guid>();
    }

    public class Connector : IConnector11
    {
        public Connector(params Parameter[] parameters)
        {
            HostParameterSet = new ParameterSet(parameters);
        }

        /// <summary>Number of fixed slots of the connector's adapter.</summary>
        public int Slots { get; set; }

        public IParameterSet HostParameterSet { get; }

        public IList<IAdapter> Adapters { get; } = new List<IAdapter>();

        public AlwaysMappingMode AlwaysMappingMode { get; set; }

        public bool AlwaysMapping { get; set; }
    }

    internal class ParameterSet : IParameterSet
    {
        private readonly List<IParameter> m_Parameters;

        internal ParameterSet(IEnumerable<IParameter> parameters)
        {
            m_Parameters = parameters.ToList();
        }

        public IParameter GetParameter(long id)
        {
            return m_Parameters.FirstOrDefault(x => x.Id == id);
        }

        public IParameter AddParameter(long id, string name, AccessRight onlineAccess, AccessRight offlineAccess, ChannelType channelType, string type)
        {
            if (Contains(id))
            {
                throw new InvalidOperationException($"Parameter {id} exists.");
            }

            var parameter = new Parameter(id, name, channelType, type) { OnlineAccess = onlineAccess, OfflineAccess = offlineAccess };
            m_Parameters.Add(parameter);
            return parameter;
        }

        public void RemoveParameter(long id)
        {
            m_Parameters.RemoveAll(x => x.Id == id);
        }

        public bool Contains(long id)
        {
            return GetParameter(id) != null;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Parameters.GetEnumerator();
        }
    }

    /// <summary>A data element with the members of its type: arrays, the bits of BYTE/WORD/DWORD, and the local types the plug-in fills.</summary>
    public class DataElement : IDataElement
    {
        private static readonly Dictionary<string, int> LocalTypes = new Dictionary<string, int>
        {
            ["localTypes:CHANNEL_PACKED"] = 8,
            ["localTypes:CHANNEL_INIT"] = 4,
            ["localTypes:Struct_SDOParameters"] = 9
        };

        private static readonly Dictionary<string, int> Bits = new Dictionary<string, int> { ["BYTE"] = 8, ["WORD"] = 16, ["DWORD"] = 32 };

        public DataElement(string type)
        {
            BaseType = type.StartsWith("std:") ? type.Substring(4) : type;
            var array = Regex.Match(BaseType, @"^ARRAY\s*\[(\d+)\.\.(\d+)\]\s*OF\s+(\S+)$");
            if (array.Success)
            {
                SubElements = Enumerable.Range(0, int.Parse(array.Groups[2].Value) - int.Parse(array.Groups[1].Value) + 1)
                    .Select(_ => (IDataElement)new DataElement(array.Groups[3].Value)).ToList();
            }
            else
            {
                var count = LocalTypes.TryGetValue(type, out var members) ? members : Bits.TryGetValue(BaseType, out var bits) ? bits : 0;
                var memberType = LocalTypes.ContainsKey(type) ? string.Empty : "BIT";
                SubElements = Enumerable.Range(0, count).Select(_ => (IDataElement)new DataElement(memberType)).ToList();
            }
        }

        public string BaseType { get; }

        public string Value { get; set; }

        /// <summary>
        /// Identifier is never assigned here, so it stays null for every data element and
        /// parameter. In CODESYS, a data element reports its identifier.
        /// </summary>
        public string Identifier { get; }

        public bool HasSubElements => SubElements.Count > 0;

        public IList<IDataElement> SubElements { get; }

        public IIoMapping IoMapping { get; } = new IoMapping();

        public long GetBitSize()
        {
            // Only BIT and BOOL leaves count as one bit, and every other leaf counts as zero. For
            // example, BYTE gets eight BIT sub-elements and sums to 8, but a plain INT gives 0
            // here, unlike CODESYS, which reports the 16 bits of the type.
            return HasSubElements ? SubElements.Sum(x => x.GetBitSize()) : BaseType == "BIT" || BaseType == "BOOL" ? 1 : 0;
        }
    }

    public class Parameter : DataElement, IParameter
    {
        public Parameter(long id, string name, ChannelType channelType = ChannelType.Parameter, string type = "std:BIT", string description = null)
            : base(type)
        {
            Id = id;
            VisibleName = name;
            ChannelType = channelType;
            Description = description;
        }

        public long Id { get; }

        public string VisibleName { get; }

        public string Description { get; }

        public ChannelType ChannelType { get; }

        public string UserComment { get; set; }

        internal AccessRight OnlineAccess { get; set; }

        internal AccessRight OfflineAccess { get; set; }

        public AccessRight GetAccessRight(bool online)
        {
            return online ? OnlineAccess : OfflineAccess;
        }
    }

    internal class IoMapping : IIoMapping, IVariableMappingCollection
    {
        private readonly List<IVariableMapping> m_Mappings = new List<IVariableMapping>();

        public IVariableMappingCollection VariableMappings => this;

        public int Count => m_Mappings.Count;

        public IVariableMapping this[int index] => m_Mappings[index];

        public void AddMapping(string variable, bool createVariable)
        {
            m_Mappings.Add(new VariableMapping { Variable = variable });
        }

        public IEnumerator GetEnumerator()
        {
            return m_Mappings.GetEnumerator();
        }

        private class VariableMapping : IVariableMapping
        {
            public string Variable { get; set; }
        }
    }
}
