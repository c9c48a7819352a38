/*
 * Models one IO pin whose address path has the form %device.%slot.%pin, built from the parent
 * slot's parent name, the slot's name and the pin's own name. Name and IOAddressPath live in the
 * base class's store, keyed by property name through GetValue and SetValue. Setting Name or Parent
 * rebuilds the path, and reading the path rebuilds it first when the stored value is null or
 * whitespace.
 */
using System;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.IOs;
using System.Xml.Serialization;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    /// <summary>
    /// Represents an IO pin in the device type model.
    /// </summary>
    [Serializable]
    public class IOPin : NotifyPropertyChanged, IIOPin
    {
        private IIOSlot m_Parent;

        public IOPin()
        { }

        public IOPin(IIOSlot parent)
        {
            Parent = parent;
        }

        public string Name
        {
            get
            {
                return GetValue<string>("Name");
            }
            set
            {
                SetValue<string>(value, "Name");
                // Runs after SetValue because the rebuilt path reads this.Name.
                UpdateIOAddressPath();
            }
        }

        /// <summary>
        /// Left out of XML serialization; the getter can rebuild it from the names.
        /// </summary>
        [XmlIgnore]
        public string IOAddressPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(GetValue<string>("IOAddressPath")))
                {
                    UpdateIOAddressPath();
                }

                return GetValue<string>("IOAddressPath");
            }
            set
            {
                SetValue<string>(value, "IOAddressPath");
            }
        }

        public bool IsInput { get; set; }

        internal void UpdateIOAddressPath()
        {
            IIOSlot currSlot = Parent;
            // With no slot or no device above it the path is empty, so every later read of
            // IOAddressPath runs this method again.
            if ((currSlot) == (null) || (Parent.Parent) == (null))
            {
                IOAddressPath = string.Empty;
                return;
            }

            // E.g. device "Dev1", slot "S2" and pin "P3" give "%Dev1.%S2.%P3".
            IOAddressPath = string.Format("%{0}.%{1}.%{2}", Parent.Parent.Name, Parent.Name, this.Name);
        }

        internal void UpdateDependingPins() => UpdateIOAddressPath();

        protected IIOSlot Parent
        {
            get
            {
                return m_Parent;
            }
            set
            {
                m_Parent = value;

                UpdateIOAddressPath();
            }
        }

        /// <summary>
        /// Goes through the protected Parent so that assigning via IIOPin also rebuilds the path.
        /// </summary>
        IIOSlot IIOPin.Parent
        {
            get
            {
                return Parent;
            }
            set
            {
                Parent = value;
            }
        }
    }
}
