/*
 * Portal object that holds a list of struct variable types, with Add keeping it free of null
 * entries and repeated types.
 */
using System.Collections.Generic;
using System.Linq;
using TelriRa.AutomationPortal.Api.Data;
using Portal.Api.Contract;

namespace TelriRa.AutomationPortal.Variables
{
	public class VariablesServicePortalObject : PortalObject
	{
		private readonly List<StructVariableType> _variableTypes;

		public VariablesServicePortalObject()
		{
			_variableTypes = new List<StructVariableType>();
		}

		public List<StructVariableType> VariableTypes
		{
			get { return _variableTypes; }
		}

		public void Add(StructVariableType variableType)
		{
			// Skips null and any entry whose Type matches one already held, so Add keeps at most
			// one entry per Type.
			if (variableType != null && !VariableTypes.Any(m => m.Type == variableType.Type))
				VariableTypes.Add(variableType);
		}
	}
}
