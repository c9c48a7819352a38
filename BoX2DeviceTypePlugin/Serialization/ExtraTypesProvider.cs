/*
 * Lists this plugin's own types for the serialization layer, so BoX2 devices, portal objects and
 * the config-file command can be handled when a project is saved or loaded.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.BoX2DeviceTypePlugin.Api;
using TelriRa.BoX2DeviceTypePlugin.Commands;

namespace TelriRa.BoX2DeviceTypePlugin.Serialization
{
    /// <summary>
    /// Provide extra types for serialisation in <see cref="BoX2DeviceTypePlugin"/>.
    /// </summary>
    [Export(typeof(IExtraTypesProvider))]
    internal class ExtraTypesProvider : IExtraTypesProvider
    {
        /// <summary>
        /// A new array is built on each read of the property.
        /// </summary>
        public Type?[] ExtraTypes => new[]
                                     {
                                         typeof(BoX2Device),
                                         typeof(BoX2PortalObject),
                                         typeof(BoX2GenerateConfigFileCommand)
                                     };
    }
}
