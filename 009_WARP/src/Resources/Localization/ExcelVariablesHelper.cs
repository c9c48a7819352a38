using System.IO;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Excel;

namespace TelriRa.AutomationPortal.Variables
{
	/// <summary>
	/// Represents an Excel document with variables
	/// </summary>
	[Export]
	internal class ExcelVariablesHelper
	{
		public const string ExcelFilter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
		public const string VariablesWorksheetName = "Variables";
		public string XlsxFilePath { get; set; }

		public string XlsxFileName
		{
			get { return (string.IsNullOrWhiteSpace(XlsxFilePath)) ? string.Empty : Path.GetFileName(XlsxFilePath); }
		}

		public string XlsxFileFolder
		{
			get { return (string.IsNullOrWhiteSpace(XlsxFilePath)) ? string.Empty : Path.GetDirectoryName(XlsxFilePath); }
		}

		private static readonly IEnumerable<ExcelColumnInfo> _excelHeaders = new List<ExcelColumnInfo>
			{
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_ParentNodeColumn, Resources.ExcelVariablesHelper_VariableInfo_ParentNodeExamples),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_AliasNameColumn),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_NameColumn),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_DataTypeColumn),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_ScalerColumn, Resources.ExcelVariablesHelper_VariableInfo_ScalerExamples),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_InitialValueColumn, Resources.ExcelVariablesHelper_VariableInfo_InitialValueExamples),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_MaxValueColumn, Resources.ExcelVariablesHelper_VariableInfo_MaxValueExamples),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_MinValueColumn, Resources.ExcelVariablesHelper_VariableInfo_MinValueExamples),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_OffsetColumn, Resources.ExcelVariablesHelper_VariableInfo_OffsetExamples),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_GainEngColumn, Resources.ExcelVariablesHelper_VariableInfo_GainEngExamples),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_MinMaxSaturationColumn),
					new ExcelColumnInfo(Resources.ExcelVariablesHelper_VariableInfo_IoNameColumn)
			};

		public static IEnumerable<ExcelColumnInfo> ExcelHeaders
		{
			get { return _excelHeaders; }
		}
	}
}
