/*
 * Configures an EtherCAT BFI slave under an existing master. It gets or creates the device, maps
 * and renames it, and rebuilds its SDO init-command list from the connection data. It then maps
 * the device's I/O channels into a global array element and generates the matching DUT. The
 * init-command list is held as a count parameter plus consecutively numbered parameters starting
 * at 1627394048. The base class reads this list, and this class rebuilds it so that parameters it
 * added on an earlier run are replaced while other init commands are kept.
 */
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using TelriRa.CoDeSysPlugin.CodesysObjects;
using TelriRa.CoDeSysPlugin.Contract;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.CoDeSysPlugin.Services.Connections;
using TelriRa.CoDeSysPlugin.Services.Objects;
using TelriRa.CoDeSysPlugin.Services.Tasks;
using TelriRa.CoDeSysPlugin.Variables;
using _3S.CoDeSys.DeviceObject;

namespace TelriRa.CoDeSysPlugin.Services.Connections.EtherCat
{
    [Export(typeof(IConnectionSetup))]
    class EtherCatBfiConnectionSetup : EtherCatConnectionSetupBase<EtherCatBFIConnectionDto>
    {
        [ImportingConstructor]
        public EtherCatBfiConnectionSetup(ILogService logService, ICodesysObjectManager codesysObjectManager,
            IDutObjectGenerator dutObjectGenerator, IGlobalVariableService globalVariableService, ICodesysProjectService projectService, IObjectCreator objectCreator,
            ITaskService taskService, IIoMappingService mappingService)
            : base(logService, codesysObjectManager, dutObjectGenerator, globalVariableService, projectService, objectCreator, taskService, mappingService)
        {
        }

        /// <summary>
        /// Device parameters and I/O mapping are applied to one modifiable copy of the device and
        /// committed together. The DUT is generated only after that commit.
        /// </summary>
        protected override void ConfigureSlaveConnection(EtherCatBFIConnectionDto etherCatBfiConnectionDto, Guid masterDeviceGuid)
        {
            var name = etherCatBfiConnectionDto.Name;
            var bfiRootDeviceGuid = ObjectCreator.GetOrCreate(masterDeviceGuid, etherCatBfiConnectionDto.GeneratedCoDeSysGuid, name,
                etherCatBfiConnectionDto.CoDeSysDeviceInfos.FirstOrDefault(c => c.Level == Portal.Api.Contract.Level.Device), true);

            MapAndRenameDevice(bfiRootDeviceGuid, etherCatBfiConnectionDto, etherCatBfiConnectionDto.Name);

            // BFI devices keep their variables always updated; the servo setup uses the opposite
            // mode.
            SetAlwaysUpdateVariablesPropertyOnSubDevice(bfiRootDeviceGuid, AlwaysMappingMode.AlwaysEnabled);

            var bfiRootDeviceSystemObject = CodesysObjectManager.GetToModify(bfiRootDeviceGuid);
            ConfigureParametersForBfiDevice(bfiRootDeviceSystemObject.Object as IDeviceObject, etherCatBfiConnectionDto);

            var allBfisArrayName = CoDeSysProjectConstants.GetNameWithoutPrefix(etherCatBfiConnectionDto.Name);
            var sdoBlockName = CoDeSysProjectConstants.AllBfisVariableName;
            // Produces Application.<sdo block>.<array name>. with a trailing dot, where the array
            // name is the connection name with its prefix removed.
            var bfiStructElementsPath = "Application." + sdoBlockName + "." + allBfisArrayName + ".";
            // Only host parameters that are channels are mapped, so the init-command parameters,
            // which are all added with NoChannel, are never mapped.
            MappingService.ConfigureIoMapping(bfiStructElementsPath,
                (bfiRootDeviceSystemObject.Object as IDeviceObject).Connectors[0].HostParameterSet.Cast<IParameter>()
                    .Where(x => x.ChannelType != ChannelType.NoChannel).Cast<IDataElement>().ToArray(),
                etherCatBfiConnectionDto.StructDefinition.StructEntries);

            CodesysObjectManager.Commit(bfiRootDeviceSystemObject);

            SetupAndCreateBfiDut(new[] { etherCatBfiConnectionDto }, CoDeSysProjectConstants.BfiStructName);
        }

