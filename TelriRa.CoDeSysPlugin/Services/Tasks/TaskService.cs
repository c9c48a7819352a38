using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.CoDeSysPlugin.Contract;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.CoDeSysPlugin.Services.Objects;
using _3S.CoDeSys;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.TaskConfig;

namespace TelriRa.CoDeSysPlugin.Services.Tasks
{
    /// <summary>
    /// Responsible for the configuration of the task configuration.
    /// </summary>
    [Export(typeof(ITaskService))]
    internal class TaskService : ITaskService
    {
        private static readonly Guid GuidTaskConfigObject = new Guid(@"{AE1DE277-A207-4a28-9EFB-456C06BD52F3}");
        private static readonly Guid GuidTaskObject = new Guid(@"{98A2708A-9B18-4f31-82ED-A1465B24FA2D}");
        private static readonly Guid GuidTaskObjectFactory = new Guid(@"{EBBE0F73-C9FF-42e3-9DF9-113EF094F267}");

        private readonly ILogService m_LogService;
        private readonly ICodesysObjectManager m_CodesysObjectManager;
        /// <summary>
        /// This queries the project on every read, so it reflects tasks added or deleted by
        /// ConfigureTasks earlier in the same session.
        /// </summary>
        private bool EtherCatTaskExists => m_CodesysObjectManager.ObjectExists<ITaskObject>(CoDeSysProjectConstants.EtherCatBusTaskName);

        [ImportingConstructor]
        public TaskService(ILogService logService, ICodesysObjectManager codesysObjectManager)
        {
            m_LogService = logService;
            m_CodesysObjectManager = codesysObjectManager;
        }

        /// <summary>
        /// Configures the task configuration to accommodate the device configuration.
        /// </summary>
        /// <remarks>
        /// Ensures the main task is in the project when there are Programmable IO or non-EtherCAT connections,
        /// and that the Serial, TCP/IP and EtherCAT bus tasks are in the project only if
        /// there are connections of that kind.
        /// </remarks>
        public void ConfigureTasks(List<ConnectionDto> connectionDtos)
        {
            // Any task named exactly "MainTask" is deleted on every call, before the connections
            // are looked at. If the main task constant has the same value, the task is re-created
            // below with default settings and holds only PLC_PRG until other POUs are added again.
            DeleteTask("MainTask");

            var anyEtherCatConnections = connectionDtos.Any(IsEtherCatConnection);
            var anyProgrammableIoConnections = connectionDtos.Any(connection => connection is ProgrammableIoConnectionDto);
            var anyModbusSerialConnections = connectionDtos.Any(connection => connection is ModbusSerialMasterBaseConnectionDto);
            var anyModbusTcpConnections = connectionDtos.Any(connection => connection is ModbusTcpMasterConnectionDto);

            // The Main task contains Programmable IO, all non-EtherCAT connections and the module application device POU.
            if (anyProgrammableIoConnections || connectionDtos.All(connection => !IsEtherCatConnection(connection)))
            {
                // AddTask leaves an existing task as it is, and AddPouToTask skips PLC_PRG if it
                // is already listed, so repeated calls add nothing twice.
                AddTask(CoDeSysProjectConstants.MainTaskName);
                AddPouToTask(CoDeSysProjectConstants.MainTaskName, "PLC_PRG");
            }
            else
            {
                DeleteTask(CoDeSysProjectConstants.MainTaskName);
            }

            // Each bus task is created when at least one connection of its kind exists and deleted
            // otherwise. The project then always matches the current connection list.
            ConfigureTask(anyModbusSerialConnections, CoDeSysProjectConstants.BusTaskRtuName);
            ConfigureTask(anyModbusTcpConnections, CoDeSysProjectConstants.BusTaskTcpName);
            ConfigureTask(anyEtherCatConnections, CoDeSysProjectConstants.EtherCatBusTaskName);
        }

        /// <summary>
        /// Adds the specified Io mapping program to the main task program list.
        /// </summary>
        /// <param name="ioMappingPouName">The name of the pou to add to the main task.</param>
        public void AddPouToMainTask(string ioMappingPouName)
        {
            // The target task follows the tasks now in the project, not any connection list.
            // Calling this before ConfigureTasks can pick the wrong task.
            AddPouToMainTask(ioMappingPouName, EtherCatTaskExists);
        }

        /// <summary>
        /// Adds the specified io mapping POU to the main task if there are no EtherCat connections,
        /// otherwise adds it to the EtherCat task.
        /// </summary>
        /// <param name="connectionDtos">The connections defined by the connections view.</param>
        /// <param name="ioMappingPouName">The name of the POU to add to the selected task.</param>
        public void AddPouToMainTask(List<ConnectionDto> connectionDtos, string ioMappingPouName)
        {
            // Here the target follows the given connections. If that task has not been created
            // yet, AddPouToTask only logs and returns.
            var anyEtherCatConnections = connectionDtos.Any(IsEtherCatConnection);

            AddPouToMainTask(ioMappingPouName, anyEtherCatConnections);
        }

