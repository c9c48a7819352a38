/*
 * Exported through MEF as an IExtraTypesProvider that supplies CustomUiInfo as an extra type; each
 * read of ExtraTypes builds a new one-element array.
 */
#region Using Directives

using TelriRa.AutomationPortal.Api.Serialization;
using System;
using System.ComponentModel.Composition;

#endregion

namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    [Export(typeof(IExtraTypesProvider))]
    internal class ExtraTypesProvider : IExtraTypesProvider
    {
        #region Properties

        #region Public

        public Type[] ExtraTypes => new[] { typeof(CustomUiInfo) };

        #endregion

        #endregion
    }
}
