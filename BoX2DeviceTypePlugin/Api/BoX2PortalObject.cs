/*
 * Represents a BoX2 device in a project as a buildable target that tracks when it must be rebuilt.
 * The constructor subscribes OnSettingsChanged to the VNC, web server and resolution settings, and
 * each settings setter moves that subscription to the new instance, so any property change on the
 * current settings sets IsIxBuildRequired. IsBuildRequired and IsIxBuildRequired read and write
 * the same flag, and both raise the change under the IsBuildRequired name. IxFilePath holds the
 * build output location: it is reported as the file path, exposed as the IIxBuildable path, and
 * deleted relative to the project path. A drop is accepted only when the base check passes and
 * every valid solution part of the object supports headless mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.AutomationPortal.Api.Solutions;
using TelriRa.IxDeviceTypePlugin.Api;
using TelriRa.IxDeviceTypePlugin.Api.Resolution;
using TelriRa.IxDeviceTypePlugin.Api.Texts;
using TelriRa.IxDeviceTypePlugin.Api.Vnc;
using TelriRa.IxDeviceTypePlugin.Api.WebServer;
using Microsoft.Practices.ServiceLocation;


namespace TelriRa.BoX2DeviceTypePlugin.Api
{
    [Serializable]
    [FlagSupportsNeoDeviceExternalTools]
    public sealed class BoX2PortalObject : DevicePortalObject, IIxBuildable, ISupportsRemoteControl, IHaveFilePaths, ISupportVnc, ISupportWebServer
    {
        /// <summary>
        /// Single backing flag shared by IsBuildRequired and IsIxBuildRequired.
        /// </summary>
        private bool m_IsIxBuildRequired;
        private VncSettings m_VncSettings;
        private WebServerSettings m_WebServerSettings;
        private ResolutionSettings m_ResolutionSettings;
        private string m_SerialNumber;
        public BoX2PortalObject()
        {
            m_VncSettings = new VncSettings();
            m_VncSettings.PropertyChanged += OnSettingsChanged;
            // Starts as an empty string rather than null.
            ProjectFileHash = string.Empty;
            m_WebServerSettings = new WebServerSettings();
            m_WebServerSettings.PropertyChanged += OnSettingsChanged;
            m_ResolutionSettings = new ResolutionSettings();
            m_ResolutionSettings.PropertyChanged += OnSettingsChanged;

            IsIxTarget = true;
        }

        // XML Mapping
        public string IxFilePath
        {
            get { return GetValue(() => IxFilePath); }
            set { SetValue(value, () => IxFilePath); }
        }

        // IBuildable
        public override bool IsBuildRequired
        {
            get
            {
                return IsIxBuildRequired;
            }
            set
            {
                // The IsIxBuildRequired setter already raises this notification, so each set
                // through this property raises it twice.
                IsIxBuildRequired = value;
                FirePropertyChanged(() => IsBuildRequired);
            }
        }

        public string GetGenerateWarningText()
        {
            return PluginTexts.GenerateDeviceMessageBoxConfirmMessage;
        }

        public ResolutionSettings ResolutionSettings
        {
            get
            {
                return m_ResolutionSettings;
            }
            // Moves the handler from the old settings object to the new one, so only the current
            // instance can flag a rebuild. Swapping the object itself does not set the flag.
            set
            {
                m_ResolutionSettings.PropertyChanged -= OnSettingsChanged;
                m_ResolutionSettings = value;
                m_ResolutionSettings.PropertyChanged += OnSettingsChanged;

            }
        }
        // IIxBuildable
        public bool IsIxBuildRequired
        {
            get
            {
                return m_IsIxBuildRequired;
            }
            set
            {
                m_IsIxBuildRequired = value;
                // Raised under the IsBuildRequired name, so listeners see both flags change
                // through one notification.
                FirePropertyChanged(() => IsBuildRequired);
            }
        }

        IIxDevice IIxBuildable.Device
        {
            // The as cast yields null when the underlying Device does not implement IIxDevice.
            get { return Device as IIxDevice; }
        }

        string IIxBuildable.FilePath
        {
            get
            {
                return IxFilePath;
            }
            set
            {
                IxFilePath = value;
            }
        }

        public string ProjectFileHash
        {
            get;
            set;
        }


        void IBuildable.DeleteBuildFiles(string projectPath)
        {            
            // Joins the project path with IxFilePath; for example, Proj and Out give Proj\Out, and
            // that folder is removed if it exists.
            base.DeleteFolderIfExists(Path.Combine(projectPath, IxFilePath));
        }

        IEnumerable<string> IHaveFilePaths.FilePaths
        {
            get
            {
                // Reports only the build output path, as a one-element array even when IxFilePath
                // is null.
                return new[] { IxFilePath };
            }
        }

        [XmlIgnore]
        public bool DeleteSubfolders
        {
            get { return GetValue(() => DeleteSubfolders); }
            set { SetValue(value, () => DeleteSubfolders); }
        }

        /// <summary>
        /// Plain backing field with no notification, so changing the serial number does not mark a
        /// rebuild.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return m_SerialNumber;
            }
            set
            {
                m_SerialNumber = value;
            }
        }

        public VncSettings VncSettings
        {
            get
            {
                return m_VncSettings;
            }
            set
            {
                // Same handler swap as ResolutionSettings, so the old settings object stops
                // affecting this object.
                m_VncSettings.PropertyChanged -= OnSettingsChanged;
                m_VncSettings = value;
                m_VncSettings.PropertyChanged += OnSettingsChanged;
            }
        }

        public WebServerSettings WebServerSettings
        {
            get
            {
                return m_WebServerSettings;
            }
            set
            {
                m_WebServerSettings.PropertyChanged -= OnSettingsChanged;
                m_WebServerSettings = value;
                m_WebServerSettings.PropertyChanged += OnSettingsChanged;
            }
        }

        VncSettings ISupportVnc.VncSettings
        {
            get
            {
                return VncSettings;
            }
            set
            {
                // Goes through the public setter, so the interface path also moves the change
                // handler.
                VncSettings = value;
            }
        }

        /// <summary>
        /// Handle event raised when one of the ChildSettings members sends a property changed-event 
        /// </summary>
        /// <param name="sender">The send of the event</param>
        /// <param name="e">Arguments of the changed property</param>
        private void OnSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender and property name are ignored: any change on any of the three settings
            // objects sets the flag, which in turn raises the IsBuildRequired notification.
            IsIxBuildRequired = true;
        }


        public override bool IsValidDropTargetForObject(object obj)
        {
            // The base rule is checked first, so the service is only consulted when the base
            // accepts the object.
            var isValidDropTarget = base.IsValidDropTargetForObject(obj);
            if (!isValidDropTarget)
                return false;

            // The selector service is resolved from the global ServiceLocator on every call, not
            // cached.
            var allPartsAreHeadless = ServiceLocator.Current.GetInstance<ISolutionPartTargetSelectorService>().AllValidSolutionPartsSupportsHeadless(obj);
            return allPartsAreHeadless;
        }

        bool IBuildable.IsBuilding
        {
            // Forwards to the inherited build state so both views of IsBuilding stay in step.
            get { return base.IsBuilding; }
            set { base.IsBuilding = value; }
        }

        EthernetPort[] ISupportsRemoteControl.EthernetPorts
        {
            get
            {
                // Exposes the inherited ports unchanged for remote control.
                return base.EthernetPorts;
            }
        }
    }
}
