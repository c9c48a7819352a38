/*
 * Finds or creates CODESYS project objects: device objects under a parent, POUs with NWL or
 * structured-text implementations, and detached GVL and DUT objects. Device creation optionally
 * resolves type, ID and version from a device name, then looks up a version if none is given. It
 * builds the object through the device object factory, adds it to the parent and calls the
 * factory's ObjectCreated hook. Factories are created anew through ComponentManager on every
 * property access.
 */
using TelriRa.CoDeSysPlugin.Contract;
using System;
using System.ComponentModel.Composition;
using Portal.Api.Contract;
using _3S.CoDeSys;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using ST = _3S.CoDeSys.STObject;
using _3S.CoDeSys.DUTObject;
using _3S.CoDeSys.GVLObject;
using _3S.CoDeSys.ImplementationObject;
using _3S.CoDeSys.POUObject;
using _3S.CoDeSys.VarDeclObject;
using System.Linq;
using System.Text;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.CoDeSysPlugin.Services.Channels;
using log4net;

namespace TelriRa.CoDeSysPlugin.Services.Objects
{
    [Export(typeof(IObjectCreator))]
    internal class ObjectCreator : IObjectCreator
    {
        private readonly ILogService m_LogService;
        private readonly ICodesysObjectManager m_CodesysObjectManager;
        private readonly ICodesysDevicesService m_CodesysDevicesService;
        private readonly ICodesysProjectService m_ProjectService;
        /// <summary>
        /// GUIDs passed to ComponentManager.Singleton.CreateInstance to select the object or
        /// factory type, and to the command manager to select the plug command.
        /// </summary>
        private static readonly Guid GuidDeviceObjectFactory = new Guid("{84d12aa5-3225-473b-9df6-18af40889bdf}");
        private static readonly Guid GuidPlugDeviceCommand = new Guid("3c9bacd6-cc7d-4ae7-90a6-d35fe7685028");

        private static readonly Guid GuidGvlObject = new Guid("{ffbfa93a-b94d-45fc-a329-229860183b1d}");
        private static readonly Guid GuidDutObject = new Guid("{2db5746d-d284-4425-9f7f-2663a34b0ebc}");
        private static readonly Guid GuidPouObject = new Guid("{6F9DAC99-8DE1-4efc-8465-68AC443B7D08}");
        private static readonly Guid GuidNwlImplementationObjectFactory = new Guid("{c2e2244b-c806-41b4-8ad3-7a0e25ce1393}");
        private static readonly Guid GuidStImplementationObjectFactory = new Guid("{CC393387-A21C-4f68-A3E3-84C36951965D}");

        [ImportingConstructor]
        public ObjectCreator(ICodesysObjectManager codesysObjectManager, ILogService logService, ICodesysDevicesService codesysDevicesService, ICodesysProjectService projectService)
        {
            m_CodesysObjectManager = codesysObjectManager;
            m_LogService = logService;
            m_CodesysDevicesService = codesysDevicesService;
            m_ProjectService = projectService;
        }

        /// <summary>
        /// Create a CODESYS IDeviceObject if it did not yet exist (non-recursive!)
        /// </summary>
        public Guid GetOrCreate(string name, CoDeSysDeviceInfo deviceInfo)
        {
            // A null device info is rejected with a plain Exception before any project access.
            if (deviceInfo is null)
            {
                throw new Exception(Texts.CodesysDeviceInfoMissingInvalidMessage);
            }

            // Looks the device up by name. If none is found, a new device is created under the top
            // device while the edit scope is still open.
            using (var edit = m_CodesysObjectManager.EditObject<IDeviceObject>(name))
            {
                if (edit.MetaObject == null)
                {
                    return CreateObject(name, deviceInfo);
                }

                return edit.MetaObject.ObjectGuid;
            }
        }

        private Guid CreateObject(string name, CoDeSysDeviceInfo deviceInfo)
        {
            // Uses the top device as the parent and goes straight to creation, skipping the child
            // lookup of the public overload.
            return GetOrCreate(m_CodesysObjectManager.GetTopDeviceGuid(), name, deviceInfo);
        }

        /// <summary>
        /// Create a CODESYS IDeviceObject if it did not yet exist in the parent's immediate children (non-recursive!)
        /// Generally, supply unique name and GUID for you device so there will be only one result
        /// However, it is possible there are more.
        ///
        /// If more are returned, decide yourself which one you need or if you want to a new one (allowMany = true).
        /// </summary>
        public Guid GetOrCreate(Guid parent, Guid generatedCodesysGuid, string name, CoDeSysDeviceInfo deviceInfo, bool allowMany = false)
        {
            if (deviceInfo is null)
            {
                throw new Exception(Texts.CodesysDeviceInfoMissingInvalidMessage);
            }

            // Immediate children of the parent only, taken from its meta object stub.
            var childGuids = SystemInstances.ObjectMgr.GetMetaObjectStub(m_ProjectService.CurrentProject.Handle, parent).SubObjectGuids;
            var guid = childGuids.FirstOrDefault(s => s.Equals(generatedCodesysGuid));
            // FirstOrDefault yields Guid.Empty when no child has the generated GUID, which is what
            // sends control past this check.
            if (guid != Guid.Empty)
            {
                return guid;
            }

            // Without allowMany, any existing child is returned, namely the first, whatever its
            // name or device type; a new device is created only under a childless parent.
            if (!allowMany && childGuids.Any())
            {
                return childGuids[0];
            }

            return GetOrCreate(parent, name, deviceInfo);
        }

