/*
 * Represents a controller device's portal object as a buildable CoDeSys target whose output lives
 * at one relative file path. Deleting build files removes the folder at that path under the
 * project directory. The same path is also exposed as a one-item list. The explicit interface
 * members pass the device and the building flag through to the base class's own members.
 */
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.BcsToolsDeviceTypePlugin.Texts;
using Portal.Api.Contract;
using System;
using System.Collections.Generic;
using System.IO;

namespace TelriRa.BcsToolsDeviceTypePlugin
{
    [Serializable]
    public class BcsToolsControllerObject : DevicePortalObject, IBcsToolsBuildable
    {
        public BcsToolsControllerObject()
        {
            Variables = new List<Variable>();
            IsCoDeSysTarget = true;
        }

        public string FilePath { get => GetValue<string>(); set => SetValue(value); }
        public List<Variable> Variables { get; private set; }
        public string ProjectTemplatePath { get; set; }

        public string GetGenerateWarningText()
        {
            return PluginTexts.GenerateWarning;
        }

        /// <summary>
        /// A null target name is rejected here, before the base class check runs.
        /// </summary>
        public override bool SupportsTarget(string targetName)
        {
            if (targetName == null)
            {
                return false;
            }
            return base.SupportsTarget(targetName);
        }

        void IBuildable.DeleteBuildFiles(string projectPath)
        {
            // FilePath is relative, so it is resolved against the project path that the caller
            // passes in.
            DeleteFolderIfExists(Path.Combine(projectPath, FilePath));
        }

        public IEnumerable<string> FilePaths => new[] { FilePath };

        [System.Xml.Serialization.XmlIgnore]
        public bool DeleteSubfolders { get => GetValue<bool>(); set => SetValue(value); }

        Device IBcsToolsBuildable.Device => Device;

        bool IBuildable.IsBuilding { get => IsBuilding; set => IsBuilding = value; }
    }
}
