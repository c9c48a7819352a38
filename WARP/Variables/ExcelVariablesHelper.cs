/*
 * Holds the Excel settings for importing and exporting variables: a file-dialog filter, the sheet
 * name, the last imported file path and a fixed, ordered list of columns. Each column pairs a
 * header text from resources with the StandardVariable property it maps to. The column list is
 * static and shared, while the last-file path belongs to each instance.
 */
using System.IO;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Excel;
using TelriRa.AutomationPortal.Properties;
using Portal.Api.Contract;

namespace TelriRa.AutomationPortal.Variables
{
	/// <summary>
	/// Represents an Excel document with variables
	/// </summary>
	[Export]
	internal class ExcelVariablesHelper
	{
		/// <summary>
		/// Pairs of description and pattern split by "|", as WPF and WinForms file dialogs expect.
		/// </summary>
		public const string ExcelFilter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
		public const string VariablesWorksheetName = "Variables";
		public string VariablesImportLastFile { get; set; }

		public string VariablesImportLastFileName
		{
			// Empty when no path is set; otherwise only the file part, so "C:\Data\vars.xlsx"
			// gives "vars.xlsx".
			get { return (string.IsNullOrWhiteSpace(VariablesImportLastFile)) ? string.Empty : Path.GetFileName(VariablesImportLastFile); }
		}

		public string VariablesImportLastFolder
		{
			// Same guard as above; "C:\Data\vars.xlsx" gives "C:\Data".
			get { return (string.IsNullOrWhiteSpace(VariablesImportLastFile)) ? string.Empty : Path.GetDirectoryName(VariablesImportLastFile); }
		}

		/// <summary>
		/// The min/max saturation column is the only one built without a property name.
		/// </summary>
		private static readonly IEnumerable<ExcelColumnInfo> _excelHeaders = new List<ExcelColumnInfo>
			{
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_ParentNodeColumn, nameof(StandardVariable.ContextFullName)),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_AliasNameColumn, nameof(StandardVariable.Comment)),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_NameColumn, nameof(StandardVariable.Name)),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_DataTypeColumn, nameof(StandardVariable.Type)),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_ScalerColumn, nameof(StandardVariable.IsScalable)),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_InitialValueColumn, nameof(StandardVariable.InitialValue)),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_MaxValueColumn, nameof(StandardVariable.VariableMax)),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_MinValueColumn, nameof(StandardVariable.VariableMin)),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_OffsetColumn, nameof(StandardVariable.Offset)),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_GainEngColumn, nameof(StandardVariable.Gain)),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_MinMaxSaturationColumn),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_IoNameColumn, nameof(StandardVariable.IOAddress))
			};

		public static IEnumerable<ExcelColumnInfo> Columns
		{
			get { return _excelHeaders; }
		}
	}
}
