/*
 * Lists the plugin's five device, object and connection types for the portal's serialization
 * layer, and is published through MEF under IExtraTypesProvider.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.SoftControlDeviceTypePlugin.Api;

namespace TelriRa.SoftControlDeviceTypePlugin.Serialization
{
    [Export(typeof(IExtraTypesProvider))]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Instantiated through MEF.")]
    internal class ExtraTypesProvider : IExtraTypesProvider
    {
        /// <summary>
        ///     Gets the extra types.
        /// </summary>
        /// <value>The extra types.</value>
        public Type[] ExtraTypes
        {
            get
            {
                // A new array is built on every read, so a caller that changes the returned array
                // does not affect what later reads return.
                return new[]
                {
                    typeof(SoftControlDevice),
                    typeof(SoftMotionDevice),
                    typeof(SoftControlObject),
                    typeof(SoftControlEthernetConnectionObject),
                    typeof(SoftControlSerialConnectionObject)
                };
            }
        }
    }
}
