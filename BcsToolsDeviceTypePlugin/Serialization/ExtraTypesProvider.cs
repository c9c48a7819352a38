/*
 * Supplies the BCSTools device and object types to the serializer as extra known types, in a new
 * array per call.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Serialization;

namespace TelriRa.BcsToolsDeviceTypePlugin.Serialization
{
    [Export(typeof(IExtraTypesProvider))]
    internal class ExtraTypesProvider : IExtraTypesProvider
    {
        public Type[] ExtraTypes => new[] {typeof(BcsToolsControllerDevice), typeof(BcsToolsControllerObject)};
    }
}
