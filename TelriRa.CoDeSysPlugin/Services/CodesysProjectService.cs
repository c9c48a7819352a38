/*
 * Locates and creates folders in the project tree of the primary project. GetApplicationNode finds
 * the first application object and returns its tree node. GetPortalFolderNode finds or adds a
 * folder named WARP directly under that node, and GetPortalSubFolder does the same for a named
 * folder inside WARP. DeleteNode removes a node by object guid, and every call looks its nodes up
 * again instead of keeping them.
 */
using System;
using System.ComponentModel.Composition;
using _3S.CoDeSys;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using log4net;
using System.Linq;

namespace TelriRa.CoDeSysPlugin.Services
{
    [Export(typeof(ICodesysProjectService))]
    internal class CodesysProjectService : ICodesysProjectService
    {
        private static readonly Guid GuidFolderObject = new Guid("{738BEA1E-99BB-4f04-90BB-A7A567E74E3A}"); // Folder object guid

        public IProjects Projects => SystemInstances.Engine.Projects;
        public IProject CurrentProject => Projects.PrimaryProject;

        public IPSNode GetApplicationNode(IProject project)
        {
            var metaGuid = Guid.Empty;
            // Takes the first object whose type implements IApplicationObject; when there is none,
            // metaGuid stays Guid.Empty and that is what gets searched for below.
            foreach (var guid in SystemInstances.ObjectMgr.GetAllObjects(project.Handle))
            {
                if (typeof(IApplicationObject).IsAssignableFrom(SystemInstances.ObjectMgr.GetMetaObjectStub(project.Handle, guid).ObjectType))
                {
                    metaGuid = guid;
                    break;
                }
            }

            // Project structure access needs IObjectManager8; an object manager without it ends in
            // an exception.
            var objMgr8 = SystemInstances.ObjectMgr as IObjectManager8;
            if (objMgr8 == null)
            {
                throw new Exception("Failed to get IObjectManager8 interface");
            }

            var prjStr = objMgr8.GetProjectStructure(project.Handle);
            if (prjStr == null)
            {
                throw new Exception("Failed to get IProjectStructure interface");
            }

            return prjStr.FindNode(metaGuid, true);
        }

        /// <summary>
        /// Gets the WARP folder node of the application, adding it when it is missing
        /// </summary>
        public IPSNode GetPortalFolderNode()
        {
            // Each call repeats the full object scan of GetApplicationNode.
            var appNode = GetApplicationNode(CurrentProject);

            foreach (var node in appNode.GetNodes())
            {
                // Only direct children are checked, and the name match is case-sensitive.
                if (node.IsFolder && node.GetName(false) == "WARP")
                    return node;
            }

            return AddFolderToNode(appNode, GuidFolderObject);
        }

        public IPSNode GetPortalSubFolder(string folderName)
        {
            var portalFolder = GetPortalFolderNode();

            // A null or empty name returns the WARP folder itself.
            if (string.IsNullOrEmpty(folderName))
                return portalFolder;

            foreach (var node in portalFolder.GetNodes())
            {
                if (node.IsFolder && node.GetName(false) == folderName)
                    return node;
            }

            // A missing subfolder is created under WARP with a new object guid and the requested
            // name.
            var folderObject = ComponentManager.Singleton.CreateInstance<IFolderObject>(GuidFolderObject);
            return portalFolder.AddNode(Guid.NewGuid(), folderObject, folderName, -1);
        }

        /// <summary>
        /// Method remove node from the project
        /// </summary>
        /// <param name="guid">object guid</param>
        public void DeleteNode(Guid guid)
        {
            // With an object manager that is not IObjectManager2 nothing is removed and no error
            // is raised.
            if (SystemInstances.ObjectMgr is IObjectManager2)
            {
                var prjStr1 = ((IObjectManager8) SystemInstances.ObjectMgr).GetProjectStructure(CurrentProject.Handle);
                IPSNode nodeToRemove = prjStr1.FindNode(guid, true);

                prjStr1.RemoveNodes(new[] {nodeToRemove});
            }
        }

        /// <summary>
        /// Always names the new folder WARP, whatever guid the folder object is created from.
        /// </summary>
        private static IPSNode AddFolderToNode(IPSNode node, Guid guidFolderObject)
        {
            var folderObject = ComponentManager.Singleton.CreateInstance<IFolderObject>(guidFolderObject);
            return node.AddNode(Guid.NewGuid(), folderObject, "WARP", -1);
        }
    }
}
