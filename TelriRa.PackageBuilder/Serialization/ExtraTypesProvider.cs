/*
 * Supplies MsiPackagePart and ExePackagePart as extra XML types, so PackagePart lists holding them
 * can be serialized.
 */
namespace TelriRa.PackageBuilder.Serialization {
	using System;
	using System.ComponentModel.Composition;
	
	using TelriRa.PackageBuilder.Package;

	[Export(typeof(IExtraTypesProvider))]
    internal class ExtraTypesProvider : IExtraTypesProvider {
		public Type[] ExtraTypes { get { return new[] { typeof(MsiPackagePart), typeof(ExePackagePart) }; } }
	}
}
