/*
 * Publishes this plugin's concrete types through a MEF export of IExtraTypesProvider, so a host
 * that imports that contract can obtain them at run time. The list includes the three script
 * action records above, the device and controller types, and the property and object types.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Script;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Script;
using TelriRa.CoDeSysPlugin.Contract;

namespace TelriRa.CoDeSysDeviceTypePlugin.Serialization
{
    [Export(typeof(IExtraTypesProvider))]
    internal class ExtraTypesProvider : IExtraTypesProvider
    {
        /// <summary>
        /// Each read of ExtraTypes builds a new array of sixteen types, so a caller that changes
        /// the array does not affect later reads. A new type of this kind, such as another script
        /// action record, must be added here to appear in the list.
        /// </summary>
        public Type[] ExtraTypes => new[]
                                    {
                                        typeof(CoDeSysControllerDevice),
                                        typeof(CoDeSysControllerObject),
                                        typeof(IOPin),
                                        typeof(CoDeSysAddObjectScriptActionInfo),
                                        typeof(CoDeSysAddGlobalVariableScriptActionInfo),
                                        typeof(CoDeSysAddPouToTaskActionInfo),
                                        typeof(ModbusInitProperty),
                                        typeof(CoDeSysDeviceProperty),
                                        typeof(ServoScalingProperty),
                                        typeof(CodesysObjectInfo),
                                        typeof(CodesysLibraryObject),
                                        typeof(CodesysPouObject),
                                        typeof(CodesysFunctionBlockObject),
                                        typeof(CodesysStructObject),
                                        typeof(CodesysEnumObject),
                                        typeof(CodesysGvlObject)
                                    };
    }
}