        /// <summary>
        /// Adds the specified POU to the specified task.
        /// </summary>
        /// <param name="taskName">The task to add the POU to.</param>
        /// <param name="pouName">The name of the POU to add to the task.</param>
        public void AddPouToTask(string taskName, string pouName)
        {
            var taskObjectStub = m_CodesysObjectManager.GetMetaObject<ITaskObject>(taskName);
            // A missing task is reported at Information level only, and the POU is not added
            // anywhere else.
            if (taskObjectStub is null)
            {
                m_LogService.LogUser($"Could not add POU {pouName} to task {taskName} since the task does not exist.", LogLevel.Information);
                return;
            }

            using (var editObject = m_CodesysObjectManager.EditObject<ITaskObject>(taskName))
            {
                // Names are compared case-insensitively, so "plc_prg" counts as an existing
                // PLC_PRG. Only entries of type IPouObject are checked.
                if (editObject.Object.POUs
                    .OfType<IPouObject>()
                    .Any(x => string.Equals(x.Name, pouName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    return;
                }

                m_LogService.LogUser($"Adding POU {pouName} to task {taskName}.", LogLevel.Information);
                editObject.Object.POUs.Add(editObject.Object.CreatePOU(pouName));
            }
        }

        /// <summary>
        /// Removes the specified POU from the specified task.
        /// </summary>
        /// <param name="taskName">The task to remove the POU from.</param>
        /// <param name="pouName">The name of the POU to remove from the task.</param>
        public void RemovePouFromTask(string taskName, string pouName)
        {
            var taskObjectStub = m_CodesysObjectManager.GetMetaObject<ITaskObject>(taskName);
            if (taskObjectStub is null)
            {
                m_LogService.LogUser($"Could not remove POU {pouName} from task {taskName} since the task does not exist.", LogLevel.Information);
                return;
            }

            using (var editObject = m_CodesysObjectManager.EditObject<ITaskObject>(taskName))
            {
                // Only the first case-insensitive match is removed. When no match exists, the task
                // is left unchanged.
                var pou = editObject.Object.POUs
                    .OfType<IPouObject>()
                    .FirstOrDefault(x => string.Equals(x.Name, pouName, StringComparison.InvariantCultureIgnoreCase));
                if (pou != null)
                {
                    editObject.Object.POUs.Remove(pou);
                }
            }
        }

        /// <summary>
        /// Removes the specified POU from the MainTask or from
        /// the EtherCat task if the device has EtherCat devices.
        /// </summary>
        /// <param name="pouName">The name of the pou to remove from the task.</param>
        public void RemovePouFromMainTask(string pouName)
        {
            // As with adding, the task is chosen by whether the EtherCAT bus task exists in the
            // project right now.
            RemovePouFromTask(GetMainTaskName(EtherCatTaskExists), pouName);
        }

        /// <summary>
        /// Makes the specified task the bus cycle task of the specified fieldbus device.
        /// </summary>
        /// <param name="deviceGuid">The device whose bus cycle the task runs.</param>
        /// <param name="busTaskMetaObject">The task, or <see langword="null"/> when it does not exist.</param>
        public void SetBusCycleTaskOnDevice(Guid deviceGuid, IMetaObject busTaskMetaObject)
        {
            // With no task, the device keeps its current bus cycle task and a warning is logged.
            if (busTaskMetaObject is null)
            {
                m_LogService.LogUser($"Could not set the bus cycle task of device {deviceGuid} since the task does not exist.", LogLevel.Warning);
                return;
            }

            using (var editObject = m_CodesysObjectManager.EditObject<IDeviceObject2>(deviceGuid))
            {
                editObject.Object.DriverInfo.BusCycleTaskGuid = busTaskMetaObject.ObjectGuid;
            }
        }

        /// <summary>
        /// Adds the specified io mapping POU to the main task if there are no EtherCat connections,
        /// otherwise adds it to the EtherCat task.
        /// </summary>
        /// <param name="ioMappingPouName">The name of the POU to add to the selected task.</param>
        private void AddPouToMainTask(string ioMappingPouName, bool hasEtherCatConnections)
        {
            AddPouToTask(GetMainTaskName(hasEtherCatConnections), ioMappingPouName);
        }

        /// <summary>
        /// Adds a task of the given name.
        /// </summary>
        /// <param name="name">The name of the task.</param>
        /// <remarks>
        /// The task is assigned an interval of 200ms and is a <see cref="KindOfTask"/>.Cyclic.
        /// </remarks>
        private void AddTask(string name)
        {
            // An existing task keeps its own interval and kind; the 200ms cyclic settings apply
            // only to newly created tasks.
            var taskObjectExists = m_CodesysObjectManager.ObjectExists<ITaskObject>(name);
            if (taskObjectExists)
            {
                return;
            }

            m_LogService.LogUser($"Creating task: {name}.", LogLevel.Information);
            // The task is placed under the single task configuration of the active application.
            // That configuration is created first if it is missing.
            var taskConfigParent = CreateTaskConfiguration(SystemInstances.Engine.Projects.PrimaryProject);
            var taskObject = ComponentManager.Singleton.CreateInstance<ITaskObject>(GuidTaskObject);
            taskObject.Interval = "T#200ms";
            taskObject.KindOf = KindOfTask.Cyclic;
            // Index -1 is passed as the position. The GUID that AddObject returns is the one used
            // to notify the factory below.
            var newTaskObjectGuid = SystemInstances.ObjectMgr.AddObject(SystemInstances.Engine.Projects.PrimaryProject.Handle, taskConfigParent, Guid.NewGuid(), taskObject, name, -1);
            // The task factory is notified only after the object is part of the project.
            SystemInstances.ObjectMgr.ObjectFactoryManager.GetFactory(GuidTaskObjectFactory)
                .ObjectCreated(SystemInstances.Engine.Projects.PrimaryProject.Handle, newTaskObjectGuid);
        }

        /// <summary>
        /// Deletes the specified task.
        /// </summary>
        /// <param name="name">The name of the task to delete.</param>
        private void DeleteTask(string name)
        {
            m_CodesysObjectManager.DeleteObjectByName(name);
        }

        /// <summary>
        /// Creates a task configuration if one does not already exist and returns the task configuration
        /// object's GUID either way.
        /// </summary>
        /// <param name="project">The project to operate on.</param>
        /// <returns>The GUID of the task configuration.</returns>
        /// <remarks>
        /// Does not perform any other initialization of the task configuration.
        /// Note that a project does not contain more than one task configuration,
        /// so even if one exists then it is known that this one is the one to operate on.
        /// </remarks>
        private static Guid CreateTaskConfiguration(IProject project)
        {
            var taskConfigGuid = Guid.Empty;

            // Search for an existing task configuration.
            foreach (var objectGuid in SystemInstances.ObjectMgr.GetMetaObjectStub(project.Handle, project.ActiveApplication).SubObjectGuids)
            {
                // Only direct children of the active application are searched, and the first
                // object whose type implements ITaskConfigObject is used.
                if (typeof(ITaskConfigObject).IsAssignableFrom(SystemInstances.ObjectMgr.GetMetaObjectStub(project.Handle, objectGuid).ObjectType))
                {
                    taskConfigGuid = objectGuid;
                    break;
                }
            }

            // If no task configuration was found, create one.
            if (taskConfigGuid == Guid.Empty)
            {
                var taskConfig = ComponentManager.Singleton.CreateInstance<IObject>(GuidTaskConfigObject);
                // A new configuration is added directly under the active application with the name
                // "Task Configuration".
                taskConfigGuid = SystemInstances.ObjectMgr.AddObject(project.Handle, project.ActiveApplication, Guid.NewGuid(), taskConfig, "Task Configuration", -1);
            }

            return taskConfigGuid;
        }

        private static bool IsEtherCatConnection(ConnectionDto connectionDto)
        {
            // Only these three DTO types count as EtherCAT. Every other connection, including
            // Programmable IO, is treated as non-EtherCAT by ConfigureTasks and by the main-task
            // choice.
            return connectionDto is EtherCatBFIConnectionDto || connectionDto is EtherCatServoConnectionDto || connectionDto is EtherCatSlaveConnectionDto;
        }

        /// <summary>
        /// Returns the name of the main task.
        /// </summary>
        /// <param name="hasEtherCatConnections">Value indicating whether there are EtherCat devices in the machine descriptions.
        /// If <see langword="true"/>, the <see cref="CoDeSysProjectConstants.EtherCatBusTaskName"/> name is returned,
        /// otherwise <see cref="CoDeSysProjectConstants.MainTaskName"/> is returned.</param>
        /// <returns>The main task name.</returns>
        private static string GetMainTaskName(bool hasEtherCatConnections)
        {
            // When EtherCAT is present, the EtherCAT bus task takes the role of the main task for
            // io mapping POUs.
            if (!hasEtherCatConnections)
            {
                return CoDeSysProjectConstants.MainTaskName;
            }

            return CoDeSysProjectConstants.EtherCatBusTaskName;
        }

        private void ConfigureTask(bool anyConnections, string taskName)
        {
            if (anyConnections)
            {
                AddTask(taskName);
            }
            else
            {
                DeleteTask(taskName);
            }
        }
    }
}
