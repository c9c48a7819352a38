/*
 * Registers SolutionDevice as an extra serialization type through a MEF-exported provider.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Serialization;

namespace TelriRa.AutomationPortal.Api.Solutions.Serialization
{
    [Export(typeof(IExtraTypesProvider))]
    class ExtraTypesProvider : IExtraTypesProvider
    {
        /// <summary>
        /// Each read returns a new one-element array.
        /// </summary>
        public Type[] ExtraTypes { get { return new[] { typeof(SolutionDevice) }; } }
    }
}
