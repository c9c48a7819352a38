/*
 * Contract that maps IO data elements onto struct entries under a name prefix, with an optional
 * offset that defaults to zero.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.CoDeSysPlugin.Connection;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;


namespace TelriRa.CoDeSysPlugin.Services
{
    public interface IIoMappingService
    {
        void ConfigureIoMapping(string prefix, IDataElement[] dataElements, IEnumerable<SlotStructEntry> structEntries, int offset = 0);
    }

}
