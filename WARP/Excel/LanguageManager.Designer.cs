// Strongly typed access to the Excel service texts (LanguageManager.resx); LanguageConstants are its keys.
namespace TelriRa.AutomationPortal.Excel
{
    using System.Globalization;
    using System.Resources;

    internal static class LanguageManager
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ?? (resourceManager = new ResourceManager("TelriRa.AutomationPortal.Excel.LanguageManager", typeof(LanguageManager).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string GetValue(string key) => ResourceManager.GetString(key, Culture);
    }

    /// <summary>The keys of LanguageManager.resx.</summary>
    internal static class LanguageConstants
    {
        public const string ErrorExportingSaveFileFailedBody = "ErrorExportingSaveFileFailedBody";

        public const string ErrorExportingSaveFileFailedBodyCont = "ErrorExportingSaveFileFailedBodyCont";

        public const string WarpFileNameAlreadyExists = "WarpFileNameAlreadyExists";

        public const string ErrorRenamingStreamFailedBody = "ErrorRenamingStreamFailedBody";

        public const string InvalidDataExportWorksheetMissing = "InvalidDataExportWorksheetMissing";

        public const string InvalidDataExportWorksheetMissingCont = "InvalidDataExportWorksheetMissingCont";

        public const string InvalidDataExportWorksheetMissingCont2 = "InvalidDataExportWorksheetMissingCont2";

        public const string InvalidDataExportCellConvertError = "InvalidDataExportCellConvertError";

        public const string InvalidDataExportCellConvertErrorCont = "InvalidDataExportCellConvertErrorCont";

        public const string InvalidDataExportCellConvertErrorCont2 = "InvalidDataExportCellConvertErrorCont2";
    }
}
