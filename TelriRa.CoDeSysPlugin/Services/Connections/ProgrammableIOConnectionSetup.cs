/*
 * Sets up programmable IO connections, which have no master connection. For each connection, the
 * PLC's top device is first switched to always-map on program download and to clear outputs on
 * stop. The slot device is then found or created from the connection's device-level info. Module i
 * under connector 1, adapter 0 is paired with slot i. A module whose device identity differs from
 * its slot is replaced by a plugged device, which gets IO mapping and init parameters; a module
 * that matches is left alone. The slot device is committed at the end, and the connection's DUT
 * and global variable are added.
 */
using TelriRa.CoDeSysPlugin.CodesysObjects;
using TelriRa.CoDeSysPlugin.Contract;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.CoDeSysPlugin.Services.Objects;
using TelriRa.CoDeSysPlugin.Variables;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;

namespace TelriRa.CoDeSysPlugin.Services.Connections
{
    [Export(typeof(IConnectionSetup))]
    internal partial class ProgrammableIOConnectionSetup : ConnectionSetupBase<ProgrammableIoConnectionDto>
    {
        private readonly IObjectCreator m_ObjectCreator;
        private readonly IIoMappingService m_MappingService;

        [ImportingConstructor]
        public ProgrammableIOConnectionSetup(ILogService logService, 
                                  ICodesysObjectManager codesysObjectManager, 
                                  IDutObjectGenerator dutObjectGenerator,
                                  IGlobalVariableService globalVariableService,
                                  ICodesysProjectService codesysProjectService,
                                  IObjectCreator objectCreator,
                                  IIoMappingService mappingService)
            : base(logService, codesysObjectManager, codesysProjectService, dutObjectGenerator, globalVariableService)
        {
            m_ObjectCreator = objectCreator;
            m_MappingService = mappingService;
        }

        protected override void ConfigureSlaveConnection(ProgrammableIoConnectionDto connection, Guid masterConnectionGuid)
        {
            SetupProgrammableIo(connection);
        }

        protected override Guid ConfigureMasterConnection(List<ProgrammableIoConnectionDto> connections)
        {
            // Returns an empty GUID because there is no master; ConfigureSlaveConnection ignores
            // it.
            return Guid.Empty;
        }

        private void SetupProgrammableIo(ProgrammableIoConnectionDto connectionDto)
        {
            // The top device is taken for modification and committed right after the three driver
            // settings.
            var metaObject = CodesysObjectManager.GetToModify(CodesysObjectManager.GetTopDeviceGuid());

            //Set PLC node to Always mapping: On Program Download
            ((IDriverInfo11)((IDeviceObject2)metaObject.Object).DriverInfo).PlcAlwaysMappingMode = AlwaysMappingMode.OnProgramDownload;
            ((IDriverInfo11)((IDeviceObject2)metaObject.Object).DriverInfo).PlcAlwaysMapping = true;
            ((IDriverInfo11)((IDeviceObject2)metaObject.Object).DriverInfo).StopResetBehaviourSetting = StopResetBehaviour.ClearOutputsOnStop;
            CodesysObjectManager.Commit(metaObject);

            // Only the first device-level info is used; if there is none, setup stops with an
            // exception.
            var codesysSlotDevice = connectionDto.CoDeSysDeviceInfos.FirstOrDefault(c => c.Level == Portal.Api.Contract.Level.Device);

            if (codesysSlotDevice == null)
                throw new Exception(Texts.CodesysDeviceInfoMissingInvalidMessage);

            // An existing device is reused; otherwise one is created under the name "Slot".
            var guid = CodesysObjectManager.GetExistingDevice(codesysSlotDevice);
            if (guid == Guid.Empty)
                guid = m_ObjectCreator.GetOrCreate("Slot", codesysSlotDevice);

            var objectMgr = SystemInstances.ObjectMgr;
            var mos = objectMgr.GetMetaObjectStub(CodesysProjectService.CurrentProject.Handle, guid);
            var mo = CodesysObjectManager.GetToModify(mos.ObjectGuid);
            var deviceObj = (IDeviceObject)mo.Object;
            RemoveAllPlcSlots(deviceObj);

            // Pairs modules and slots by index, which requires connector 1 with adapter 0 on the
            // slot device.
            for (int i = 0; i < deviceObj.Connectors[1].Adapters[0].ModulesCount; i++)
            {
                var deviceSlotGuid = deviceObj.Connectors[1].Adapters[0].Modules[i];
                var deviceSlot = SystemInstances.ObjectMgr.GetMetaObjectStub(CodesysProjectService.CurrentProject.Handle, deviceSlotGuid);

                //Something wrong if we get here
                if (i >= connectionDto.Slots.Count) continue;

                // Each module is checked out for modification and then either reverted or
                // replaced.
                var metaObject2 = CodesysObjectManager.GetToModify(deviceSlot.ObjectGuid);
                var device = (IDeviceObject)metaObject2.Object;

                var slot = connectionDto.Slots[i];

                //If the device id and type agree, the device is already plugged in - skip that part
                if (device.DeviceIdentification.Id != slot.CodesysDeviceInfo.Id ||
                    device.DeviceIdentification.Type != slot.CodesysDeviceInfo.Type)
                {
                    //Revert current device
                    CodesysObjectManager.Revert(metaObject2);

                    //Plug device
                    m_ObjectCreator.PlugDevice(deviceSlotGuid, slot.Name, slot.CodesysDeviceInfo);

                    //Get device and configure mapping
                    var moNew = CodesysObjectManager.GetToModify(deviceObj.Connectors[1].Adapters[0].Modules[i]);
                    // After plugging, the module at index i is read again, and mapping and init
                    // parameters are applied to that object before it is committed.
                    ConfigurePlcIoMappning((IDeviceObject)moNew.Object, connectionDto, slot);
                    SetupPioInitParameters((IDeviceObject)moNew.Object, slot);


                    CodesysObjectManager.Commit(moNew);
                }
                else
                {
                    // Matching modules keep their configuration; the revert only releases the
                    // modify handle.
                    CodesysObjectManager.Revert(metaObject2);
                }
            }

            // The slot device is committed after all of its modules have been handled.
            CodesysObjectManager.Commit(mo);
            AddGlobalVariablesForIO(connectionDto);
        }

