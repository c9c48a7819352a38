// Stand-in for the CODESYS host behind the SDK: engine, projects, commands and the object manager, holding the objects the plug-in adds.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.DeviceObject;

namespace CoDeSys.Sdk
{
    public class Engine : IEngine7
    {
        public event Action UIReady;

        public event Action ConsoleReady;

        public IProjects Projects { get; } = new Projects();

        public ICommandManager CommandManager { get; } = new CommandManager();

        /// <summary>What CODESYS does when its main window is up.</summary>
        public void RaiseUIReady()
        {
            UIReady?.Invoke();
        }
    }

    internal class Projects : IProjects
    {
        private readonly Dictionary<string, Project> m_Saved = new Dictionary<string, Project>(StringComparer.OrdinalIgnoreCase);

        public event Action<IProject, IProject> PrimaryProjectSwitched;

        public IProject PrimaryProject { get; private set; }

        public IProject CreateProject(string location, string name, ProjectAttributes[] attributes)
        {
            return SetPrimary(new Project(this, System.IO.Path.Combine(location, name)));
        }

        public IProject OpenProject(string path, ProjectAttributes[] attributes)
        {
            return SetPrimary(m_Saved.TryGetValue(path, out var project) ? project : throw new System.IO.FileNotFoundException(path));
        }

        internal void Save(Project project)
        {
            m_Saved[project.Path] = project;
        }

        internal IProject SetPrimary(IProject project)
        {
            var old = PrimaryProject;
            PrimaryProject = project;
            PrimaryProjectSwitched?.Invoke(old, project);
            return project;
        }
    }

    /// <summary>A project: its objects, in the order they were added.</summary>
    internal class Project : IProject, IProjectStructure
    {
        internal static readonly Dictionary<int, Project> Handles = new Dictionary<int, Project>();
        private static readonly Guid WorkspaceObjectGuid = new Guid("{6470A90F-B7CB-43ac-9AE5-94B2338B4573}");
        private readonly Projects m_Projects;

        internal Project(Projects projects, string path)
        {
            m_Projects = projects;
            Path = path;
            Handle = Handles.Count + 1;
            Handles[Handle] = this;
            Add(Guid.Empty, WorkspaceObjectGuid, new WorkspaceObject(), "Workspace", -1);
        }

        public int Handle { get; }

        public string Path { get; set; }

        public Guid ActiveApplication { get; set; }

        public bool Dirty { get; internal set; }

        internal List<ObjectEntry> Objects { get; } = new List<ObjectEntry>();

        /// <summary>The node selected in the project tree, which commands such as adding an axis work on.</summary>
        internal ObjectEntry SelectedNode { get; private set; }

        public void Save()
        {
            m_Projects.Save(this);
            Dirty = false;
        }

        public void Close()
        {
            m_Projects.SetPrimary(null);
        }

        public void SelectSVNode(ISVNode node, bool expand)
        {
            SelectedNode = (ObjectEntry)node;
        }

        public IPSNode FindNode(Guid objectGuid, bool recursive)
        {
            return Objects.FirstOrDefault(x => x.ObjectGuid == objectGuid);
        }

        public IEnumerable<IPSNode> GetAllNodes()
        {
            return Objects.ToArray();
        }

        public void RemoveNodes(IPSNode[] nodes)
        {
            foreach (ObjectEntry entry in nodes)
            {
                Remove(entry);
            }
        }

        internal ObjectEntry this[Guid objectGuid] => Objects.FirstOrDefault(x => x.ObjectGuid == objectGuid) ?? throw new ArgumentException($"No object {objectGuid} in project {Handle}.");

        internal ObjectEntry Add(Guid parentGuid, Guid objectGuid, IObject obj, string name, int index)
        {
            var entry = new ObjectEntry(this, parentGuid, objectGuid, name) { Object = obj };
            Objects.Add(entry);
            if (parentGuid != Guid.Empty)
            {
                var children = this[parentGuid].Children;
                children.Insert(index < 0 || index > children.Count ? children.Count : index, objectGuid);
            }

            Dirty = true;
            return entry;
        }

