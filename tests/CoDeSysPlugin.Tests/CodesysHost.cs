/*
 * Sets up a CODESYS SDK environment in process for one test and composes PortalApplicationService
 * from the plug-in and contract assemblies through MEF. The constructor writes the static
 * SystemInstances and ComponentManager.Singleton, so each new host replaces the state of the
 * previous one; the assembly attribute turns off parallel tests for that reason. Helpers then look
 * objects up by name in the primary project, and Info and Device build matching pairs of
 * connection info and device description.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using CoDeSys.Sdk;
using Portal.Api.Contract;
using TelriRa.CoDeSysPlugin;
using TelriRa.CoDeSysPlugin.Contract;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CoDeSysPlugin.Tests
{
    /// <summary>
    /// CODESYS's part: the SDK stand-in with a device repository, and the plug-in's service composed as the channel composes it.
    /// </summary>
    internal sealed class CodesysHost
    {
        public CodesysHost(params DeviceDescription[] devices)
        {
            // The instance is not kept; the lines below use only ComponentManager.Singleton.
            new ComponentManager();
            // Auto-property initializers run before this body, so Engine, Online, Compiler and
            // Repository are never null here.
            SystemInstances.Engine = Engine;
            SystemInstances.ObjectMgr = new ObjectManager();
            SystemInstances.LanguageModelMgr = new LanguageModelManager();
            SystemInstances.OnlineMgr = Online;
            SystemInstances.OptionStorage = new OptionStorage();
            ComponentManager.Singleton.InstanceFactory.AddSystemInstance(Compiler);
            ComponentManager.Singleton.InstanceFactory.AddSystemInstance(Repository);
            // This device is always present. It has id PLC, version 1.0 and PlcLogic set, which
            // are exactly the values CreateProject asks for.
            Repository.Devices.Add(new DeviceDescription(4096, "PLC", "1.0", "PLC") { PlcLogic = true });
            Repository.Devices.AddRange(devices);
            var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(PortalApplicationService).Assembly), new AssemblyCatalog(typeof(IPortalApplicationService).Assembly));
            Container = new CompositionContainer(catalog);
            Service = Container.GetExportedValue<PortalApplicationService>();
            // Names created by the service start with P_, hence P_Device, P_MainTask and P_GVL in
            // the tests.
            Service.SetNamingPrefix("P_");
        }

        public Engine Engine { get; } = new Engine();

        public OnlineManager Online { get; } = new OnlineManager();

        public CompilerVersionManager Compiler { get; } = new CompilerVersionManager(new Version(3, 5, 16, 0), new Version(3, 5, 17, 0));

        public DeviceRepository Repository { get; } = new DeviceRepository();

        public CompositionContainer Container { get; }

        public PortalApplicationService Service { get; }

        public IProject Project => Engine.Projects.PrimaryProject;

        /// <summary>
        /// Re-queried on each access, so it reflects objects added since the last read.
        /// </summary>
        public IEnumerable<IMetaObjectStub> Objects => SystemInstances.ObjectMgr.GetAllObjects(Project.Handle).Select(Stub);

        /// <summary>
        /// Id and version follow the same scheme as Device, so Info(110) names the description that
        /// Device(110, ...) registers.
        /// </summary>
        public static CoDeSysDeviceInfo Info(int type, Level level = Level.Device)
        {
            return new CoDeSysDeviceInfo { Type = type, Id = "id" + type, Version = "1.0", Level = level };
        }

        public static DeviceDescription Device(int type, Func<Connector[]> connectors)
        {
            return new DeviceDescription(type, "id" + type, "1.0", "Device " + type) { Connectors = connectors };
        }

        public bool CreateProject()
        {
            return Service.CreateProject(System.IO.Path.GetTempPath(), "Machine.project", 4096, "PLC", "1.0", "3.5.16.0", true);
        }

        /// <summary>
        /// Single throws when no object, or more than one, has the name.
        /// </summary>
        public IMetaObjectStub this[string name] => Objects.Single(x => x.Name == name);

        public IMetaObjectStub Stub(Guid guid)
        {
            return SystemInstances.ObjectMgr.GetMetaObjectStub(Project.Handle, guid);
        }

        public T Object<T>(string name)
        {
            return (T)SystemInstances.ObjectMgr.GetObjectToRead(Project.Handle, this[name].ObjectGuid).Object;
        }
    }
}
