using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Variables
{
	/// <summary>
	/// Puts together the results of an import operation, and lists both import errors and warnings
	/// </summary>
	internal class ImportResults
	{
		#region Properties
		public int ImportCount { get; set; }
		public int OkayCount { get; set; }
		public int ConflictCount { get; set; }
		public int NewCount { get; set; }
		public int UnknownDataTypeCount { get; set; }
		public int FailedCount { get; set; }
		public int EmptyRowCount { get; set; }
		public List<string> WarningMessages
		{
			get { return _warningMessages; }
		}
		private readonly List<string> _warningMessages = new List<string>();
		#endregion
	}
}