        /// <summary>Removes an object and what is below it; a device plugged in a fixed slot leaves the empty slot.</summary>
        internal void Remove(ObjectEntry entry)
        {
            foreach (var child in entry.Children.ToArray())
            {
                Remove(this[child]);
            }

            var parent = Objects.FirstOrDefault(x => x.ObjectGuid == entry.ParentObjectGuid);
            if (parent?.Object is DeviceObject device && device.Connectors.SelectMany(x => x.Adapters).Any(x => x.Modules.Contains(entry.ObjectGuid)))
            {
                entry.Object = new DeviceObject(null);
                return;
            }

            parent?.Children.Remove(entry.ObjectGuid);
            Objects.Remove(entry);
            Dirty = true;
        }
    }

    /// <summary>One object of a project, seen as meta object stub, project-structure node and structured-view node.</summary>
    internal class ObjectEntry : IMetaObjectStub, IPSNode, ISVNode
    {
        private readonly Project m_Project;
        private IObject m_Object;

        internal ObjectEntry(Project project, Guid parentGuid, Guid objectGuid, string name)
        {
            m_Project = project;
            ParentObjectGuid = parentGuid;
            ObjectGuid = objectGuid;
            Name = name;
        }

        public Guid ObjectGuid { get; }

        public Guid ParentObjectGuid { get; }

        public string Name { get; internal set; }

        public IObject Object
        {
            get => m_Object;
            internal set
            {
                m_Object = value;
                ((ObjectBase)value).MetaObject = new MetaObject(this, false);
            }
        }

        public Type ObjectType => Object.GetType();

        public Guid[] SubObjectGuids => Children.ToArray();

        public object[] Properties => Object is DeviceObject device ? new object[] { device } : new object[0];

        public bool IsFolder => Object is IFolderObject;

        internal List<Guid> Children { get; } = new List<Guid>();

        public IPSNode[] GetNodes()
        {
            return Children.Select(x => (IPSNode)m_Project[x]).ToArray();
        }

        public string GetName(bool withPath)
        {
            return Name;
        }

        public IPSNode AddNode(Guid objectGuid, IObject obj, string name)
        {
            return AddNode(objectGuid, obj, name, -1);
        }

        public IPSNode AddNode(Guid objectGuid, IObject obj, string name, int index)
        {
            return m_Project.Add(ObjectGuid, objectGuid, obj, name, index);
        }

        public void RemoveWithoutParentCheck()
        {
            m_Project.Remove(this);
        }
    }

    internal class MetaObject : IMetaObject
    {
        private readonly ObjectEntry m_Entry;

        internal MetaObject(ObjectEntry entry, bool toModify)
        {
            m_Entry = entry;
            IsToModify = toModify;
        }

        public IObject Object => m_Entry.Object;

        public Guid ObjectGuid => m_Entry.ObjectGuid;

        public string Name => m_Entry.Name;

        public bool IsToModify { get; internal set; }

        public Guid[] SubObjectGuids => m_Entry.SubObjectGuids;
    }

    /// <summary>The object manager: objects are edited in place, so read and modified objects are the same.</summary>
    public class ObjectManager : IObjectManager8, IObjectFactoryManager, IStructuredView
    {
        public IObjectFactoryManager ObjectFactoryManager => this;

        public IMetaObject GetObjectToRead(int projectHandle, Guid objectGuid)
        {
            return new MetaObject(Project.Handles[projectHandle][objectGuid], false);
        }

        public IMetaObject GetObjectToModify(int projectHandle, Guid objectGuid)
        {
            return new MetaObject(Project.Handles[projectHandle][objectGuid], true);
        }

        /// <summary>
        /// The commit and tag arguments are ignored, and the object was already changed in place,
        /// so this only ends the modify state; in CODESYS, changes to an object got for modifying
        /// take effect when SetObject stores it.
        /// </summary>
        public void SetObject(IMetaObject metaObject, bool commit, object tag)
        {
            ((MetaObject)metaObject).IsToModify = false;
        }

        public Guid[] GetAllObjects(int projectHandle)
        {
            return Project.Handles[projectHandle].Objects.Select(x => x.ObjectGuid).ToArray();
        }

        public IMetaObjectStub GetMetaObjectStub(int projectHandle, Guid objectGuid)
        {
            return Project.Handles[projectHandle][objectGuid];
        }

        public Guid AddObject(int projectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string name)
        {
            return AddObject(projectHandle, parentGuid, objectGuid, obj, name, -1);
        }

        public Guid AddObject(int projectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string name, int index)
        {
            return Project.Handles[projectHandle].Add(parentGuid, objectGuid, obj, name, index).ObjectGuid;
        }

