/*
 * Declares generic Excel export and import of typed items on one worksheet, mapped by column
 * descriptions; export returns a bool and import takes a factory for new items.
 */
using System;
using System.Collections.Generic;
using OfficeOpenXml;

namespace TelriRa.AutomationPortal.Excel
{
    public interface IExcelService
    {
        bool Export<T>(string filePath, string worksheetName, IEnumerable<T> items, IEnumerable<ExcelColumnInfo> propertyNames);

        IEnumerable<T> Import<T>(string filePath, string worksheetName, IEnumerable<ExcelColumnInfo> columns, Func<T> factoryFunc);
    }
}
