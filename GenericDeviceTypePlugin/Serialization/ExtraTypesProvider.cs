/*
 * Exports, through MEF, the generic slave device and slave object types as extra types for the
 * host's serialization.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Serialization;

namespace GenericDeviceTypePlugin.Serialization
{
    [Export(typeof(IExtraTypesProvider))]
    internal class ExtraTypesProvider : IExtraTypesProvider
    {
        public Type[] ExtraTypes => new Type[]
        {
            typeof(GenericCodesysSlaveDevice),
            typeof(GenericCodesysSlaveObject)
        };
    }
}
