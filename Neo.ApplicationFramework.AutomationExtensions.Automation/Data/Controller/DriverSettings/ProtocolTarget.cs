/*
 * Declares a serializable contract type that has no members.
 */
using System.Runtime.Serialization;

namespace Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Controller.DriverSettings
{
	[DataContract]
	public class ProtocolTarget
	{

	}
}
