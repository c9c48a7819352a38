/*
 * Represents an iX panel device in the portal project and marks it as needing a build whenever any
 * of its VNC, web server or resolution settings raises PropertyChanged. The constructor creates
 * the three settings objects and subscribes SettingsPropertyChanged to each of them. Each public
 * settings setter moves that subscription from the old object to the new one, so only the current
 * objects can set the build flag. FilePath, Platform and DeleteSubfolders live in the base
 * property store through GetValue and SetValue. The explicit interface members forward to these
 * properties or to base members, so every interface view shares one state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.IxDeviceTypePlugin.Api;
using TelriRa.IxDeviceTypePlugin.Api.Resolution;
using TelriRa.IxDeviceTypePlugin.Api.Texts;
using TelriRa.IxDeviceTypePlugin.Api.Vnc;
using TelriRa.IxDeviceTypePlugin.Api.WebServer;

namespace TelriRa.IxDeviceTypePlugin
{
    [Serializable]
    [FlagSupportsNeoDeviceExternalTools]
    public class IxPanelObject : DevicePortalObject, IIxBuildable, ISupportsRemoteControl, IHaveFilePaths, ISupportVnc, ISupportWebServer
    {
        private VncSettings m_VncSettings;
        private WebServerSettings m_WebServerSettings;
        private ResolutionSettings m_ResolutionSettings;

        public IxPanelObject()
        {
            IsIxTarget = true; // Exposed UL info for all IX target types..
            m_VncSettings = new VncSettings();
            m_WebServerSettings = new WebServerSettings();
            m_ResolutionSettings = new ResolutionSettings();
            // Starts as an empty string rather than null; it is a plain auto-property, not part of
            // the base property store.
            ProjectFileHash = string.Empty;
            ((NotifyPropertyChanged)VncSettings).PropertyChanged += SettingsPropertyChanged;
            ((NotifyPropertyChanged)WebServerSettings).PropertyChanged += SettingsPropertyChanged;
            ((NotifyPropertyChanged)ResolutionSettings).PropertyChanged += SettingsPropertyChanged;
        }

        #region DevicePortalObject

        /// <summary>
        /// DeleteBuildFiles and IxStringVariableProvider both join this onto the project path, so
        /// it is read as relative to the project folder.
        /// </summary>
        public string FilePath
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string ProjectFileHash { get; set; }

        #endregion

        public IxPlatformType Platform
        {
            get { return GetValue<IxPlatformType>(); }
            set { SetValue(value); }
        }

        public string GetGenerateWarningText()
        {
            return PluginTexts.GenerateDeviceMessageBoxConfirmMessage;
        }

        bool IIxBuildable.IsIxBuildRequired
        {
            get { return IsBuildRequired; }
            set { IsBuildRequired = value; }
        }

        IIxDevice IIxBuildable.Device => Device as IIxDevice;

        string IIxBuildable.FilePath
        {
            get { return FilePath; }
            set { FilePath = value; }
        }

        public ResolutionSettings ResolutionSettings
        {
            get { return m_ResolutionSettings; }
            // Unsubscribes from the outgoing object before storing the new one, so edits to a
            // replaced object no longer set the build flag; both the old and the new value must be
            // non-null NotifyPropertyChanged instances, because the casts are dereferenced.
            set
            {
                ((NotifyPropertyChanged)m_ResolutionSettings).PropertyChanged -= SettingsPropertyChanged;
                m_ResolutionSettings = value;
                ((NotifyPropertyChanged)m_ResolutionSettings).PropertyChanged += SettingsPropertyChanged;
            }
        }

        public IEnumerable<string> FilePaths
        {
            get
            {
                // Always a one-element sequence, even when FilePath is null or empty.
                return new[] { FilePath };
            }
        }

        [XmlIgnore]
        public bool DeleteSubfolders
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        void IBuildable.DeleteBuildFiles(string projectPath)
        {
            // Path.Combine returns FilePath alone if it is rooted; e.g. project path C:\Proj with
            // FilePath Panel1 gives C:\Proj\Panel1, which the base method removes only if it
            // exists.
            var fullyQualifiedPath = System.IO.Path.Combine(projectPath, FilePath);
            base.DeleteFolderIfExists(fullyQualifiedPath);
        }

        public VncSettings VncSettings
        {
            get { return m_VncSettings; }
            // Same subscription handover as ResolutionSettings.
            set
            {
                ((NotifyPropertyChanged)m_VncSettings).PropertyChanged -= SettingsPropertyChanged;
                m_VncSettings = value;
                ((NotifyPropertyChanged)m_VncSettings).PropertyChanged += SettingsPropertyChanged;
            }
        }

        public WebServerSettings WebServerSettings
        {
            get { return m_WebServerSettings; }
            // Same subscription handover as ResolutionSettings.
            set
            {
                ((NotifyPropertyChanged)m_WebServerSettings).PropertyChanged -= SettingsPropertyChanged;
                m_WebServerSettings = value;
                ((NotifyPropertyChanged)m_WebServerSettings).PropertyChanged += SettingsPropertyChanged;
            }
        }

        VncSettings ISupportVnc.VncSettings
        {
            get { return VncSettings; }
            set { VncSettings = value; }
        }

        /// <summary>
        /// Any change on any of the three settings objects goes through IIxBuildable to
        /// IsBuildRequired; this handler only sets the flag and never clears it.
        /// </summary>
        private void SettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ((IIxBuildable)this).IsIxBuildRequired = true;
        }

        bool IBuildable.IsBuilding
        {
            get
            {
                return base.IsBuilding;
            }
            set
            {
                base.IsBuilding = value;
            }
        }

        EthernetPort[] ISupportsRemoteControl.EthernetPorts
        {
            get { return base.EthernetPorts; }
        }
    }
}
