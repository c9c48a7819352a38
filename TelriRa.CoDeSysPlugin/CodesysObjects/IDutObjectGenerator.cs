/*
 * Contract for queuing struct member text under a type name, from raw text, slots, struct entries
 * or a BFI struct name, then generating the queued types into a folder and clearing the queue.
 */
using System.Collections.Generic;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using _3S.CoDeSys.Core.Objects;

namespace TelriRa.CoDeSysPlugin.CodesysObjects
{
    public interface IDutObjectGenerator
    {
        void AddDutContent(string name, string content);
        void AddDutContent(string name, IEnumerable<Slot> slots);
        void AddDutContent(string name, IEnumerable<SlotStructEntry> slotStructEntries);
        void AddBfiDutContent(string bfiDutName);
        void Generate(IPSNode portalFolder);
        void ResetCache();
    }
}
