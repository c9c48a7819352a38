#region Using Directives

using TelriRa.AutomationPortal.Api.Data;
using TelriRa.Common.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Xml.Serialization;

#endregion

namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    /// <summary>
    /// Represents an Automation Solution. A Solution contains all the commands that are required to build
    /// source code for the device the Solution is connected to.
    /// </summary>
    /// <remarks>A portal object is used to manage changes to the object.</remarks>
    [Serializable]
    public class SolutionPortalObject : TelriRa.AutomationPortal.Api.Data.PortalObject
    {
        #region Constructors

        #region Public

        /// <summary>
        /// Initializes a new instance of the <see cref="SolutionPortalObject"/> class.
        /// </summary>
        public SolutionPortalObject()
        {
            SolutionParts = new ItemsChangeObservableCollection<SolutionPart>();

            // Replacing SolutionParts through the setter leaves the new collection without this
            // handler.
            SolutionParts.CollectionChanged += OnSolutionPartsCollectionChanged;
        }

        #endregion

        #endregion

        #region Properties

        #region Overriden Properties

        public override bool IsWorkspaceRootObject
        {
            get => false;
            // Assigned values are discarded, so the getter always returns false, also after
            // loading.
            set { }
        }

        #endregion

        #region Events

        /// <summary>
        /// Event handler for the CollectionChanged event of the solution parts.
        /// Fires the SolutionParts property changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSolutionPartsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            FirePropertyChanged(() => SolutionParts);
        }

        #endregion

        #region Public

        /// <summary>
        /// Gets or sets the solution's parts.
        /// </summary>
        public ItemsChangeObservableCollection<SolutionPart> SolutionParts
        {
            get => GetValue<ItemsChangeObservableCollection<SolutionPart>>();
            set => SetValue(value);
        }

        public string SolutionTypeName { get; set; }

        public string DeviceChecksum { get; set; }

        /// <summary>
        /// Builds a new list on each read: base properties first, then each part's in order; adding
        /// to it changes nothing stored.
        /// </summary>
        public override List<Property> Properties
        {
            get
            {
                var solutionProperties = new List<Property>();
                solutionProperties.AddRange(base.Properties);
                foreach (var solutionPart in SolutionParts)
                {
                    solutionProperties.AddRange(solutionPart.Properties);
                }
                return solutionProperties;

            }
        }

        protected override void OnDeviceUpdated()
        {
            base.OnDeviceUpdated();

            // Computed only while empty, so later device updates keep the first checksum until it
            // is cleared.
            if (string.IsNullOrEmpty(DeviceChecksum))
            {
                DeviceChecksum = GetMd5HashOfDeviceFile();
            }
        }

        private string GetMd5HashOfDeviceFile()
        {
            // Gives uppercase hex pairs joined by hyphens: 16 bytes, 47 characters; OpenRead
            // throws if the device file is missing.
            using (var md5 = MD5.Create())
            using (var stream = System.IO.File.OpenRead(Device.DeviceFilePath))
                return BitConverter.ToString(md5.ComputeHash(stream));
        }

        #endregion

        #endregion
    }
}
