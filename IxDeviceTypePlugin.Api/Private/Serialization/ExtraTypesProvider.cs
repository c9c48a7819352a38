using System;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Serialization;
using System.ComponentModel.Composition;

namespace TelriRa.IxDeviceTypePlugin.Api.Private.Serialization
{
    /// <summary>
    /// Provides a array containing all extra types needed for serializing v2 plugins from Portal.
    /// </summary>
    [Export(typeof(IExtraTypesProvider))]
    internal class ExtraTypesProvider : IExtraTypesProvider
    {
        /// <summary>
        /// All types not reachable through interfaces
        /// </summary>
        public Type[] ExtraTypes
        {
            get
            {
                // A new array is built on each read, so callers cannot alter later results. List
                // here types the serializer cannot reach through interface members.
                return new Type[]
                           {
                               typeof (SolutionPortalObject)
                           };
            }
        }
    }
}
