using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Variables
{
	/// <summary>
	/// Puts together the results of an import operation, and lists both import errors and warnings
	/// </summary>
	internal class ImportResults
	{
		#region Properties
		/// <summary>
		/// ConflictsCount counts rows that met an existing name. Such a row may also add to the
		/// renamed, overwritten, skipped-by-user or failed count.
		/// </summary>
		public int CreatedCount { get; set; }
		public int RenamedCount { get; set; }
		public int OverwrittenCount { get; set; }
		public int SkippedByUserCount { get; set; }
		public int ConflictsCount { get; set; }
		public int SkippedVariablesCount { get; set; }
		public int FailedCount { get; set; }
		public List<string> Errors
		{
			get { return _errors; }
		}
		private readonly List<string> _errors = new List<string>();
		#endregion
	}
}
