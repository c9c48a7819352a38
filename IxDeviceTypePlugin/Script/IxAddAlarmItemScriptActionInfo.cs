/*
 * Records that an alarm item was added to a named alarm group, so the addition can be undone by
 * deleting that item again.
 */
namespace TelriRa.IxDeviceTypePlugin.Script {
	using System;
	using AutomationPortal.Api.Script;

	[Serializable]
	public class IxAddAlarmItemScriptActionInfo : ScriptActionInfo{
		
		public override string DisplayName {
            get => "Anybus.IXDevice.Script/AddAlarmItem";
		}

		public string AlarmName { get; set; }

		public string AlarmGroupName { get; set; }

		public override void Undo(IScriptObject scriptObject) {
			var ixScriptObject = scriptObject as IxScriptObject;
			{
				// A script object that is not an IxScriptObject, or null, makes Undo do nothing.
				if(ixScriptObject != null){
					ixScriptObject.DeleteAlarmItem(this.AlarmGroupName, this.AlarmName);
				}
			}
		}

		public override bool HasSameResult(IScriptActionInfo other) {
			var second = other as IxAddAlarmItemScriptActionInfo;
			// Matches only another add-alarm record whose group and alarm names are both equal,
			// compared case-sensitively.
			return second != null && this.AlarmName == second.AlarmName && this.AlarmGroupName == second.AlarmGroupName;
		}
	}
}
