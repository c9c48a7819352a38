/*
 * Describes a device type whose resolution, platform and two lists of device description files are
 * stored through the inherited GetValue/SetValue calls. The constructor gives both file lists
 * empty instances so the Files override can project RelativeDevDescFiles straight away. Only the
 * relative list joins the inherited file set, and only the absolute list is kept out of XML
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.IxDeviceTypePlugin.Api;
using Microsoft.Practices.ServiceLocation;

namespace TelriRa.BoX2DeviceTypePlugin.Api
{
    [Serializable]
    public class BoX2Device : ConnectableDevice, IIxDevice, IReferenceFiles
    {
        public BoX2Device()
        {
            // Starting with empty lists means Files can call Select on RelativeDevDescFiles right
            // after construction.
            AbsoluteDevDescFiles = new List<DevDescFile>();
            RelativeDevDescFiles = new List<DevDescFile>();
        }

        public string IxMinimumVersion { get; set; }

        public Size Resolution
        {
            get { return GetValue(() => Resolution); }
            set { SetValue(value, () => Resolution); }
        }

        public IxPlatformType Platform
        {
            get { return GetValue(() => Platform); }
            set { SetValue(value, () => Platform); }
        }        


        /// <summary>
        /// XmlSerializer skips this property, so a deserialized device keeps the empty list that
        /// the constructor created.
        /// </summary>
        [XmlIgnore]
        public List<DevDescFile> AbsoluteDevDescFiles
        {
            get { return GetValue(() => AbsoluteDevDescFiles); }
            set { SetValue(value, () => AbsoluteDevDescFiles); }
        }

        public List<DevDescFile> RelativeDevDescFiles
        {
            get { return GetValue(() => RelativeDevDescFiles); }
            set { SetValue(value, () => RelativeDevDescFiles); }
        }

        /// <summary>
        /// Appends the Path of each relative description file to the inherited files; for example,
        /// base files {a} and relative files with paths x and y give a, x, y. Absolute files are
        /// left out.
        /// </summary>
        public override IEnumerable<string> Files
        {
            get
            {
                return base.Files.Concat(RelativeDevDescFiles.Select(x => x.Path));
            }
        }

        public bool IsResolutionEditable
        {
            get
            {
                // Always false for this device type, whatever the Resolution value.
                return false;
            }
        }
    }
}
