// Strongly typed access to the undo/redo descriptions (Resources/UndoRedoTexts/Localized.resx).
namespace TelriRa.AutomationPortal.Undo.Resources.UndoRedoTexts
{
    using System.Globalization;
    using System.Resources;

    internal static class Localized
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ?? (resourceManager = new ResourceManager("TelriRa.AutomationPortal.Undo.Resources.UndoRedoTexts.Localized", typeof(Localized).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string UndoAddDescription => ResourceManager.GetString("UndoAddDescription", Culture);

        public static string UndoDeleteDescription => ResourceManager.GetString("UndoDeleteDescription", Culture);

        public static string UndoVariableCreateDescription => ResourceManager.GetString("UndoVariableCreateDescription", Culture);

        public static string UndoVariableDeleteDescription => ResourceManager.GetString("UndoVariableDeleteDescription", Culture);
    }
}