        private Guid GetOrCreate(Guid parent, string name, CoDeSysDeviceInfo deviceInfo)
        {
            // Must run first, because it may overwrite Version, Id and Type from DeviceName before
            // they are read below.
            PrepareDeviceInfo(deviceInfo);

            // A null version is looked up from type and ID; an empty or whitespace result throws
            // ArgumentException.
            var deviceVersion = deviceInfo.Version ?? m_CodesysDevicesService.GetDeviceVersion(deviceInfo.Type, deviceInfo.Id, null);
            if (string.IsNullOrWhiteSpace(deviceVersion))
            {
                throw new ArgumentException("The combination of deviceType and deviceId produces no version.");
            }

            var newDeviceGuid = CreateDeviceViaGuid(parent, name, deviceInfo.Type, deviceInfo.Id, deviceVersion);

            return newDeviceGuid;
        }

        /// <summary>
        /// Plug a device via CODESYS command. Do not call this from the UI thread!
        /// </summary>
        public void PlugDevice(Guid objectId, string name, CoDeSysDeviceInfo deviceInfo)
        {
            var commandManager = (ICommandManager3)SystemInstances.Engine.CommandManager;
            // Arguments are passed as strings in this order: project handle, object GUID, device
            // type, device ID, version, name.
            string[] commandArguments = { m_ProjectService.CurrentProject.Handle.ToString(), objectId.ToString(), deviceInfo.Type.ToString(), deviceInfo.Id, deviceInfo.Version, name };
            commandManager.ExecuteCommand(GuidPlugDeviceCommand, commandArguments);
        }

        public IGVLObject CreateGlobalVariableList(string gvlText)
        {
            // The GVL is created detached with its declaration text set and is not added to any
            // project here.
            var gvl = ComponentManager.Singleton.CreateInstance<IGVLObject>(GuidGvlObject);
            ((ITextVarDeclObject)gvl.Interface).TextDocument.Text = gvlText;

            return gvl;
        }

        public IDUTObject CreateDutStruct(string structText = "")
        {
            // Same as the GVL: a detached DUT whose declaration text defaults to empty.
            var dut = ComponentManager.Singleton.CreateInstance<IDUTObject>(GuidDutObject);
            ((ITextVarDeclObject)dut.Interface).TextDocument.Text = structText;

            return dut;
        }

        /*Only creates the POU if it does not already exist*/
        public void CreatePouIfNeeded(string name, string pouText)
        {
            // Existence is checked by name only; an existing POU is left unchanged, whatever its
            // content.
            if (m_CodesysObjectManager.ObjectExists<IPOUObject>(name))
            {
                return;
            }

            m_LogService.LogUser("Creating POU: " + name);

            var pou = CreatePou(name, pouText, NwlImplementationObjectFactory);

            // The new POU goes under the active application with a fresh GUID.
            SystemInstances.ObjectMgr.AddObject(m_ProjectService.CurrentProject.Handle, m_ProjectService.CurrentProject.ActiveApplication, Guid.NewGuid(), pou, name);
        }

        /*Creates the POU if it does not exist or replaces its implementation*/
        public void CreateOrUpdateStructuredPou(string name, string pouText, bool markAutoGenerated)
        {
            if (markAutoGenerated)
            {
                // Prepends two comment lines and a blank line to the implementation text.
                pouText = GetAutoGeneratedComments() + pouText;
            }

            // An existing POU is reused by name; otherwise one is created under the portal folder.
            var pouObjectGuid = GetOrCreateStructuredPouObjectGuid(name);

            var metaObject = SystemInstances.ObjectMgr.GetObjectToModify(m_ProjectService.CurrentProject.Handle, pouObjectGuid);
            ((ST.ISTImplementationObject)((IPOUObject)metaObject.Object).Implementation).TextDocument.Text = pouText;
            m_CodesysObjectManager.Commit(metaObject);
        }

        private IPOUObject CreatePou<T>(string name, string pouText, T implementation) where T : IImplementationObjectFactory
        {
            m_LogService.LogUser("Creating POU: " + name);

            var pou = ComponentManager.Singleton.CreateInstance<IPOUObject>(GuidPouObject);
            ((ITextVarDeclObject)pou.Interface).TextDocument.Text = string.Format("PROGRAM {0}\r\nVAR\r\n{1}END_VAR", name, pouText);

            // Each POU gets a new implementation object from the given factory.
            pou.Implementation = implementation.Create();
            return pou;
        }

