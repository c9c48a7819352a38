/*
 * Exports VariablesServicePortalObject through MEF as an extra type for serialization, building a
 * new array on each read.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Serialization;

namespace TelriRa.AutomationPortal.Variables
{
	[Export(typeof(IExtraTypesProvider))]
	internal class ExtraTypesProvider : IExtraTypesProvider
	{
		public Type[] ExtraTypes
		{
			get { return new[] { typeof(VariablesServicePortalObject) }; }
		}
	}
}
