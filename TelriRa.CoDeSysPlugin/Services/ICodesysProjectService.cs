/*
 * Contract giving access to the open projects and the current one, to a project's application
 * node, to the portal folder and its named subfolders, and to deleting a node by Guid.
 */
using System;
using System.ComponentModel.Composition;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin.Services
{
    public interface ICodesysProjectService
    {
        IProjects Projects { get; }
        IProject CurrentProject { get; }

        IPSNode GetApplicationNode(IProject project);

        IPSNode GetPortalFolderNode();

        IPSNode GetPortalSubFolder(string folderName);

        void DeleteNode(Guid guid);
    }

}
