/*
 * Declares operations to create, list and delete alarm groups and their items, with items
 * addressed by group name.
 */
using System.Collections.Generic;
using Neo.ApplicationFramework.Interfaces;

namespace Neo.ApplicationFramework.AutomationExtensions.Automation.Interfaces
{
    public interface IAlarmServerClientServiceIde
    {
        IAlarmGroup AddAlarmGroup(string name);
        /// <summary>
        /// triggerValue is typed object and compareType is a string, so neither is checked against
        /// the data item at compile time.
        /// </summary>
        IAlarmItem AddAlarmItem(string groupName, string alarmItemName, string alarmText, string dataItemName, object triggerValue, string compareType);
        IEnumerable<IAlarmGroup> GetAlarmGroups();
        IEnumerable<IAlarmItem> GetAlarmItems(string groupName);
        bool DeleteAlarmGroup(string name);
        bool DeleteAlarmItem(string groupName, string itemName);
    }
}
