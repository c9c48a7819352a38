/*
 * Wraps the CoDeSys object manager for the current project. It finds objects by GUID, name and
 * type, and checks them out for reading or for modification. Name and type lookups scan every
 * object in the project, compare stub types and names case-insensitively, and return the first
 * match. Objects checked out through GetToModify(Guid) are recorded until Commit or Revert
 * releases them, so EnsureAllObjectsCommitted can report any left open. EditObject pairs a
 * checkout with a commit when it is disposed.
 */
namespace TelriRa.CoDeSysPlugin.Services.Objects
{
    using Contract;
    using log4net;
    using Portal.Api.Contract;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using _3S.CoDeSys;
    using _3S.CoDeSys.Core;
    using _3S.CoDeSys.Core.Device;
    using _3S.CoDeSys.Core.Objects;
    using _3S.CoDeSys.DeviceObject;

    [Export(typeof(ICodesysObjectManager))]
    internal class CodesysObjectManager : ICodesysObjectManager
    {
        private readonly ILogService m_LogService;
        private readonly ICodesysProjectService m_ProjectService;
        /// <summary>
        /// Holds the objects checked out by GetToModify(Guid), each mapped to the stack trace at
        /// checkout. Commit and Revert remove entries, and removing an object that is not present
        /// does nothing.
        /// </summary>
        private readonly Dictionary<IMetaObject, string> m_MetaObjects = new Dictionary<IMetaObject, string>();
        /// <summary>
        /// Read on every access, so each call uses whichever project is current at that moment.
        /// </summary>
        private int ProjectHandle => m_ProjectService.CurrentProject.Handle;

        [ImportingConstructor]
        public CodesysObjectManager(ILogService logService, ICodesysProjectService projectService)
        {
            m_LogService = logService;
            m_ProjectService = projectService;
        }

        public void EnsureAllObjectsCommitted()
        {
            string message = string.Format(@"{0} codesys objects are not commited and are still being edited.", m_MetaObjects.Count);
            // Logs only when at least one checkout from GetToModify(Guid) has not been committed
            // or reverted.
            if (m_MetaObjects.Any()) m_LogService.LogUser(message, LogLevel.Error);
        }

        public bool ObjectExists<T>(string name)
        {
            return GetMetaObject<T>(name) != null;
        }

        public IMetaObject GetToRead(Guid guid)
        {
            return SystemInstances.ObjectMgr.GetObjectToRead(ProjectHandle, guid);
        }

        public IMetaObject GetToModify(Guid guid)
        {
            var metaObject  = SystemInstances.ObjectMgr.GetObjectToModify(ProjectHandle, guid);
            // Recording the checkout lets EnsureAllObjectsCommitted report it. Dictionary.Add
            // throws if an equal object is already recorded.
            m_MetaObjects.Add(metaObject, Environment.StackTrace);
            return metaObject;
        }

        public void Commit(IMetaObject metaObject)
        {
            // Commit passes true and Revert passes false to the same call. Both then drop the
            // object from the tracked checkouts.
            SystemInstances.ObjectMgr.SetObject(metaObject, true, null);
            m_MetaObjects.Remove(metaObject);
        }

        public void Revert(IMetaObject metaObject)
        {
            // Null objects and objects not open for modification are ignored, so GetExistingDevice
            // can pass a lookup result that may be null.
            if (metaObject != null && metaObject.IsToModify)
            {
                SystemInstances.ObjectMgr.SetObject(metaObject, false, null);
                m_MetaObjects.Remove(metaObject);
            }
        }

        public IEnumerable<T> GetObjectsOfType<T>()
        {
            // Evaluated lazily: each enumeration rescans the project, opens every object whose
            // type is assignable to T for reading, and casts its payload to T.
            return SystemInstances.ObjectMgr.GetAllObjects(ProjectHandle)
                                   .Select(x => SystemInstances.ObjectMgr.GetMetaObjectStub(ProjectHandle, x))
                                   .Where(x => typeof(T).IsAssignableFrom(x.ObjectType))
                                   .Select(x => GetToRead(x.ObjectGuid))
                                   .Select(x => x.Object).Cast<T>();
        }

        public IEditObject<T> EditObject<T>(Guid guid)
        {
            return new EditObject<T>(this, GetToModify(guid));
        }

        public IEditObject<T> EditObject<T>(string name)
        {
            return new EditObject<T>(this, GetToModify(name));
        }

        public void RenameObject(Guid deviceGuid, string newDeviceName)
        {
            // Skips the rename when the name already matches. This comparison is case-sensitive,
            // unlike the name lookups in this class.
            if (GetToRead(deviceGuid).Name == newDeviceName) return;
            SystemInstances.ObjectMgr.RenameObject(ProjectHandle, deviceGuid, newDeviceName);
        }

        public void DeleteObjectByName(string name)
        {
            // Matches an object of any type by name, ignoring case. When no object has that name,
            // nothing is deleted or logged.
            var metaObject = GetMetaObject(name);
            if (metaObject is null) return;

            m_LogService.LogUser($"Deleting object: {name}.", LogLevel.Information);
            m_ProjectService.DeleteNode(metaObject.ObjectGuid);
        }

        public IMetaObject GetToModify(string name)
        {
            return GetToModify<object>(name);
        }

        public IMetaObjectStub GetMetaObject(string name = null)
        {
            return GetMetaObject<object>(name);
        }

