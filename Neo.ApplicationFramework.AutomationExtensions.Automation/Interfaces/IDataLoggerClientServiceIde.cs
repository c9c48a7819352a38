/*
 * Extends the root-component lookup with adding a data logger and adding or removing its log
 * items, which are addressed by logger name; item calls report success as a bool.
 */
using Neo.ApplicationFramework.Interfaces;

namespace Neo.ApplicationFramework.AutomationExtensions.Automation.Interfaces
{
    public interface IDataLoggerClientServiceIde : IClientServiceIde
    {
        IDataLogger AddDataLogger(string name, string triggerDataConnection, int logIntervall);
        bool AddLogItem(string dataLoggerName, string logItemName, string dataConnection);
        bool DeleteLogItem(string dataLoggerName, string logItemName);
    }
}
