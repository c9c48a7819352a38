/*
 * Configures an EtherCAT servo drive and its axis under an existing master. The drive is created
 * as "<Name>_Drive" while a pop-up closer is armed. If the drive has no sub-objects yet, it is
 * selected in the project tree and a CODESYS command is run to add an axis. The first sub-object
 * is then plugged with the sub-device info and named after the connection. Afterwards the axis
 * receives its sub-device parameters, optional drive scaling and the EtherCAT bus task, and the
 * drive's always-update mode is disabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.CoDeSysPlugin.CodesysObjects;
using TelriRa.CoDeSysPlugin.Contract;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.CoDeSysPlugin.Services.Connections;
using TelriRa.CoDeSysPlugin.Services.Objects;
using TelriRa.CoDeSysPlugin.Services.Tasks;
using TelriRa.CoDeSysPlugin.Variables;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceEditorSoftMotion;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.TaskConfig;

namespace TelriRa.CoDeSysPlugin.Services.Connections.EtherCat
{
    [Export(typeof(IConnectionSetup))]
    class EtherCatServoConnectionSetup : EtherCatConnectionSetupBase<EtherCatServoConnectionDto>
    {
        [ImportingConstructor]
        public EtherCatServoConnectionSetup(ILogService logService,
            ICodesysObjectManager codesysObjectManager, IDutObjectGenerator dutObjectGenerator,
            IGlobalVariableService globalVariableService, ICodesysProjectService projectService,
            IObjectCreator objectCreator,
            ITaskService taskService, IIoMappingService mappingService) : base(logService, codesysObjectManager,
            dutObjectGenerator, globalVariableService, projectService, objectCreator, taskService, mappingService)
        {
        }

        /// <summary>
        /// Resolved from the component manager on every access rather than cached.
        /// </summary>
        private static IStaticSoftMotionEditor3 StaticSoftMotionEditor =>
            ComponentManager.Singleton.InstanceFactory.GetSystemInstance<IStaticSoftMotionEditor3>();

        protected override void ConfigureSlaveConnection(EtherCatServoConnectionDto etherCatServoConnectionDto,
            Guid masterDeviceGuid)
        {
            // Plug in to catch the popup that Servo drives add after just being added as device.
            var dialogClosePlugin = new DialogCloser();
            dialogClosePlugin.CloseNextDialog();

            // For example, a connection named Axis1 gives a drive named Axis1_Drive, while its
            // axis is later named Axis1.
            var deviceName = etherCatServoConnectionDto.Name + "_Drive";

            // Adds slave device if it doesn't exist in project
            var slaveGuid = ObjectCreator.GetOrCreate(masterDeviceGuid, etherCatServoConnectionDto.GeneratedCoDeSysGuid,
                deviceName,
                etherCatServoConnectionDto.CoDeSysDeviceInfos.FirstOrDefault(c =>
                    c.Level == Portal.Api.Contract.Level.Device), true);

            MapAndRenameDevice(slaveGuid, etherCatServoConnectionDto, deviceName);

            // The drive is selected before the add-axis command, whose arguments carry no device
            // guid.
            SelectTreeNode(slaveGuid);
            var axisInfo = etherCatServoConnectionDto.CoDeSysDeviceInfos.FirstOrDefault(c =>
                c.Level == Portal.Api.Contract.Level.SubDevice);

            // The command runs only when the drive has no sub-objects, so a rerun does not add a
            // second axis.
            if (!HasSubDevices(slaveGuid))
            {
                var addAxisCommandGuid = new Guid("{A9B7850C-B309-4931-838A-BB8C928A2528}");
                var commandManager = (_3S.CoDeSys.Core.ICommandManager3)_3S.CoDeSys.Core.SystemInstances.Engine.CommandManager;
                var commandArguments = commandManager.CreateStandardCommandBatchArguments(addAxisCommandGuid, false);
                ((_3S.CoDeSys.Core.ICommandManager2)_3S.CoDeSys.Core.SystemInstances.Engine.CommandManager).ExecuteCommand(addAxisCommandGuid,
                    commandArguments);
            }

            if (axisInfo != null)
            {
                // The modifiable copy is opened only to read the first sub-object guid, and it is
                // reverted before PlugDevice changes the project.
                var mothorDeviceMetaObjextWithChanges = CodesysObjectManager.GetToModify(slaveGuid);
                var axisDeviceGuid = mothorDeviceMetaObjextWithChanges.SubObjectGuids.First();
                CodesysObjectManager.Revert(mothorDeviceMetaObjextWithChanges);
                ObjectCreator.PlugDevice(axisDeviceGuid, etherCatServoConnectionDto.Name, axisInfo);
            }
            else
            {
                // Without sub-device info the axis is left as created, and setup still continues
                // with its parameters.
                LogService.LogUser($"Device info is missing for the slave to {deviceName}. The slave may not be of the correct type or version.", LogLevel.Warning);
            }

            // Get guid to axis that has been created
            IMetaObject slaveObject = CodesysObjectManager.GetToModify(slaveGuid);
            // First throws if the drive still has no sub-object, so this step relies on the
            // add-axis command or an earlier run having created one.
            var axisGuid = slaveObject.SubObjectGuids.First();
            // Compares the drive's name, not the axis name, with the connection name.
            if (slaveObject.Name != etherCatServoConnectionDto.Name)
            {
                CodesysObjectManager.RenameObject(axisGuid, etherCatServoConnectionDto.Name);
            }

            // Commits the rename before the later steps, which address the axis by guid.
            CodesysObjectManager.Commit(slaveObject);

            // Only sub-device-level properties are applied to the axis. The last argument is 0
            // here, whereas the master setup passes the master level.
            SetParametersToDevice(axisGuid, etherCatServoConnectionDto.PropertyDtos.OfType<CoDeSysDevicePropertyDto>().Where(x => x.Level == Portal.Api.Contract.Level.SubDevice),
                0);
            SetServoScalingParameters(axisGuid, etherCatServoConnectionDto.PropertyDtos.OfType<ServoScalingPropertyDto>().Where(x => x.Level == Portal.Api.Contract.Level.SubDevice));
            using (var taskObject = CodesysObjectManager
                .EditObject<ITaskObject>(CoDeSysProjectConstants.EtherCatBusTaskName))
            {
                // The axis is bound to the same EtherCAT bus task as the master.
                TaskService.SetBusCycleTaskOnDevice(axisGuid, taskObject.MetaObject);
            }

            // Servo drives turn always-update off, the opposite of the BFI setup.
            SetAlwaysUpdateVariablesPropertyOnSubDevice(slaveGuid, AlwaysMappingMode.AlwaysDisabled);
        }

        /// <summary>
        /// Opens a modifiable copy only to inspect its sub-objects, then reverts it, leaving the
        /// project unchanged.
        /// </summary>
        private bool HasSubDevices(Guid deviceGuid)
        {
            var metaObject = CodesysObjectManager.GetToModify(deviceGuid);
            bool hasSubDevices = metaObject.SubObjectGuids.Any();
            CodesysObjectManager.Revert(metaObject);
            return hasSubDevices;
        }

        /// <summary>
        /// Applies scaling only when all six ids from 5000 to 5005 are present with values that
        /// parse as uint. If any is missing or invalid, for example 5003 absent or a value of -1,
        /// nothing is changed. The list is materialized so the six lookups do not re-run the source
        /// query.
        /// </summary>
        private void SetServoScalingParameters(Guid servoAxisGuid,
            IEnumerable<ServoScalingPropertyDto> servoScalingPropertyDtos)
        {
            servoScalingPropertyDtos = servoScalingPropertyDtos.ToList();
            if (
                !GetScalingProperty(servoScalingPropertyDtos, 5000, out uint positionFactor) ||
                !GetScalingProperty(servoScalingPropertyDtos, 5001, out uint positionDivisor) ||
                !GetScalingProperty(servoScalingPropertyDtos, 5002, out uint velocityFactor) ||
                !GetScalingProperty(servoScalingPropertyDtos, 5003, out uint velocityDivisor) ||
                !GetScalingProperty(servoScalingPropertyDtos, 5004, out uint accelerationFactor) ||
                !GetScalingProperty(servoScalingPropertyDtos, 5005, out uint accelerationDivisor))
            {
                return;
            }

            var metaObject = CodesysObjectManager.GetToModify(servoAxisGuid);

            StaticSoftMotionEditor.ChangeDriveScalingSettings(metaObject.Object as _3S.CoDeSys.DeviceObject.IDeviceObject,
                                                              positionFactor, positionDivisor,
                                                              velocityFactor, velocityDivisor,
                                                              accelerationFactor, accelerationDivisor, false);

            CodesysObjectManager.Commit(metaObject);
        }

        /// <summary>
        /// The first property with a matching id wins. When there is no match or the parse fails,
        /// it returns false with the value 0.
        /// </summary>
        private bool GetScalingProperty(IEnumerable<ServoScalingPropertyDto> servoScalingPropertyDtos, int parameterId, out uint parameterValue)
        {
            parameterValue = 0;
            var propertyDto = servoScalingPropertyDtos.FirstOrDefault(x => x.ParameterId == parameterId);
            return propertyDto != null ? uint.TryParse(propertyDto.Value, out parameterValue) : false;
        }

        private void SelectTreeNode(Guid nodeGuid)
        {
            // If the node is not in the structured view, nothing is selected and no error is
            // raised.
            var service = _3S.CoDeSys.Core.SystemInstances.ObjectMgr.GetStructuredView(CodesysProjectService.CurrentProject.Handle, Guid.Empty);
            var node = service.GetNode(nodeGuid);
            if (node != null)
                CodesysProjectService.CurrentProject.SelectSVNode(node, false);
        }
    }
}
