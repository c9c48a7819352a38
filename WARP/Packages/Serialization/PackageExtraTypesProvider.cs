/*
 * Exports, through MEF, a provider of extra types listing the MSI and EXE package-part types.
 */
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.PackageBuilder.Package;
using System;
using System.ComponentModel.Composition;

namespace TelriRa.AutomationPortal.Packages.Serialization
{
    [Export(typeof(IExtraTypesProvider))]
    internal class PackageExtraTypesProvider : IExtraTypesProvider
    {
        #region IExtraTypesProvider Members

        public Type[] ExtraTypes
        {
            // A new array is built on each get, so changes a caller makes to it never reach later
            // reads.
            get { return new Type[] { typeof(MsiPackagePart), typeof(ExePackagePart) }; }
        }

        #endregion
    }

}