        /// <summary>
        /// Hands each module GUID under connector 1, adapter 0 to RemoveNode, re-reading
        /// ModulesCount on every iteration.
        /// </summary>
        private void RemoveAllPlcSlots(IDeviceObject slotDevice)
        {
            for (int i = 0; i < slotDevice.Connectors[1].Adapters[0].ModulesCount; i++)
            {
                var deviceSlotGuid = slotDevice.Connectors[1].Adapters[0].Modules[i];
                RemoveNode(deviceSlotGuid);
            }
        }

        private void ConfigurePlcIoMappning(IDeviceObject deviceObject, ConnectionDto connectionDto, Slot slot)
        {
            // Unlike the Modbus paths, this path always ends in a dot.
            var pathToIoVariable = $"Application.{CoDeSysProjectConstants.GetNameWithoutPrefix(connectionDto.Name)}.{slot.Name}.";

            // Connector 1 is used below, so a device with fewer than two connectors throws an
            // error naming the slot, device id and type.
            if (deviceObject.Connectors.Count < 2)
            {
                throw new Exception(
                    string.Format(Texts.DeviceConnectorMissingErrorMessageFormat, slot.Name,
                        slot.CodesysDeviceInfo.Id, slot.CodesysDeviceInfo.Type));
            }

            // Each module has its own parameter set, so mapping starts at bit 0 for every slot.
            m_MappingService.ConfigureIoMapping(
                pathToIoVariable,
                deviceObject.Connectors[1].HostParameterSet.Cast<IParameter>().Where(x => x.ChannelType != ChannelType.None).Cast<IDataElement>().ToArray(),
                slot.StructDefinition.StructEntries,
                0);
        }

        private void SetupPioInitParameters(IDeviceObject metaObject, Slot slot)
        {
            //For EtherCAT Crevis all init parameter indices has to be set as a bit stream bin.coded
            //value in index 400000 for each slot.
            for (int parameterOffset = 0; parameterOffset < slot.ValidParameterLength; parameterOffset++)
            {
                // Init infos are grouped by WriteOffset for offsets 0 up to ValidParameterLength
                // minus one; offsets with no infos are skipped.
                var initInfo = CalculateEtherCatCrevisInitParameterValue(slot.ModbusSlaveInitInfos.Where(x => x.WriteOffset == parameterOffset).ToList());
                if (initInfo != null)
                {
                    // The parameter id is the base plus the offset, so offset 2 reads parameter
                    // 400002.
                    var parameter = metaObject.Connectors[1].HostParameterSet.GetParameter(400000L + parameterOffset);
                    if (parameter != null)
                    {
                        // The combined value is written as a decimal string.
                        parameter.Value = initInfo.Value.ToString();
                    }
                    else
                    {
                        // A missing parameter is only logged as a warning, and the remaining
                        // offsets are still processed.
                        LogService.LogUser($"Could not set init parameter with offset {parameterOffset} on {slot.Name}", LogLevel.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Shifts each value left by its Bit and ORs the results together: Value 1 at Bit 3 and
        /// Value 2 at Bit 0 give 8 | 2 = 10. The Name lists "value=name, " pairs. An empty list
        /// returns null.
        /// </summary>
        private ModbusSlaveInitInfo CalculateEtherCatCrevisInitParameterValue(List<ModbusSlaveInitInfo> slaveInitInfos)
        {
            if (!slaveInitInfos.Any())
                return null;

            var sb = new StringBuilder();
            UInt64 accValue = 0;

            foreach (var init in slaveInitInfos)
            {
                UInt64 value = init.Value;
                // Bit 0 or below leaves the value unshifted; overlapping bits from different
                // entries simply merge through the OR.
                if (init.Bit > 0)
                {
                    value = ((UInt64)init.Value) << init.Bit;
                }
                accValue = accValue | value;

                sb.Append(string.Format("{0}={1}, ", init.Value, init.Name));
            }

            return new ModbusSlaveInitInfo { Name = sb.ToString(), Value = accValue };
        }
    }
}