        public void RenameObject(int projectHandle, Guid objectGuid, string name)
        {
            Project.Handles[projectHandle][objectGuid].Name = name;
        }

        public bool ExistsObject(int projectHandle, Guid objectGuid)
        {
            return Project.Handles[projectHandle].FindNode(objectGuid, true) != null;
        }

        public IStructuredView GetStructuredView(int projectHandle, Guid viewGuid)
        {
            // Both arguments are ignored and the manager itself serves as the view, where CODESYS
            // returns the structured view with that GUID for the given project.
            return this;
        }

        public ISVNode GetNode(Guid objectGuid)
        {
            // Searches the objects of every project created so far, not just one project's view as
            // in CODESYS, and gives null when none of them holds the GUID.
            return (ISVNode)Project.Handles.Values.Select(x => x.FindNode(objectGuid, true)).FirstOrDefault(x => x != null);
        }

        public IProjectStructure GetProjectStructure(int projectHandle)
        {
            return Project.Handles[projectHandle];
        }

        public IObjectFactory GetFactory(Guid factoryGuid)
        {
            // Whatever factory GUID is asked for, a DeviceFactory comes back, where CODESYS
            // returns the factory registered under that GUID.
            return new DeviceFactory();
        }
    }

    /// <summary>
    /// Commands run by the plug-in are listed in <see cref="Executed"/>; plugging a device fills the slot it names,
    /// and adding an axis adds a plain axis device below the node selected in the primary project.
    /// </summary>
    public class CommandManager : ICommandManager9
    {
        private static readonly Guid PlugDeviceCommand = new Guid("3c9bacd6-cc7d-4ae7-90a6-d35fe7685028");
        private static readonly Guid AddAxisCommand = new Guid("A9B7850C-B309-4931-838A-BB8C928A2528");

        public List<Tuple<Guid, string[]>> Executed { get; } = new List<Tuple<Guid, string[]>>();

        public ICommand[] GetCommands(Guid category)
        {
            // Five commands come back for any category, and each one logs its index 0 to 4 when
            // run, where CODESYS returns the commands actually registered in that category.
            return Enumerable.Range(0, 5).Select(i => (ICommand)new Command(category, this, i)).ToArray();
        }

        public ICommand GetCommand(Guid command)
        {
            return new Command(command, this);
        }

        public ICustomizedCommand GetCustomizedCommand(Guid command)
        {
            return new Command(command, this);
        }

        public string[] CreateStandardCommandBatchArguments(Guid command, bool interactive)
        {
            return new string[0];
        }

        public void ExecuteCommand(Guid command, params string[] arguments)
        {
            Executed.Add(Tuple.Create(command, arguments));
            if (command == PlugDeviceCommand)
            {
                // arguments: project handle, slot object, device type, id, version, name
                var entry = Project.Handles[int.Parse(arguments[0])][Guid.Parse(arguments[1])];
                entry.Object = new DeviceFactory().Create(arguments[2], arguments[3], arguments[4]);
                entry.Name = arguments[5];
                new DeviceFactory().ObjectCreated(int.Parse(arguments[0]), entry.ObjectGuid);
            }
            else if (command == AddAxisCommand)
            {
                var project = (Project)SystemInstances.Engine.Projects.PrimaryProject;
                var axis = new DeviceDescription(0, string.Empty, string.Empty, "Axis") { Connectors = () => new[] { new Connector() } };
                project.Add(project.SelectedNode.ObjectGuid, Guid.NewGuid(), new DeviceObject(axis), "Axis", -1);
            }
        }
    }

    /// <summary>A command; run, it is listed with its index among the commands of its category first.</summary>
    internal class Command : IStandardCommand, ICustomizedCommand
    {
        private readonly Guid m_Guid;
        private readonly CommandManager m_Manager;
        private readonly int m_Index;

        internal Command(Guid guid, CommandManager manager, int index = 0)
        {
            m_Guid = guid;
            m_Manager = manager;
            m_Index = index;
        }

        public void ExecuteBatch(string[] arguments)
        {
            m_Manager?.Executed.Add(Tuple.Create(m_Guid, new[] { m_Index.ToString() }.Concat(arguments).ToArray()));
        }

        public void ExecuteBatch(string[] arguments, ICommand original)
        {
            ExecuteBatch(arguments);
        }
    }
}
