/*
 * Contract for reading and changing project objects. It covers lookup by name and type, fetching
 * objects to read or to modify with Commit and Revert, scoped editing through IEditObject,
 * deleting, renaming, listing, and finding devices. DutObjectGenerator treats Guid.Empty from
 * GetObjectGuid as meaning that no object of that type has the name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin.Services.Objects
{

    public interface ICodesysObjectManager
    {
        void EnsureAllObjectsCommitted();

        bool ObjectExists<T>(string name);

        Guid GetObjectGuid<T>(string name);

        IMetaObject GetToRead(Guid guid);

        IMetaObject GetToModify(Guid guid);

        IMetaObject GetToModify(string name);

        IMetaObject GetToModify<T>(string name = null);

        IMetaObjectStub GetMetaObject(string name = null);

        IMetaObjectStub GetMetaObject<T>(string name = null);

        IEnumerable<IMetaObject> GetAll();

        Guid GetExistingDevice(CoDeSysDeviceInfo codesysDeviceInfo);

        void DeleteObjectByName(string name);

        void Commit(IMetaObject metaObject);

        void Revert(IMetaObject metaObject);

        IEnumerable<T> GetObjectsOfType<T>();

        /// <summary>
        /// Returns a disposable wrapper. GenerateDut holds it in a using block only while it
        /// changes the object.
        /// </summary>
        IEditObject<T> EditObject<T>(Guid guid);

        IEditObject<T> EditObject<T>(string name);

        void RenameObject(Guid deviceGuid, string newDeviceName);

        Guid GetTopDeviceGuid();

        IEnumerable<string> GetAllObjectNames(int projectHandle);
    }
}
