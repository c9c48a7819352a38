// Stands in for the obfuscator's string table of this plug-in (ResourceStringCache.GetResourceString(id)):
// the strings written from what their callers do with them.
using System.Collections.Generic;

/// <summary>
/// Maps numeric ids to the fixed strings used across the plug-in. Several ids share the same text,
/// so callers depend on the id, not on the text.
/// </summary>
internal static class ResourceStringCache
{
    /// <summary>
    /// The [key] = value initializer assigns through the indexer, so a repeated key silently
    /// replaces the earlier entry instead of throwing.
    /// </summary>
    private static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
    {
        // PluginService: the CODESYS process, connection messages and the progress category
        [16951] = "CODESYS",
        [16959] = "Could not connect to ",
        [16902] = ". Do you want to try again?",
        [16983] = "Connection",
        [16989] = "The connection to ",
        [19892] = " was given up.",
        [19867] = "Connection",
        [19873] = "Could not connect to ",
        [19884] = " yet; trying again.",
        [19843] = "CODESYS",
        [19851] = "PluginService.cs",
        [19748] = "SaveOpenProjectAsAsync",
        // CoDeSysPortalObjectCreatorProvider
        [17458] = "projectPaths",
        [17441] = "{0} '{1}' created with id {2}.",
        [17410] = "CoDeSysPortalObjectCreatorProvider.cs",
        [18322] = "CreateData",
        // The protocol and port names that select the DTO providers and the serial port number
        [19348] = "Modbus SL",
        [19443] = "Modbus TCP",
        [19359] = "COM1",
        [19330] = "RS485:1",
        [19337] = "RS485:2",
        [19340] = "RS485:3",
        // Script actions
        [20267] = "Add global variable",
        [20227] = "Add POU to task",
        [20246] = "Add object",
        // PluginTexts: the resource base name and its keys
        [19741] = "TelriRa.CoDeSysDeviceTypePlugin.Texts.PluginTexts",
        [19801] = "LocalizedString01",
        [19791] = "LocalizedString02",
        [19617] = "LocalizedString03",
        [19608] = "LocalizedString04",
        [19595] = "LocalizedString05",
        [19683] = "LocalizedString06",
        [19677] = "LocalizedString07",
        [19499] = "LocalizedString08",
        [19470] = "LocalizedString09",
        [19558] = "LocalizedString10",
        [20411] = "LocalizedString11",
        [20364] = "LocalizedString12",
        [20450] = "LocalizedString13",
        [20447] = "LocalizedString14",
        [20286] = "LocalizedString15",
    };

    /// <summary>
    /// An unknown id throws KeyNotFoundException. It never yields null, so every id passed in must
    /// have an entry.
    /// </summary>
    public static string GetResourceString(int id) => Strings[id];
}
