/*
 * Describes a soft-control device in the portal that is both a CoDeSys and an Ix build target,
 * holding the two build file paths, variables, and VNC, web-server and resolution settings. Two
 * private flags track whether each build is pending. The combined IsBuildRequired reads either
 * flag and writes both. Edits inside any of the three settings objects reach OnSettingChanged
 * through event subscriptions, which the property setters keep pointed at the current instances,
 * and they mark only the Ix build as required.
 */
namespace TelriRa.SoftControlDeviceTypePlugin.Api
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq.Expressions;
    using System.Xml.Serialization;

    using AutomationPortal.Api;
    using AutomationPortal.Api.Builder;
    using AutomationPortal.Api.ComponentModel;
    using AutomationPortal.Api.Connection;
    using AutomationPortal.Api.Data;
    using CoDeSysDeviceTypePlugin.Api;
    using IxDeviceTypePlugin.Api;
    using IxDeviceTypePlugin.Api.Resolution;
    using IxDeviceTypePlugin.Api.Vnc;
    using IxDeviceTypePlugin.Api.WebServer;

    using Portal.Api.Contract;

    [Serializable]
    [FlagSupportsNeoDeviceExternalTools]
    public sealed class SoftControlObject
        : DevicePortalObject, IIxBuildable, IBuildable, ISupportsRemoteControl, ICoDeSysBuildable, IHaveFilePaths, IHasVariables, ISupportVnc, ISupportWebServer
    {
        /// <summary>
        /// These back IsCodesysBuildRequired and IsIxBuildRequired; their setters raise change
        /// notification for IsBuildRequired rather than for themselves.
        /// </summary>
        private bool m_IsCodesysBuildRequired;
        private bool m_IsIxBuildRequired;
        private VncSettings m_VncSettings;
        private WebServerSettings m_WebServerSettings;
        private ResolutionSettings m_ResolutionSettings;

        /// <summary>
        /// The settings objects are created before the handlers are attached, so the subscriptions
        /// belong to these instances; both target flags start true and the hash starts empty.
        /// </summary>
        public SoftControlObject()
        {
            Variables = new List<Variable>();
            this.m_VncSettings = new VncSettings();
            this.m_WebServerSettings = new WebServerSettings();
            this.m_ResolutionSettings = new ResolutionSettings();
            this.IsCoDeSysTarget = true;
            this.IsIxTarget = true;
            this.ProjectFileHash = string.Empty;
            // From construction on, a change inside any of the three settings marks the Ix build
            // as required.
            this.VncSettings.PropertyChanged += this.OnSettingChanged;
            this.WebServerSettings.PropertyChanged += this.OnSettingChanged;
            this.ResolutionSettings.PropertyChanged += this.OnSettingChanged;
        }

        /// <summary>
        /// The value lives in the base property store, keyed by the property expression, as with
        /// the other GetValue/SetValue properties here.
        /// </summary>
        public List<Variable> Variables { get => this.GetValue(() => this.Variables); set => this.SetValue(value, () => this.Variables); }

        public string IxFilePath { get => this.GetValue(() => this.IxFilePath); set => this.SetValue(value, () => this.IxFilePath); }

        public string CoDeSysFilePath
        {
            get => this.GetValue(() => this.CoDeSysFilePath);
            set => this.SetValue(value, () => this.CoDeSysFilePath);
        }

        /// <summary>
        /// True while either build is pending; for example, Ix false and CoDeSys true reads as
        /// true. Writing it sets both flags, so writing false clears both pending builds at once.
        /// </summary>
        public override bool IsBuildRequired
        {
            get => this.IsIxBuildRequired || this.IsCodesysBuildRequired;
            set
            {
                this.IsIxBuildRequired = value;
                this.IsCodesysBuildRequired = value;
                this.FirePropertyChanged(() => this.IsBuildRequired);
            }
        }

        public string GetGenerateWarningText()
        {
            return ApiTexts.GenerateCodesysDeviceMessageBoxConfirmMessage;
        }

        public bool IsCodesysBuildRequired
        {
            get
            {
                return this.m_IsCodesysBuildRequired;
            }

            set
            {
                this.m_IsCodesysBuildRequired = value;
                // It notifies IsBuildRequired because the combined value depends on this flag.
                this.FirePropertyChanged(() => this.IsBuildRequired);
            }
        }

        /// <summary>
        /// The as cast yields null when the device does not implement ICoDeSysDevice.
        /// </summary>
        ICoDeSysDevice ICoDeSysBuildable.Device => this.Device as ICoDeSysDevice;

        string ICoDeSysBuildable.FilePath => this.CoDeSysFilePath;

        public string ProjectFileHash { get; set; }

        public ResolutionSettings ResolutionSettings
        {
            get => this.m_ResolutionSettings;
            // The old instance is unhooked before the new one is hooked, so a replaced settings
            // object no longer marks builds. The new value must be non-null because the handler is
            // attached to it.
            set
            {
                this.m_ResolutionSettings.PropertyChanged -= this.OnSettingChanged;
                this.m_ResolutionSettings = value;
                this.m_ResolutionSettings.PropertyChanged += this.OnSettingChanged;
            }
        }

        public bool IsIxBuildRequired
        {
            get
            {
                return this.m_IsIxBuildRequired;
            }

            set
            {
                this.m_IsIxBuildRequired = value;
                this.FirePropertyChanged(() => this.IsBuildRequired);
            }
        }

        IIxDevice IIxBuildable.Device => this.Device as IIxDevice;

        string IIxBuildable.FilePath
        {
            get => this.IxFilePath;
            set => this.IxFilePath = value;
        }

        /// <summary>
        /// Each stored path is combined with the project path; if a stored path is absolute,
        /// Path.Combine returns it unchanged. CoDeSys output is removed before Ix output.
        /// </summary>
        void IBuildable.DeleteBuildFiles(string projectPath)
        {
            this.DeleteFolderIfExists(Path.Combine(projectPath, this.CoDeSysFilePath));
            this.DeleteFolderIfExists(Path.Combine(projectPath, this.IxFilePath));
        }

        IEnumerable<string> IHaveFilePaths.FilePaths
        {
            // The Ix path comes first, then the CoDeSys path; a path that was never set appears as
            // a null entry.
            get => new[] { this.IxFilePath, this.CoDeSysFilePath };
        }

        /// <summary>
        /// The property is excluded from XML serialization, so its value is not kept in the XML
        /// form of the object.
        /// </summary>
        [XmlIgnore]
        public bool DeleteSubfolders
        {
            get => this.GetValue(() => this.DeleteSubfolders);
            set => this.SetValue(value, () => this.DeleteSubfolders);
        }

        public VncSettings VncSettings
        {
            get => this.m_VncSettings;
            set
            {
                this.m_VncSettings.PropertyChanged -= this.OnSettingChanged;
                this.m_VncSettings = value;
                this.m_VncSettings.PropertyChanged += this.OnSettingChanged;
            }
        }

        public WebServerSettings WebServerSettings
        {
            get => this.m_WebServerSettings;
            set
            {
                this.m_WebServerSettings.PropertyChanged -= this.OnSettingChanged;
                this.m_WebServerSettings = value;
                this.m_WebServerSettings.PropertyChanged += this.OnSettingChanged;
            }
        }

        VncSettings ISupportVnc.VncSettings { get => this.VncSettings; set => this.VncSettings = value; }

        /// <summary>
        /// Only the Ix flag is set, so settings edits leave the CoDeSys flag as it was; the flag
        /// setter also notifies IsBuildRequired.
        /// </summary>
        private void OnSettingChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.IsIxBuildRequired = true;
        }

        EthernetPort[] ISupportsRemoteControl.EthernetPorts => this.EthernetPorts;

        bool IBuildable.IsBuilding { get => this.IsBuilding; set => this.IsBuilding = value; }
    }
}
