/*
 * Describes an IO slot device type. Its slot type, pin count, struct name, valid parameter length
 * and raw value range are held in the inherited keyed store via GetValue and SetValue, while the
 * two lists are plain auto-properties.
 */
using System;
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using SlotType = TelriRa.AutomationPortal.Api.IOs.SlotType;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    /// <summary>
    /// Represents an IO slot device in the device type model.
    /// </summary>
    [Serializable]
    public class IOSlotDevice : IODeviceBase
    {
        public SlotType SlotType { get { return GetValue<SlotType>("SlotType"); } set { SetValue(value, "SlotType"); } }

        public int NumberOfPins { get { return GetValue<int>("NumberOfPins"); } set { SetValue(value, "NumberOfPins"); } }

        public string StructName { get { return GetValue<string>("StructName"); } set { SetValue(value, "StructName"); } }

        public int ValidParameterLength { get { return GetValue<int>("ValidParameterLength"); } set { SetValue(value, "ValidParameterLength"); } }

        public double RawMin { get { return GetValue<double>("RawMin"); } set { SetValue(value, "RawMin"); } }
        public double RawMax { get { return GetValue<double>("RawMax"); } set { SetValue(value, "RawMax"); } }

        /// <summary>
        /// Not set by the constructor, so it is null until a caller assigns it.
        /// </summary>
        public List<SlotStructDefinition> StructDefinitions { get; set; }

        public List<string> RecommendedPowerModulesBeforeSlot { get; set; }

        public IOSlotDevice()
        {
            // Only this list starts empty, so callers can add to it without a null check.
            RecommendedPowerModulesBeforeSlot = new List<string>();
        }
    }
}
