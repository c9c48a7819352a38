/*
 * Registers BFIDevice, BFIObject and BFIInitProperty as extra serialization types, and each read
 * of ExtraTypes builds a new array.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.CoDeSysDeviceTypePlugin.Api;

namespace BFIDeviceTypePlugin.Serialization
{
    [Export(typeof(IExtraTypesProvider))]
    internal class ExtraTypesProvider : IExtraTypesProvider
    {
        public Type[] ExtraTypes => new[] { typeof(BFIDevice), typeof(BFIObject), typeof(BFIInitProperty) };
    }
}
