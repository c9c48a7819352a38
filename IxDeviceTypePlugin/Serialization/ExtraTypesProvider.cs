/*
 * Exports the plugin's device, panel, script action and object info types through MEF as an
 * IExtraTypesProvider, for the serialization code that imports it.
 */
namespace TelriRa.IxDeviceTypePlugin.Serialization {
	using System;
	using System.ComponentModel.Composition;
	using AutomationPortal.Api.Serialization;
	using Script;
	using Api;

	[Export(typeof(IExtraTypesProvider))]
	internal class ExtraTypesProvider : IExtraTypesProvider {

		public Type[] ExtraTypes {
			get {
				// A new array is built on each read, so a caller that changes it does not alter
				// later results.
				return new[] {
					// IxDevice
					typeof(IxDevice),
					typeof(IxPanelObject),

					// Script actions
					typeof(IxAddScreenScriptActionInfo),
					typeof(IxAddReferencesAssemblyScriptInfo),
					typeof(IxAddTagScriptActionInfo),
					typeof(IxAddAlarmItemScriptActionInfo),
					typeof(IxImportProjectItemScriptActionInfo),
					typeof(IxObjectInfo),
					typeof(ScreenObjectInfo),
				};
			}
		}
	}
}