        public IMetaObject GetToModify<T>(string name = null)
        {
            var metaObject = GetMetaObject<T>(name);
            // Unlike GetToModify(Guid), this name-based checkout is not recorded, so
            // EnsureAllObjectsCommitted does not count it.
            return metaObject == null ? null : SystemInstances.ObjectMgr.GetObjectToModify(ProjectHandle, metaObject.ObjectGuid);
        }

        public Guid GetObjectGuid<T>(string name)
        {
            return GetMetaObject<T>(name)?.ObjectGuid ?? Guid.Empty;
        }

        public IMetaObjectStub GetMetaObject<T>(string name = null)
        {
            // Returns the first object in GetAllObjects order whose type is assignable to T and
            // whose name matches ignoring case. A null or empty name matches any object of type T,
            // so GetMetaObject<ITaskObject>() returns the first task found.
            foreach (var objectGuid in SystemInstances.ObjectMgr.GetAllObjects(ProjectHandle))
            {
                var child = SystemInstances.ObjectMgr.GetMetaObjectStub(ProjectHandle, objectGuid);
                if (typeof(T).IsAssignableFrom(child.ObjectType))
                {
                    if (string.IsNullOrEmpty(name) || child.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return child;
                    }
                }
            }
            return null;
        }

        private Guid GetObjectGuid<T>(string name, Guid containerGuid)
        {
            var objectGuid = Guid.Empty;
            // Searches only the direct children of the container, not the whole project. Returns
            // Guid.Empty when no child matches both the name and the type.
            foreach (var childGuid in SystemInstances.ObjectMgr.GetMetaObjectStub(ProjectHandle, containerGuid).SubObjectGuids)
            {
                var child = SystemInstances.ObjectMgr.GetMetaObjectStub(ProjectHandle, childGuid);

                if (String.Equals(child.Name, name, StringComparison.InvariantCultureIgnoreCase) && typeof(T).IsAssignableFrom(child.ObjectType))
                {
                    objectGuid = childGuid;
                    break;
                }
            }
            return objectGuid;
        }

        public IEnumerable<IMetaObject> GetAll()
        {
            return SystemInstances.ObjectMgr.GetAllObjects(ProjectHandle).Select(x => SystemInstances.ObjectMgr.GetObjectToRead(ProjectHandle, x));
        }

        public Guid GetExistingDevice(CoDeSysDeviceInfo codesysDeviceInfo)
        {
            // Checks the device out only to read its GUID, then reverts at once so it does not
            // stay open. Guid.Empty means no device has that id and version.
            var deviceMetaObject = GetObjectToModify(codesysDeviceInfo.Id, codesysDeviceInfo.Version);
            var deviceGuid = deviceMetaObject?.ObjectGuid ?? Guid.Empty;
            Revert(deviceMetaObject);
            return deviceGuid;
        }

        public IEnumerable<string> GetAllObjectNames(int projectHandle)
        {
            var names = new List<string>();

            foreach (Guid key in SystemInstances.ObjectMgr.GetAllObjects(projectHandle))
            {
                IMetaObjectStub metaObjectStub = SystemInstances.ObjectMgr.GetMetaObjectStub(projectHandle, key);
                names.Add(metaObjectStub.Name);
            }

            return names;
        }

        private IMetaObject GetObjectToModify(string id, string version)
        {
            foreach (var objectGuid in SystemInstances.ObjectMgr.GetAllObjects(ProjectHandle))
            {
                var metaObject = SystemInstances.ObjectMgr.GetObjectToRead(ProjectHandle, objectGuid);

                // Only device objects are compared. The id ignores case, but the version must
                // match exactly. The first match is reopened for modification and is not recorded
                // in the tracked checkouts.
                if (metaObject.Object is IDeviceObject deviceObject)
                {
                    var deviceIdentification = deviceObject.DeviceIdentification;

                    if (deviceIdentification.Id.Equals(id, StringComparison.InvariantCultureIgnoreCase) && deviceIdentification.Version == version)
                    {
                        return SystemInstances.ObjectMgr.GetObjectToModify(ProjectHandle, objectGuid);
                    }
                }
            }

            return null;
        }

        public Guid GetTopDeviceGuid()
        {
            foreach (var objectGuid in SystemInstances.ObjectMgr.GetAllObjects(ProjectHandle))
            {
                var child = SystemInstances.ObjectMgr.GetMetaObjectStub(ProjectHandle, objectGuid);

                // Returns the first object in GetAllObjects order whose device identification type
                // is one of the two listed values.
                if (IsDeviceOfType(child, new[] { 0x1000, 0x1006 }, out _) == false)
                {
                    continue;
                }

                return child.ObjectGuid;
            }

            return Guid.Empty;
        }

        private static bool IsDeviceOfType(IMetaObjectStub metaObjectStub, IEnumerable<int> deviceTypes, out IDeviceIdentification deviceIdentification)
        {
            deviceIdentification = null;

            // Only the first device property with a non-null identification decides the result,
            // and later properties are not examined. An object with no such property returns false
            // with a null identification.
            foreach (var property in metaObjectStub.Properties)
            {
                if (property is IDeviceProperty deviceProperty && deviceProperty.DeviceIdentification != null)
                {
                    deviceIdentification = deviceProperty.DeviceIdentification;
                    return deviceTypes.Contains(deviceProperty.DeviceIdentification.Type);
                }
            }

            return false;
        }
    }
}
