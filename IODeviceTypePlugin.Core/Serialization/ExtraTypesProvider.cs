/*
 * Supplies the six extra types that the serialization layer receives through a MEF export of
 * IExtraTypesProvider, covering the IO slot and IO device types, their objects and SlotType. A new
 * array is built on each read.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.AutomationPortal.Api.IOs;

namespace TelriRa.IODeviceTypePlugin.Serialization
{
    [Export(typeof(IExtraTypesProvider))]
    internal class ExtraTypesProvider : IExtraTypesProvider
    {

        public Type[] ExtraTypes => new[]
        {
            typeof(IOSlotDevice),
            typeof(IOSlotObject),
            typeof(IODevice),
            typeof(IODeviceBase),
            typeof(IOObject),
            typeof(SlotType)
        };
    }
}
