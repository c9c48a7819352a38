/*
 * Sets up an EtherCAT slave connection under an existing master device in a CoDeSys project.
 * ConfigureSlaveConnection creates or reuses the slave sub-device, turns on bit channels, and
 * writes SDO init parameters built from each slot's init infos into the device's host parameter
 * set. It then walks the slots, maps their struct entries onto device I/O channels and finally
 * adds global variables. A slot device that carries its own I/O channels gets one mapping per
 * struct entry; a slot without them is mapped in bulk from the slave device's "SlotN" channels.
 * Device edits follow GetToModify then Commit on the object manager.
 */
namespace TelriRa.CoDeSysPlugin.Services.Connections.EtherCat
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    using TelriRa.CoDeSysPlugin.CodesysObjects;
    using TelriRa.CoDeSysPlugin.Contract;
    using TelriRa.CoDeSysPlugin.Contract.Connection;
    using TelriRa.CoDeSysPlugin.Services.Objects;
    using TelriRa.CoDeSysPlugin.Services.Tasks;
    using TelriRa.CoDeSysPlugin.Variables;

    using _3S.CoDeSys.DeviceObject;

    using Portal.Api.Contract;

    /// <summary>
    /// Exported through MEF so the plugin can pick it up as one of the available IConnectionSetup
    /// implementations.
    /// </summary>
    [Export(typeof(IConnectionSetup))]
    internal class EtherCatSlaveConnectionSetup : EtherCatConnectionSetupBase<EtherCatSlaveConnectionDto>
    {
        [ImportingConstructor]
        public EtherCatSlaveConnectionSetup(
            ILogService logService,
            ICodesysObjectManager codesysObjectManager,
            IDutObjectGenerator dutObjectGenerator,
            IGlobalVariableService globalVariableService,
            ICodesysProjectService projectService,
            IObjectCreator objectCreator,
            ITaskService taskService,
            IIoMappingService mappingService)
            : base(logService, codesysObjectManager, dutObjectGenerator, globalVariableService, projectService, objectCreator, taskService, mappingService)
        {
        }

        /// <summary>
        /// Creates the slave under masterDeviceGuid, then maps each slot in list order; global
        /// variables are added only after every slot has been processed.
        /// </summary>
        protected override void ConfigureSlaveConnection(EtherCatSlaveConnectionDto connectionDto, Guid masterDeviceGuid)
        {
            // For example, a connection named "Line1" yields a device named "Line1_Slave".
            string deviceName = $"{connectionDto.Name}_Slave";

            var slaveDeviceGuid = this.AddAndConfigureEtherCatCrevisSubDevice(masterDeviceGuid, deviceName, connectionDto);

            // Bit channels are switched on for the slave device before any slot device is created
            // beneath it.
            this.SetCreateBitChannels(slaveDeviceGuid);

            // EtherCat slot subindex and channel index is not incremented after each slot so it has to be done manually
            int index = 1;

            // Read out the modules that are connected to the host device and create a subdevice on them
            foreach (var slot in connectionDto.Slots)
            {
                Guid slotDevice = this.ObjectCreator.GetOrCreate(
                        slaveDeviceGuid,
                        connectionDto.GeneratedCoDeSysGuid,
                        slot.Name,
                        slot.CodesysDeviceInfo,
                        true);

                // open metaobject for editing
                using (var readOnlyEdit = this.CodesysObjectManager.EditObject<IDeviceObject>(slaveDeviceGuid))
                using (var slotEdit = this.CodesysObjectManager.EditObject<IDeviceObject>(slotDevice))
                {
                    // Stays null when the slot device has no connector, which sends the slot down
                    // the bulk-mapping path below.
                    IParameter[] parameters = null;

                    if (slotEdit.Object.Connectors.Count > 0)
                    {
                        parameters = slotEdit.Object.Connectors[0].HostParameterSet.Cast<IParameter>().ToArray();
                    }

                    // The fallback applies when the slot device exposes no I/O channels of its
                    // own, only Parameter entries.
                    if (parameters == null || parameters.All(parameter => parameter.ChannelType == ChannelType.Parameter))
                    {
                        // The prefix check keeps "Slot1" and "Slot1_In" but rejects "Slot10" when
                        // index is 1, because a digit directly after the prefix is refused.
                        parameters = readOnlyEdit.Object.Connectors[0].HostParameterSet.Cast<IParameter>()
                                    .Where(x => x.VisibleName.StartsWith($"Slot{index}") && (x.VisibleName.Length == $"Slot{index}".Length || !char.IsDigit(x.VisibleName[$"Slot{index}".Length])))
                                    .Where(x => x.ChannelType == ChannelType.ReadVariable || x.ChannelType == ChannelType.WriteVariable)
                                    .OrderBy(x => x.ChannelType).ToArray();

                        // Each struct entry's variable is expected under Application.<connection
                        // name without prefix>.<slot name>.
                        var codesysBaseName = $"Application.{CoDeSysProjectConstants.GetNameWithoutPrefix(connectionDto.Name)}.{slot.Name}.";

                        // Output entries (not IsInput) go to the WriteVariable channels; the next
                        // call maps input entries to ReadVariable channels, both starting at
                        // offset 0.
                        this.MappingService.ConfigureIoMapping(
                            codesysBaseName,
                            parameters.Where(x => x.ChannelType == ChannelType.WriteVariable).Cast<IDataElement>().ToArray(),
                            slot.StructDefinition.StructEntries.Where(x => !x.IsInput),
                            0);
                        this.MappingService.ConfigureIoMapping(
                            codesysBaseName,
                            parameters.Where(x => x.ChannelType == ChannelType.ReadVariable).Cast<IDataElement>().ToArray(),
                            slot.StructDefinition.StructEntries.Where(x => x.IsInput),
                            0);

                        // Only slots taking this path advance index, so the Nth such slot reads
                        // the "SlotN" channels of the slave device.
                        index++;
                        continue;
                    }

                    // Slot device has its own I/O channels: map each struct entry individually.
                    this.CreateIoMappingsForEtherCatDevice(connectionDto, slot, parameters);
                }
            }

            // Runs once after all slots, using the whole connection DTO.
            this.AddGlobalVariablesForIO(connectionDto);
        }

        private void SetCreateBitChannels(Guid deviceGuid)
        {
            // Commit is called even when the object is not an IDeviceObject11, in which case
            // nothing is changed.
            var metaObject = this.CodesysObjectManager.GetToModify(deviceGuid);
            if (metaObject.Object is IDeviceObject11 device)
            {
                device.CreateBitChannels = true;
            }

            this.CodesysObjectManager.Commit(metaObject);
        }

        private void CreateIoMappingsForEtherCatDevice(ConnectionDto connectionDto, Slot slot, IParameter[] parameters)
        {
            // SubDevice/Slot exists -> loop through each entry in the struct of the slot
            // and create IOMappings for non-empty structentries
            foreach (var structEntry in slot.StructDefinition.StructEntries)
            {
                // Same path as the bulk base name plus the entry name, so both mapping paths
                // produce matching variable names.
                var variableName = $"Application.{CoDeSysProjectConstants.GetNameWithoutPrefix(connectionDto.Name)}.{slot.Name}.{structEntry.Name}";
                // The lookup first matches by the entry's Index/SubIndex strings; if that fails,
                // Index is parsed as a decimal pin position.
                var ioMapping = this.GetIoMapping(parameters, structEntry.Index, structEntry.SubIndex, variableName)
                                ?? this.GetParameter(parameters, slot, int.Parse(structEntry.Index));

                if (ioMapping == null)
                {
                    this.LogService.LogUser("I/O-mapping failed because a parameter could not be found on the device.", LogLevel.Warning);

                    continue;
                }

                // Entries with no matching channel are logged and skipped above, so one missing
                // channel does not stop the remaining entries.
                this.AddVariableMapping(ioMapping.VariableMappings, variableName);
            }
        }

        private void AddVariableMapping(IVariableMappingCollection variableMappingCollection, string variableName)
        {
            this.LogService.LogUser($"Adding variable mapping: {variableName}", LogLevel.Debug);
            // Reuses an existing first mapping instead of adding another, so repeated setup runs
            // overwrite the variable rather than piling up mappings.
            if (variableMappingCollection.Count == 0)
            {
                variableMappingCollection.AddMapping(variableName, false);
            }
            else
            {
                variableMappingCollection[0].Variable = variableName;
            }
        }

        private IIoMapping GetIoMapping(IParameter[] parameters, string index, string subIndex, string variableName)
        {
            // Looks for a structured parameter whose "Index" and "SubIndex" sub-elements equal the
            // given strings exactly, with no numeric normalisation.
            var parameter = parameters.FirstOrDefault(x => x.HasSubElements && x.SubElements.Cast<IDataElement>().Any(y => y.Identifier == "Index" && y.Value == index)
                                                           && x.SubElements.Cast<IDataElement>().Any(y => y.Identifier == "SubIndex" && y.Value == subIndex));
            if (parameter == null)
            {
                return null;
            }

            // Among the I/O channels sharing that parameter's visible name, it takes the first one
            // that is still unmapped or already mapped to this same variable.
            return parameters.ToArray().Where(x => x.VisibleName == parameter.VisibleName && x.ChannelType != ChannelType.Parameter)
                .First(x => x.IoMapping.VariableMappings.Count == 0 || x.IoMapping.VariableMappings[0].Variable == variableName).IoMapping;
        }

        private IIoMapping GetParameter(IParameter[] parameters, Slot slot, int pinIndex)
        {
            // There seems to be an extra parameter IOMapping in the descriptions that need to be removed to make the pinindex work
            var ioParameters = parameters.Where(parameter => parameter.ChannelType != ChannelType.Parameter).ToArray();

            // Used in sensors (Digital In) and field bus modules (Digital Out)
            // The description is divided into SubElements which doesn't have VariableMappings (IoMapping)
            // All the IODatapoints/parameters/VariableMappings are auto generated into a description with the same order as in the file and the same order as it is mapped towards the var-list in the files
            // Therefore the IODatapoints can be sorted based on the description and the entry at the pin-index can be used as the writable mapped variable
            if (ioParameters.All(p => p.BaseType == "BIT"))
            {
                // Pure BIT devices: pin 3 is the fourth channel once sorted by description.
                return ioParameters.OrderBy(p => p.Description).ElementAt(pinIndex).IoMapping;
            }
            else if (slot.Type == SlotType.DigitalIn || slot.Type == SlotType.DigitalOut)
            {
                // For pin 11 this takes the second channel by visible name (11 / 8 = 1) and its
                // fourth sub-element (11 % 8 = 3).
                return ioParameters.OrderBy(p => p.VisibleName).ElementAt(pinIndex / 8).SubElements[pinIndex % 8].IoMapping; // Each slot contains 8 bools
            }
            else
            {
                // Other slot types use the channel at the pin position in declaration order.
                return ioParameters.ElementAt(pinIndex).IoMapping;
            }
        }

        private Guid AddAndConfigureEtherCatCrevisSubDevice(Guid masterDeviceGuid, string newDeviceName, EtherCatSlaveConnectionDto connectionDto)
        {
            // Takes the first device-level entry; if there is none, null is passed on as the
            // device info.
            var deviceInfo = connectionDto.CoDeSysDeviceInfos.FirstOrDefault(c => c.Level == Level.Device);
            var deviceGuid = this.ObjectCreator.GetOrCreate(
                    masterDeviceGuid,
                    connectionDto.GeneratedCoDeSysGuid,
                    newDeviceName,
                    deviceInfo,
                    true);
            // Mapping, renaming and the update mode are applied before the device is fetched for
            // parameter changes below.
            this.MapAndRenameDevice(deviceGuid, connectionDto, newDeviceName);
            this.SetAlwaysUpdateVariablesPropertyOnSubDevice(deviceGuid, AlwaysMappingMode.Variable);

            var metaObject = this.CodesysObjectManager.GetToModify(deviceGuid);
            var device = metaObject.Object as IDeviceObject;
            // Init parameters are rewritten inside a single GetToModify/Commit pair.
            this.ConfigureParametersForCrevisDeviceForEtherCat(device, connectionDto);
            this.CodesysObjectManager.Commit(metaObject);
            return deviceGuid;
        }

        /// <summary>
        /// Rebuilds the SDO init command list: existing init parameters are removed, then one
        /// parameter is added per slot byte offset that has init infos, and the count parameter is
        /// updated.
        /// </summary>
        private void ConfigureParametersForCrevisDeviceForEtherCat(IDeviceObject metaObject, EtherCatSlaveConnectionDto etherCatMasterConnectionDto)
        {
            var hostParameterSet = metaObject.Connectors[0].HostParameterSet;

            var parameter = hostParameterSet.GetParameter(1627389952); // Number of InitCommands ID is HIL_Generic.PRmN

            // Without the count parameter, existing init parameters are left untouched and none
            // are added.
            if (parameter == null)
            {
                return;
            }

            var prefixedSubModuleInitParameters = GetEtherCatInitParameters(hostParameterSet, parameter);

            // Remove group parameters that contains "init" in its name
            foreach (IParameter groupParameter in prefixedSubModuleInitParameters)
            {
                hostParameterSet.RemoveParameter(groupParameter.Id);
            }

            // Parameter support
            if (etherCatMasterConnectionDto.ParameterSupport == ParameterSupport.None)
            {
                // With ParameterSupport.None the old init parameters are still removed, but the
                // count parameter keeps its previous value.
                return;
            }

            // Reset before counting so the count reflects only the parameters built here.
            parameter.Value = "0";
            int parameterCount = 0;
            for (int slotIndex = 0; slotIndex < etherCatMasterConnectionDto.Slots.Count; slotIndex++)
            {
                var slot = etherCatMasterConnectionDto.Slots[slotIndex];
                for (int parameterOffset = 0; parameterOffset < slot.ValidParameterLength; parameterOffset++)
                {
                    this.AddEtherCatCrevisInitParameterFromProperty(hostParameterSet, slot, slotIndex, parameterOffset, parameterCount);
                    // The counter advances once for every offset in every slot, so each added
                    // parameter's id is the base id plus the number of offsets visited before it.
                    parameter.Value = (++parameterCount).ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        private void AddEtherCatCrevisInitParameterFromProperty(IParameterSet hostParameterSet, Slot slot, int slotIndex, int parameterOffset, int parameterCount)
        {
            // All init infos sharing this write offset are merged into one byte value.
            var parameterValue = this.CalculateEtherCatCrevisInitParameterValue(slot.ModbusSlaveInitInfos.Where(x => x.WriteOffset == parameterOffset).ToList());
            if (parameterValue == null)
            {
                return;
            }

            // The parameter is named after the byte offset, e.g. "Byte#3", and typed as an SDO
            // parameter struct whose sub-elements are filled below.
            var subModuleInitParameter = hostParameterSet.AddParameter(1627394048 + parameterCount, $"Byte#{parameterOffset}", AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.Parameter, "localTypes:Struct_SDOParameters");
            // Each slot gets its own object index: slotIndex 2 gives 0x8010 + 0x20 = "16#8030".
            subModuleInitParameter.SubElements[0].Value = $"16#{0x8010 + (slotIndex * 0x10):X}"; // Index
            // Subindex is one-based: offset 0 becomes "16#01", offset 10 becomes "16#0B".
            subModuleInitParameter.SubElements[1].Value = $"16#{parameterOffset + 1:X2}"; // SubIndex
            // Written as the decimal form of the combined value.
            subModuleInitParameter.SubElements[2].Value = parameterValue.Value.ToString();
            subModuleInitParameter.SubElements[3].Value = "8"; // Length
            subModuleInitParameter.SubElements[4].Value = "FALSE"; // Completeaccess
            subModuleInitParameter.SubElements[5].Value = "FALSE"; // AlwaysWriteMode
            subModuleInitParameter.SubElements[6].Value = "0"; // Transitionmask
            subModuleInitParameter.SubElements[7].Value = "0"; // Safetyrelevant
            subModuleInitParameter.SubElements[8].Value = "FALSE"; // Forcedata
        }

        /// <summary>
        /// Combines several bit-field settings into one value, for example Value 1 at Bit 0 and
        /// Value 3 at Bit 2 give 1 | 12 = 13.
        /// </summary>
        private ModbusSlaveInitInfo CalculateEtherCatCrevisInitParameterValue(List<ModbusSlaveInitInfo> slaveInitInfos)
        {
            // Returns null for an empty list, which makes the caller skip that offset.
            if (!slaveInitInfos.Any())
            {
                return null;
            }

            StringBuilder name = new StringBuilder();
            ulong value = 0;

            foreach (var info in slaveInitInfos)
            {
                var infoValue = info.Value;
                // A Bit of 0 leaves the value unshifted, at the lowest bits.
                if (info.Bit > 0)
                {
                    infoValue = info.Value << info.Bit;
                }

                value |= infoValue;
                // The name lists each part as "value=name, ", including a trailing separator.
                name.AppendFormat("{0}={1}, ", info.Value, info.Name);
            }

            return new ModbusSlaveInitInfo
            {
                Name = name.ToString(),
                Value = value
            };
        }
    }
}