        /// <summary>
        /// Removes every listed init command, then re-adds the non-empty BFI values from the
        /// connection, then the existing commands that are kept, renumbering from 1627394048. For
        /// example, a count of 3 with two prefixed entries and one other entry, plus two non-empty
        /// BFI values, puts the BFI values at the first two ids and the other command at the third,
        /// with a count of 3.
        /// </summary>
        private void ConfigureParametersForBfiDevice(IDeviceObject bfiMetaObject, EtherCatBFIConnectionDto etherCatBfiConnectionDto)
        {
            var hostParameterSet = bfiMetaObject.Connectors[0].HostParameterSet;
            // This parameter holds the number of init commands as a decimal string.
            var initCommandParameter = hostParameterSet.GetParameter(1627389952L);
            var ethercatInitCommands = GetEtherCatInitParameters(hostParameterSet, initCommandParameter);
            foreach (var etherCatParameter in ethercatInitCommands)
            {
                hostParameterSet.RemoveParameter(etherCatParameter.Id);
            }
            var bfiInitCommandParameters = etherCatBfiConnectionDto.CoDeSysDeviceInitParameterDtos.Where(property => !string.IsNullOrEmpty(property.Value))
                .ToList();
            // Entries whose name starts with the prefix were added by AddBfiParameterFromProperty
            // on an earlier run and are dropped here, so repeated runs do not duplicate them. The
            // removed parameter objects are still read afterwards for their names and sub-element
            // values.
            var ethercatInitParameters = ethercatInitCommands.Where(parameter => !parameter.VisibleName.StartsWith(CoDeSysProjectConstants.Prefix)).ToList();
            // The count is raised after each add, so it always equals the number of parameters
            // added so far.
            initCommandParameter.Value = "0";
            var nParameters = 0;
            foreach (var bfiParameter in bfiInitCommandParameters)
            {
                AddBfiParameterFromProperty(hostParameterSet, 1627394048L + nParameters, bfiParameter);
                initCommandParameter.Value = (++nParameters).ToString(CultureInfo.InvariantCulture);
            }

            foreach (var paramater in ethercatInitParameters)
            {
                AddEtherCatParameterFromParameter(hostParameterSet, 1627394048L + nParameters, paramater);
                initCommandParameter.Value = (++nParameters).ToString(CultureInfo.InvariantCulture);
            }
        }

        private void AddEtherCatParameterFromParameter(IParameterSet hostParameterSet, long id, IParameter parameter)
        {
            var addedParameter = hostParameterSet.AddParameter(id, parameter.VisibleName,
                parameter.GetAccessRight(true), parameter.GetAccessRight(false), parameter.ChannelType,
                "localTypes:Struct_SDOParameters");

            // Sub-element values are copied by position, so the new parameter needs at least as
            // many sub-elements as the source.
            for (int i = 0; i < parameter.SubElements.Count; i++)
            {
                addedParameter.SubElements[i].Value = parameter.SubElements[i].Value;
            }
        }

        private void AddBfiParameterFromProperty(IParameterSet hostParameterSet, long id, CoDeSysDeviceBfiInitParameterDto property)
        {
            LogService.LogUser("Adding BFI init parameter " + property.Name + " with value " + property.Value);

            var addedParameter = hostParameterSet.AddParameter(id, CoDeSysProjectConstants.Prefix + property.Name,
                AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.NoChannel,
                "localTypes:Struct_SDOParameters");
            // Offset corresponds to Index
            addedParameter.SubElements[0].Value = string.Format("16#{0:X}", property.Offset);
            addedParameter.SubElements[1].Value = "16#00";
            // The value is inserted unchanged after 16#, so it must already be hexadecimal digits.
            // By the same format, an Offset of 8192 is written above as 16#2000.
            addedParameter.SubElements[2].Value = "16#" + property.Value;
            // BitSize and OctetSize correspond to size
            addedParameter.SubElements[3].Value = property.BitSize.ToString(CultureInfo.InvariantCulture);
            addedParameter.SubElements[4].Value = "FALSE";
            addedParameter.SubElements[5].Value = "FALSE";
            addedParameter.SubElements[6].Value = "0";
            addedParameter.SubElements[7].Value = "0";
            addedParameter.SubElements[8].Value = "FALSE";
        }
    }
}