        private Guid GetOrCreateStructuredPouObjectGuid(string pouName)
        {
            var pouObjectGuid = m_CodesysObjectManager.GetObjectGuid<IPOUObject>(pouName);
            // Guid.Empty means no POU with that name exists yet.
            if (pouObjectGuid == Guid.Empty)
            {
                var pou = CreatePou(pouName, string.Empty, StImplementationObjectFactory);
                var portalFolderPsNode = m_ProjectService.GetPortalFolderNode();

                pouObjectGuid = Guid.NewGuid();
                // The new POU is added to the portal folder node rather than to the active
                // application as in CreatePouIfNeeded.
                portalFolderPsNode.AddNode(pouObjectGuid, pou, pouName);
            }

            return pouObjectGuid;
        }

        private static string GetAutoGeneratedComments()
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.AppendLine("//AUTOGENERATED: This file is autogenerated, do not change it manually.");
            stringBuilder.AppendLine("//Manual changes will be overwritten when this file is re-generated.");
            stringBuilder.AppendLine();

            return stringBuilder.ToString();
        }

        private static IImplementationObjectFactory NwlImplementationObjectFactory
        {
            get
            {
                // Each access returns the instance that CreateInstance produces for this GUID.
                return ComponentManager.Singleton.CreateInstance<IImplementationObjectFactory>(GuidNwlImplementationObjectFactory);
            }
        }

        private static IObjectFactory ObjectFactory
        {
            get
            {
                // CreateDeviceViaGuid reads this property twice, once to create the device and
                // once for ObjectCreated, and each read calls CreateInstance again.
                return ComponentManager.Singleton.CreateInstance<IObjectFactory>(GuidDeviceObjectFactory);
            }
        }

        private static IImplementationObjectFactory StImplementationObjectFactory
        {
            get
            {
                return ComponentManager.Singleton.CreateInstance<IImplementationObjectFactory>(GuidStImplementationObjectFactory);
            }
        }

        private void PrepareDeviceInfo(CoDeSysDeviceInfo deviceInfo)
        {
            // Without a device name the info is used as given.
            if (deviceInfo.DeviceName != null)
            {
                var deviceIdentification = m_CodesysDevicesService.GetDeviceIdentification(deviceInfo.DeviceName);
                if (deviceIdentification == null)
                {
                    // An unknown name is only logged; the info stays unchanged, so the version
                    // lookup or the factory may fail later.
                    m_LogService.LogUser("Device with name: " + deviceInfo.DeviceName + " was not imported.", LogLevel.Error);
                    return;
                }

                deviceInfo.Version = deviceIdentification.Version;
                deviceInfo.Id = deviceIdentification.Id;
                deviceInfo.Type = deviceIdentification.Type;
            }
        }

        /// <summary>
        /// Create a CODESYS IDeviceObject with parent, name and deviceType with deviceId
        /// </summary>
        /// <param name="parentId">The parent guid</param>
        /// <param name="name">The display name in the device tree</param>
        /// <param name="deviceType">The device type</param>
        /// <param name="deviceId">The device id</param>
        /// <param name="version">The version of the device</param>
        private Guid CreateDeviceViaGuid(Guid parentId, string name, int deviceType, string deviceId, string version)
        {
            m_LogService.LogUser("Creating device. Name: " + name + ", ID: " + deviceId + ", Version: " + version);
            IObject deviceObject;
            try
            {
                deviceObject = ObjectFactory.Create(deviceType.ToString(), deviceId, version);
            }
            catch (Exception ex)
            {
                var message = $"Could not find device with Type={deviceType}, Id={deviceId}, Version={version}";
                m_LogService.LogUser(message);
                // The factory failure is logged and rethrown as ArgumentOutOfRangeException, with
                // the original exception as inner exception.
                throw new ArgumentOutOfRangeException(message, ex);
            }

            // With no top device the index stays -1; otherwise it is the parent's current child
            // count, for example 3 when the parent already has three children.
            var index = -1;
            if (m_CodesysObjectManager.GetTopDeviceGuid() != Guid.Empty)
            {
                index = SystemInstances.ObjectMgr.GetMetaObjectStub(m_ProjectService.CurrentProject.Handle, parentId).SubObjectGuids.Length;
            }

            Guid newDeviceGuid = SystemInstances.ObjectMgr.AddObject(m_ProjectService.CurrentProject.Handle, parentId, Guid.NewGuid(), deviceObject, name, index);

            // This is the standard CODESYS extension point for initializing the device object.
            ObjectFactory.ObjectCreated(SystemInstances.Engine.Projects.PrimaryProject.Handle, newDeviceGuid);

            return newDeviceGuid;
        }
    }
}
