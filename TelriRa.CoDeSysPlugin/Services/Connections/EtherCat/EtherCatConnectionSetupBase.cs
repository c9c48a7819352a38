/*
 * Shared base for EtherCAT connection setups. It builds the single EtherCAT master that slaves
 * hang under and gives derived classes a reader for the SDO init-command list.
 * ConfigureMasterConnection merges the properties of all connections into one master description
 * and gets or creates the master. It then applies the master-level parameters and the slave
 * auto-restart flag, binds the EtherCAT bus task, and switches that task to an external event
 * trigger. Finally it returns the master guid for the slave setups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriRa.CoDeSysPlugin.CodesysObjects;
using TelriRa.CoDeSysPlugin.Contract;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.CoDeSysPlugin.Services.Connections;
using TelriRa.CoDeSysPlugin.Services.Objects;
using TelriRa.CoDeSysPlugin.Services.Tasks;
using TelriRa.CoDeSysPlugin.Variables;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.TaskConfig;

namespace TelriRa.CoDeSysPlugin.Services.Connections.EtherCat
{
    internal abstract class EtherCatConnectionSetupBase<T> : ConnectionSetupBase<T>
        where T : ConnectionDto
    {
        /// <summary>
        /// Shared with derived classes for creating devices, assigning tasks and configuring I/O
        /// mapping.
        /// </summary>
        protected readonly IObjectCreator ObjectCreator;
        protected readonly ITaskService TaskService;
        protected readonly IIoMappingService MappingService;
        private const long EtherCatAutomaticallyRestartSlavesParameterId = 805392384L;

        protected EtherCatConnectionSetupBase(ILogService logService, ICodesysObjectManager codesysObjectManager,
            IDutObjectGenerator dutObjectGenerator, IGlobalVariableService globalVariableService,
            ICodesysProjectService projectService, IObjectCreator objectCreator, ITaskService taskService,
            IIoMappingService mappingService) : base(logService, codesysObjectManager, projectService, dutObjectGenerator, globalVariableService)
        {
            ObjectCreator = objectCreator;
            TaskService = taskService;
            MappingService = mappingService;
        }

        /// <summary>
        /// Reads the count parameter as an int, treating empty or non-numeric text as 0. Returns
        /// the parameters found from id 1627394048 up to, but not including, that id plus the
        /// count. Missing ids are skipped, so the list can be shorter than the count. For example,
        /// a count of "2" looks at 1627394048 and 1627394049 only.
        /// </summary>
        protected IList<IParameter> GetEtherCatInitParameters(IParameterSet hostParameterSet,
            IParameter numberOfParametersParameter)
        {
            var nrEthercatSdoParameters = 0;

            if (!string.IsNullOrEmpty(numberOfParametersParameter.Value))
            {
                int.TryParse(numberOfParametersParameter.Value, out nrEthercatSdoParameters);
            }

            var parametersList = new List<IParameter>();
            const int firstSdoParameterId = 1627394048;
            for (var i = (long)firstSdoParameterId; i < nrEthercatSdoParameters + firstSdoParameterId; i++)
            {
                var parameter = hostParameterSet.GetParameter(i);
                if (parameter != null)
                {
                    parametersList.Add(parameter);
                }
            }

            return parametersList;
        }

        /// <summary>
        /// The connection list must not be empty, since the device infos come from the first
        /// connection. Properties of every connection are appended, duplicates included.
        /// </summary>
        protected override Guid ConfigureMasterConnection(List<T> connections)
        {
            var connection = new EtherCatMasterConnectionDto
            {
                Name = "EtherCAT",
                CoDeSysDeviceInfos = new List<Portal.Api.Contract.CoDeSysDeviceInfo>(connections[0].CoDeSysDeviceInfos)
            };

            foreach (var property in connections)
            {
                connection.PropertyDtos.AddRange(property.PropertyDtos);
            }
            return AddAndConfigureEtherCatMaster(connection);
        }

        private Guid AddAndConfigureEtherCatMaster(EtherCatMasterConnectionDto connectionDto)
        {
            // Add EtherCAT master if it does not exist in project, and map to physical COM port.
            var etherCatMasterGuid = ObjectCreator.GetOrCreate(CoDeSysProjectConstants.EtherCatMasterDeviceName,
                connectionDto.CoDeSysDeviceInfos.FirstOrDefault(c => c.Level == Portal.Api.Contract.Level.Master));
            // Only master-level EtherCAT properties apply to the master.
            var portProperties = connectionDto.PropertyDtos.OfType<CoDeSysDevicePropertyDto>().Where(x =>
                x.Level == Portal.Api.Contract.Level.Master && x.ProtocolType == Portal.Api.Contract.ProtocolType.EtherCat);

            SetParametersToDevice(etherCatMasterGuid, portProperties, (int)Portal.Api.Contract.Level.Master);

            var automaticallyReconnectSlaves = new CoDeSysDevicePropertyDto
            {
                ParameterId = EtherCatAutomaticallyRestartSlavesParameterId,
                Value = bool.TrueString
            };
            SetParametersToDevice(etherCatMasterGuid,
                new[] { automaticallyReconnectSlaves }, (int)Portal.Api.Contract.Level.Master);

            // The using block closes this edit before ConfigureEtherCatTask opens the same task
            // for modification.
            using (var taskObject = CodesysObjectManager
                .EditObject<ITaskObject>(CoDeSysProjectConstants.EtherCatBusTaskName))
            {
                TaskService.SetBusCycleTaskOnDevice(etherCatMasterGuid, taskObject.MetaObject);
            }
            ConfigureEtherCatTask();

            return etherCatMasterGuid;
        }

        private void ConfigureEtherCatTask()
        {
            var etherCatBusCycleMetaObject =
                CodesysObjectManager.GetToModify<ITaskObject>(CoDeSysProjectConstants.EtherCatBusTaskName);
            var taskObject = (ITaskObject)etherCatBusCycleMetaObject.Object;

            // Makes the bus task event-driven, triggered by the external event EVENT_ECM_DC.
            taskObject.KindOf = KindOfTask.External;
            taskObject.ExternalEvent = "EVENT_ECM_DC";
            
            CodesysObjectManager.Commit(etherCatBusCycleMetaObject);
        }
    }
}
