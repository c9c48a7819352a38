/*
 * IO slot that turns a bit size into one pin per bit. Every BitSize assignment clears the pin list
 * and rebuilds it from the current Name and Parent.
 */
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.CoDeSysDeviceTypePlugin.Api;

namespace GenericDeviceTypePlugin
{
    internal class GenericCodesysSlotObject : IIOSlot
    {
        private readonly List<IIOPin> _pins = new List<IIOPin>();
        private int _size;
        private string _name;
        private SlotType _slotType;
        private IIONode _parent;
        private double _rawMin;
        private double _rawMax;

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        /// <summary>
        /// This is the live list, which is replaced by each resize.
        /// </summary>
        public IEnumerable<IIOPin> Pins => _pins;

        public SlotType SlotType
        {
            get => _slotType;
            set => _slotType = value;
        }

        public IIONode Parent
        {
            get => _parent;
            set => _parent = value;
        }

        public double RawMin
        {
            get => _rawMin;
            set => _rawMin = value;
        }

        public double RawMax
        {
            get => _rawMax;
            set => _rawMax = value;
        }

        public int BitSize
        {
            get  => _size;
            set
            {
                _size = value;
                Resize();
            }
        }

        /// <summary>
        /// The protocol name is ignored, and the same pins are returned for every protocol.
        /// </summary>
        public IEnumerable<IIOPin> GetPins(string protocolName) => Pins;

        private void Resize()
        {
            // Name and Parent must be set before BitSize, because Parent.Name is read for each
            // pin; a size of zero or less leaves no pins.
            _pins.Clear();

            int i;
            for (i = 0; i < BitSize; ++i)
            {
                // For example, Name "In", parent "Dev" and BitSize 2 give pins "In[0]" and "In[1]"
                // at "Dev.In[0]" and "Dev.In[1]". IsInput uses a case-sensitive match on "Input"
                // or "Status" in the slot name.
                _pins.Add(new IOPin(this)
                {
                    Name = $"{Name}[{i}]",
                    IOAddressPath = $"{Parent.Name}.{Name}[{i}]",
                    IsInput = Name.Contains("Input") || Name.Contains("Status"),
                });
            }
        }
    }
}
