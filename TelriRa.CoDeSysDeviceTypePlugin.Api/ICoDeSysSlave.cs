/*
 * Holds two settable lists, one of description files and one of CoDeSysDeviceInfo objects, so
 * either can be replaced whole.
 */
using TelriRa.AutomationPortal.Api.Data;
using Portal.Api.Contract;
using System.Collections.Generic;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{

    public interface ICoDeSysSlave
    {
        List<DevDescFile> AbsoluteDevDescFiles { get; set; }
        List<CoDeSysDeviceInfo> CoDeSysDeviceInfos{get;set;}
    }
}
