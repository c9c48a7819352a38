/*
 * Contract that returns the cross references of one project object as an array of meta object
 * stubs.
 */
using System.ComponentModel.Composition;
using TelriRa.CoDeSysPlugin.Services;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.ImplementationObject;
using _3S.CoDeSys.Refactoring;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin.CrossReference
{
    public interface ICrossReferenceService
    {
        IMetaObjectStub[] GetCrossReferences(IMetaObjectStub metaObject);
    }

}
