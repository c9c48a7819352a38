/*
 * Supplies the servo amplifier device and portal object types to serialization as extra known
 * types, building a new array on each read.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Serialization;

namespace TelriRa.ServoAmplifierDeviceTypePlugin.Serialization
{
    [Export(typeof(IExtraTypesProvider))]
    internal class ExtraTypesProvider : IExtraTypesProvider
    {
        public Type[] ExtraTypes => new[]
        {
            typeof(ServoAmplifierDevice),
            typeof(ServoAmplifierObject)
        };
    }
}
