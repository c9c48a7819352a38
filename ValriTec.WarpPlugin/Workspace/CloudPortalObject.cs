/*
 * Serializable workspace root object that stands for a cloud connection. Almost all of its state
 * is read and written through GetValue and SetValue under a string key matching the property name.
 * The constructor gives each instance a fresh Guid Id, an empty issue collection and a black font
 * brush. Device and DeviceId are linked: while a Device is attached, its Id is reported and the
 * stored DeviceId cannot be written. Drop handling, the creation hooks and port add/remove do
 * nothing. The port list is always built from the single CloudPort. Device, FontBrush,
 * UserLoginDisplayName and Issues carry XmlIgnore, so XML serialization leaves them out.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using TelriRa.ValriTec.WarpPlugin.Device;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Issues;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Drawing;
using TelriRa.ValriTec.WarpPlugin.Dtos;
using System.Xml.Serialization;

namespace TelriRa.ValriTec.WarpPlugin.Workspace
{
    [Serializable]
    public sealed class CloudPortalObject : NotifyPropertyChanged, ICloudPortalObject
    {
        #region Constructors

        public CloudPortalObject()
        {
            Id = Guid.NewGuid();
            Issues = new ObservableCollection<IssueContext>();
            FontBrush = Brushes.Black;
        }

        #endregion Constructors

        /// <summary>
        /// Drops are never accepted; HandleDroppedSource and IsValidDropTargetForObject below
        /// likewise do nothing or refuse.
        /// </summary>
        public bool CanHandleDroppedSource(object source) => false;

        public void HandleDroppedSource(object source)
        {
        }

        public bool IsValidDropTargetForObject(object obj)
        {
            return false;
        }

        /// <summary>
        /// Creation is never vetoed.
        /// </summary>
        public bool OnCreating()
        {
            return true;
        }

        public void OnCreated()
        {
        }

        public void AttachToPortalObjects(Func<Guid, IPortalObject> portalObjectProvider)
        {
            
        }

        public CustomPort CloudPort
        {
            // Nothing in this class assigns CloudPort, so it reads as null until a caller sets it.
            get => GetValue<CustomPort>("CloudPort");
            set => SetValue(value, "CloudPort");
        }

        public string DeviceId
        {
            get
            {
                // The attached device's Id takes precedence. The stored value is only used while
                // Device is null, for instance after XML deserialization, since Device is not
                // serialized.
                if (Device != null)
                {
                    return Device.Id;
                }

                return GetValue<string>("DeviceId");
            }

            set
            {
                // While Device is set, writing DeviceId throws, so a stored value cannot
                // contradict the device's Id.
                if (Device != null)
                {
                    throw new ArgumentException("Device ID Cannot be set if Device is available");
                }

                SetValue(value, "DeviceId");
            }
        }

        public bool IsWorkspaceRootObject => true;

        public string Name
        {
            get => GetValue<string>("Name");
            set => SetValue(value, "Name");
        }

        public Guid Id
        {
            get => GetValue<Guid>("Id");
            set => SetValue(value, "Id");
        }

        [XmlIgnore]
        public CloudDevice Device
        {
            get => GetValue<CloudDevice>("Device");
            set
            {
                SetValue(value, "Device");
            }
        }

        /// <summary>
        /// Without a device the image URI is an empty string, not null.
        /// </summary>
        public string ImageUri => Device != null ? Device.AbsoluteImageUri : string.Empty;

        [XmlIgnore]
        IDevice IPortalObject.Device
        {
            get => Device;
            // The cast throws InvalidCastException for any non-null IDevice that is not a
            // CloudDevice; null passes through and clears Device.
            set => Device = (CloudDevice)value;
        }

        /// <summary>
        /// Get-only and never assigned here, so it always holds the enum's default value.
        /// </summary>
        public WorkspaceZIndexGroup ZIndexGroup { get; }

        /// <summary>
        /// Unlike IsLocked below, this is a plain auto-property and is not stored through SetValue.
        /// </summary>
        public bool IsPositionLocked { get; set; }

        bool IPortalObject.IsLocked
        {
            // Reachable only through IPortalObject; it is stored under the key "IsLocked".
            get => GetValue<bool>("IsLocked");
            set => SetValue<bool>(value, "IsLocked");
        }

        #region Cross Object Serialization

        /// <summary>
        /// Font-color used when object is serialized.
        /// </summary>
        [XmlIgnore]
        public Brush FontBrush
        {
            get => GetValue<Brush>("FontBrush");
            set => SetValue<Brush>(value, "FontBrush");
        }

        /// <summary>
        /// Is set to true if the devices current version is older than the 
        /// version available from the Cloud Backend.
        /// </summary>
        public bool NewerDeviceVersionExists { get; set; }

        /// <summary>
        /// Display Name for User currently used in Portal
        /// </summary>
        [XmlIgnore]
        public string UserLoginDisplayName
        {
            get => GetValue<string>("UserLoginDisplayName");
            set => SetValue(value, "UserLoginDisplayName");
        }

        /// <summary>
        /// Organization selected by user during login
        /// </summary>
        public OrganizationDto Organization
        {
            get => GetValue<OrganizationDto>("Organization");
            set => SetValue(value, "Organization");
        }

        #endregion Cross Object Serialization

        public void AddCommunicationPort(ICommunicationPort communicationPort)
        {

        }

        public void RemoveCommunicationPort(ICommunicationPort communicationPort)
        {

        }

        public IEnumerable<ICommunicationPort> CommunicationPorts
        {
            get
            {
                // A new one-element list is built on every read, and it holds CloudPort even when
                // that property is null.
                return new List<ICommunicationPort>
                {
                    CloudPort
                };
            }
        }

        /// <summary>
        /// Exposes the same CustomPort instance under the ICommunicationPort type the interface
        /// requires.
        /// </summary>
        ICommunicationPort ICloudServicePortalObject.CloudPort => CloudPort;

        [XmlIgnore]
        public ObservableCollection<IssueContext> Issues { get; private set; }
    }
}
