using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Api.Naming
{
    /// <summary>
    /// Makes names of portal objects, drivers and sub-project folders unique among existing names (compared case-insensitively).
    /// </summary>
    public interface IUniqueNameCreator
    {
        /// <summary>The name itself when it is free; otherwise the name with the next free number suffix.</summary>
        string Create(string name, IEnumerable<string> existingNames);

        /// <summary>A free name for a copy of an object named <paramref name="name"/>; a device's name also follows the naming rules.</summary>
        string CreateCopy(string name, IEnumerable<string> existingNames, bool isDevice);

        /// <summary>The name with a number suffix (its own, or 1 when it has none) raised until the name is free: "Controller" gives "Controller1".</summary>
        string CreateWithNumberSuffix(string name, IEnumerable<string> existingNames);

        /// <summary>The name trimmed and without characters a file or folder name cannot hold; <paramref name="defaultName"/> when nothing is left.</summary>
        string ApplyNamingRules(string name, string defaultName);
    }
}
