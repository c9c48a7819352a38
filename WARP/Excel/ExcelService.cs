/*
 * Writes a sequence of objects to an Excel worksheet and reads one back into new objects, matching
 * columns to properties by reflection through ExcelColumnInfo entries. Column order is positional:
 * the first entry maps to column A, row 1 holds headings, and data starts at StartDataRow. Export
 * deletes any existing file first, then writes headings, rows and auto-fitted widths before
 * saving. Delete and save failures are shown through the message box service and reported as
 * false. Import is lazy and yields one factory-built object per row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Linq;

using Cinch;

using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace TelriRa.AutomationPortal.Excel
{
	[Export(typeof(IExcelService))]
	class ExcelService : IExcelService
	{
		/// <summary>
		/// Row 1 holds the headings, so both export and import treat row 2 as the first data row.
		/// </summary>
		const int StartDataRow = 2;

		readonly IMessageBoxService m_MessageBoxService;


		[ImportingConstructor]
		public ExcelService(IMessageBoxService mbs)
		{
			m_MessageBoxService = mbs;
		}


		public bool Export<T>(string filePath, string worksheetName, IEnumerable<T> items,
			IEnumerable<ExcelColumnInfo> propertyNames)
		{
			// A file that cannot be removed stops the export before any package is created, and
			// false is returned after the error has been shown.
			if (!DeleteExistingFileIfPresent(filePath))
			{
				return false;
			}
			var excelPackage = new ExcelPackage(new FileInfo(filePath));
			ExcelWorksheet excelWorksheet = null;


			try
			{
				// Materialised once because the columns are enumerated for the headings, again for
				// every data row, and once more for their count in FormatCells.
				var propStrings = propertyNames as ExcelColumnInfo[] ?? propertyNames.ToArray();

				excelWorksheet = excelPackage.Workbook.Worksheets.Add(worksheetName);

				WriteColumnHeadings(propStrings, excelWorksheet);
				WriteExporterData(items, propStrings, excelWorksheet);
				FormatCells(propStrings, excelWorksheet);

				try
				{
					excelPackage.SaveAs(new FileInfo(filePath));
					return true;
				}

				catch (InvalidOperationException)
				{
					// A failed save is reported to the user and turned into false rather than
					// thrown.
					m_MessageBoxService.ShowError(LanguageManager.GetValue(LanguageConstants.ErrorExportingSaveFileFailedBody) + Environment.NewLine + LanguageManager.GetValue(LanguageConstants.ErrorExportingSaveFileFailedBodyCont));
					return false;
				}
			}

			finally
			{
				if (excelPackage != null)
				{
					excelPackage.Dispose();
				}
			}
		}


		bool DeleteExistingFileIfPresent(string filePath)
		{
			try
			{
				if (File.Exists(filePath))
				{
					File.Delete(filePath);
				}

				// A missing file counts as success, so false comes only from a file that exists
				// and fails to delete.
				return true;
			}

			catch (IOException)
			{
				m_MessageBoxService.ShowError(LanguageManager.GetValue(LanguageConstants.WarpFileNameAlreadyExists));
			}
			catch (UnauthorizedAccessException)
			{
				m_MessageBoxService.ShowError(LanguageManager.GetValue(LanguageConstants.ErrorRenamingStreamFailedBody));
			}


			return false;
		}


		static void WriteColumnHeadings(IEnumerable<ExcelColumnInfo> columns, ExcelWorksheet excelWorksheet)
		{
			var i = 1;
			foreach (var excelColumnInfo in columns)
			{
				// Cells are 1-based: the third entry lands in column C of row 1.
				var excelRange = excelWorksheet.Cells[1, i++];
				excelRange.Value = excelColumnInfo.Name;

				FormattedColumnHeader(excelRange);
			}
		}


		static void WriteExporterData<T>(IEnumerable<T> items, IEnumerable<ExcelColumnInfo> columns,
			ExcelWorksheet excelWorksheet)
		{
			var j = StartDataRow;
			foreach (var item in items)
			{
				var i = 1;
				foreach (var excelColumnInfo in columns)
				{
					// A property absent from the item's runtime type, or a null value, writes an
					// empty string instead of failing, so the row keeps its column alignment.
					var prop = item.GetType().GetProperty(excelColumnInfo.PropertyName);
					var valueToExport = prop?.GetValue(item);
					excelWorksheet.Cells[j, i++].Value = valueToExport ?? string.Empty;
				}

				j++;
			}
		}


		static void FormatCells(ICollection<ExcelColumnInfo> columns, ExcelWorksheet excelWorksheet)
		{
			// Widths are fitted only for the exported columns, after all rows are written, so the
			// longest value counts.
			for (var i = 1; i <= columns.Count; i++)
			{
				excelWorksheet.Column(i).AutoFit();
			}
		}


		/// <summary>
		/// Because this is an iterator, nothing runs until enumeration starts. The file is opened
		/// and a missing worksheet throws on the first MoveNext, and the package is disposed when
		/// enumeration ends or the enumerator is disposed.
		/// </summary>
		public IEnumerable<T> Import<T>(string filePath, string worksheetName, IEnumerable<ExcelColumnInfo> columns,
			Func<T> factoryFunc)
		{
			using (var excelPackage = new ExcelPackage(new FileInfo(filePath)))
			{
				var excelWorksheet = excelPackage.Workbook.Worksheets[worksheetName];

				if (excelWorksheet == null)
				{
					throw new InvalidDataException(LanguageManager.GetValue(LanguageConstants.InvalidDataExportWorksheetMissing) + worksheetName
					                               + LanguageManager.GetValue(LanguageConstants.InvalidDataExportWorksheetMissingCont) + Environment.NewLine + LanguageManager.GetValue(LanguageConstants.InvalidDataExportWorksheetMissingCont2));
				}

				var arrColumns = columns as ExcelColumnInfo[] ?? columns.ToArray();

				var i = StartDataRow;
				// Reading stops at the first row whose column A is empty. With data in rows 2 to 4
				// and row 5 blank in column A, three objects are produced and any later rows are
				// ignored.
				while (excelWorksheet.Cells[i, 1].Value != null)
				{
					var impObj = factoryFunc();

					var j = 1;
					foreach (var column in arrColumns)
					{
						ImportCellToInstance(excelWorksheet, i, j++, impObj, column);
					}

					yield return impObj;

					i++;
				}
			}
		}


		static void ImportCellToInstance<T>(ExcelWorksheet excelWorksheet, int row, int column, T impObj, ExcelColumnInfo excelColumn)
		{
			var propertyInfo = impObj.GetType().GetProperty(excelColumn.PropertyName);
			// Columns whose property is missing or read-only are skipped, leaving whatever the
			// factory set.
			if (propertyInfo == null || !propertyInfo.CanWrite)
			{
				return;
			}

			var value = excelWorksheet.Cells[row, column].Value;
			// Empty cells also leave the factory value in place instead of converting null or an
			// empty string.
			if (value == null || value as string == string.Empty)
			{
				return;
			}

			try
			{
				// Any conversion or assignment failure is rethrown as InvalidDataException naming
				// the cell address and worksheet, with the original exception kept as the inner
				// exception.
				var cvtVal = Convert.ChangeType(value, propertyInfo.PropertyType);
				propertyInfo.SetValue(impObj, cvtVal);
			}

			catch (Exception ex)
			{
				throw new InvalidDataException(string.Concat(LanguageManager.GetValue(LanguageConstants.InvalidDataExportCellConvertError), excelWorksheet.Cells[row, column].Address, LanguageManager.GetValue(LanguageConstants.InvalidDataExportCellConvertErrorCont), excelWorksheet.Name, LanguageManager.GetValue(LanguageConstants.InvalidDataExportCellConvertErrorCont2)), ex);
			}
		}


		static void FormattedColumnHeader(ExcelRange excelElement)
		{
			// The solid pattern is set before the background colour, as EPPlus needs a pattern for
			// a fill colour to apply.
			excelElement.Style.Fill.PatternType = ExcelFillStyle.Solid;
			excelElement.Style.Font.Bold = true;
			excelElement.Style.Font.Color.SetColor(Color.White);
			excelElement.Style.Fill.BackgroundColor.SetColor(Color.DodgerBlue);
		}
	}
}
