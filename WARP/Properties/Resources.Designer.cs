// Strongly typed access to Properties/Resources.resx (WARP's own texts).
namespace TelriRa.AutomationPortal.Properties
{
    using System.Globalization;
    using System.Resources;

    internal static class Resources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ?? (resourceManager = new ResourceManager("TelriRa.AutomationPortal.Properties.Resources", typeof(Resources).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string SystemServicesComponentId => ResourceManager.GetString("SystemServicesComponentId", Culture);

        public static string LogSource => ResourceManager.GetString("LogSource", Culture);

        public static string CANVAS_EDITING_UNDO_MOVE => ResourceManager.GetString("CANVAS_EDITING_UNDO_MOVE", Culture);

        public static string WindowTitleConnectionDialog => ResourceManager.GetString("WindowTitleConnectionDialog", Culture);

        public static string VariableRenameTitle => ResourceManager.GetString("VariableRenameTitle", Culture);

        public static string ExcelVariablesHelper_VariableInfo_ParentNodeColumn => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_ParentNodeColumn", Culture);

        public static string ExcelVariablesHelper_VariableInfo_ParentNodeExamples => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_ParentNodeExamples", Culture);

        public static string ExcelVariablesHelper_VariableInfo_AliasNameColumn => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_AliasNameColumn", Culture);

        public static string ExcelVariablesHelper_VariableInfo_NameColumn => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_NameColumn", Culture);

        public static string ExcelVariablesHelper_VariableInfo_DataTypeColumn => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_DataTypeColumn", Culture);

        public static string ExcelVariablesHelper_VariableInfo_ScalerColumn => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_ScalerColumn", Culture);

        public static string ExcelVariablesHelper_VariableInfo_ScalerExamples => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_ScalerExamples", Culture);

        public static string ExcelVariablesHelper_VariableInfo_InitialValueColumn => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_InitialValueColumn", Culture);

        public static string ExcelVariablesHelper_VariableInfo_InitialValueExamples => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_InitialValueExamples", Culture);

        public static string ExcelVariablesHelper_VariableInfo_MaxValueColumn => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_MaxValueColumn", Culture);

        public static string ExcelVariablesHelper_VariableInfo_MaxValueExamples => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_MaxValueExamples", Culture);

        public static string ExcelVariablesHelper_VariableInfo_MinValueColumn => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_MinValueColumn", Culture);

        public static string ExcelVariablesHelper_VariableInfo_MinValueExamples => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_MinValueExamples", Culture);

        public static string ExcelVariablesHelper_VariableInfo_OffsetColumn => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_OffsetColumn", Culture);

        public static string ExcelVariablesHelper_VariableInfo_OffsetExamples => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_OffsetExamples", Culture);

        public static string ExcelVariablesHelper_VariableInfo_GainEngColumn => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_GainEngColumn", Culture);

        public static string ExcelVariablesHelper_VariableInfo_GainEngExamples => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_GainEngExamples", Culture);

        public static string ExcelVariablesHelper_VariableInfo_MinMaxSaturationColumn => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_MinMaxSaturationColumn", Culture);

        public static string ExcelVariablesHelper_VariableInfo_IoNameColumn => ResourceManager.GetString("ExcelVariablesHelper_VariableInfo_IoNameColumn", Culture);

        public static string Download => ResourceManager.GetString("Download", Culture);

        public static string OpenInExternalBrowser => ResourceManager.GetString("OpenInExternalBrowser", Culture);

        public static string PackageDownloadStartedAsk => ResourceManager.GetString("PackageDownloadStartedAsk", Culture);

        public static string PackageDownloadStartedAskItem => ResourceManager.GetString("PackageDownloadStartedAskItem", Culture);

        public static string PackageDownloadStoreUnavailable => ResourceManager.GetString("PackageDownloadStoreUnavailable", Culture);

        public static string MessageBoxHeaderInformation => ResourceManager.GetString("MessageBoxHeaderInformation", Culture);

        public static string MessageBoxHeaderError => ResourceManager.GetString("MessageBoxHeaderError", Culture);

        public static string RenameDialogTextBuilder(string newName, string availableName) => string.Format(CultureInfo.CurrentCulture, ResourceManager.GetString("RenameDialogText", Culture), newName, availableName);

        /// <summary>The log texts of the workspace's added-item interceptor.</summary>
        public static class AddedItemInterceptor
        {
            public static string LogHookCategory => ResourceManager.GetString("AddedItemInterceptor_LogHookCategory", Culture);

            public static string LogHookMessage => ResourceManager.GetString("AddedItemInterceptor_LogHookMessage", Culture);

            public static string LogUnhookCategory => ResourceManager.GetString("AddedItemInterceptor_LogUnhookCategory", Culture);

            public static string LogUnhookMessage => ResourceManager.GetString("AddedItemInterceptor_LogUnhookMessage", Culture);
        }
    }
}
