/*
 * Represents a CoDeSys controller in a project as a buildable object that carries a model file
 * path, a variable list and a build-required flag. IsBuildRequired is routed to
 * IsCodesysBuildRequired, so both names read and write the same private field. Deleting build
 * files removes the folder found by joining the project path with FilePath.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Texts;
using Portal.Api.Contract;
using System.Collections.Generic;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
    [System.Serializable]
    public class CoDeSysControllerObject : IOObject, ICoDeSysBuildable, IHasVariables, IHaveFilePaths
    {
        /// <summary>
        /// Delegates with subscribeToEvents set to false.
        /// </summary>
        protected CoDeSysControllerObject() : this(false) { }

        /// <summary>
        /// Creates a new instance of a CoDeSysController and initialize the default values.
        /// </summary>
        public CoDeSysControllerObject(bool subscribeToEvents) : base(subscribeToEvents)
        {
            Variables = new List<Variable>();
            IsCoDeSysTarget = true;
        }
        public string FilePath { get => GetValue<string>(); set => SetValue(value); }

        private bool m_IsCodesysBuildRequired;

        public List<Variable> Variables { get; private set; }

        /// <summary>
        /// Overridden so the build flag lives in m_IsCodesysBuildRequired instead of in the base
        /// class.
        /// </summary>
        public override bool IsBuildRequired
        {
            get => IsCodesysBuildRequired;
            set => IsCodesysBuildRequired = value;
        }

        void IBuildable.DeleteBuildFiles(string projectPath)
        {
            // FilePath is taken as relative to the project; a null FilePath makes Path.Combine
            // throw ArgumentNullException, and a rooted one is returned unchanged.
            var projectModelPath = Path.Combine(projectPath, FilePath);
            DeleteFolderIfExists(projectModelPath);
        }

        public string GetGenerateWarningText()
        {
            return PluginTexts.LocalizedString07;
        }

        public bool IsCodesysBuildRequired
        {
            get => m_IsCodesysBuildRequired;
            set
            {
                m_IsCodesysBuildRequired = value;
                // Notifies under IsBuildRequired, so listeners bound to that name see changes made
                // through either property.
                FirePropertyChanged(() => IsBuildRequired);
            }
        }

        /// <summary>
        /// The as cast yields null when the device does not implement ICoDeSysDevice.
        /// </summary>
        ICoDeSysDevice ICoDeSysBuildable.Device =>
            Device as ICoDeSysDevice;

        public IEnumerable<string> FilePaths => new[] { FilePath };

        [XmlIgnore]
        public bool DeleteSubfolders
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        protected override void VerifySlotOrder()
        {
            // Hack: The plugin can not verify the slot order as the build is made after validation.
        }

        bool IBuildable.IsBuilding
        {
            get => base.IsBuilding;
            set => base.IsBuilding = value;
        }
    }
}
