/*
 * Contract for attaching POUs to named tasks or to the main task and detaching them, for
 * configuring tasks from connection descriptions, and for setting a device's bus cycle task from a
 * task meta object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using _3S.CoDeSys.Core.Objects;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin.Services.Tasks
{
    public interface ITaskService
    {
        void AddPouToTask(string taskName, string pouName);

        void AddPouToMainTask(string ioMappingPouName);

        void AddPouToMainTask(List<ConnectionDto> connectionDtos, string ioMappingPouName);

        void ConfigureTasks(List<ConnectionDto> connectionDtos);

        void RemovePouFromTask(string taskName, string pouName);

        void RemovePouFromMainTask(string pouName);

        void SetBusCycleTaskOnDevice(Guid deviceGuid, IMetaObject busTaskMetaObject);
    }
}
