/*
 * Writes variable names into the I/O mappings of device data elements from a tree of slot struct
 * entries. ConfigureIoMapping picks the data element for each slot from a bit offset.
 * MapStructEntry names that element and maps its child entries onto the element's subelements
 * recursively. When the subelements run out, it returns how many entries fit, and the caller
 * continues with the rest on the next data element.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using _3S.CoDeSys.DeviceObject;
using TelriRa.CoDeSysPlugin.Contract.Connection;

namespace TelriRa.CoDeSysPlugin.Services
{
    [Export(typeof(IIoMappingService))]
    public class IoMappingService : IIoMappingService
    {
        public void ConfigureIoMapping(string prefix, IDataElement[] dataElements, IEnumerable<SlotStructEntry> structEntries, int offset = 0)
        {
            if (dataElements.Length == 0)
                return;

            var slotEntries = structEntries.ToArray();
            for (int i = 0; i < slotEntries.Length; i++)
            {
                var structEntry = slotEntries[i];
                // Every data element is taken to be as wide as the first; offset / bitSize selects
                // the starting element and offset % bitSize the bit position inside it.
                int bitSize = (int)dataElements[0].GetBitSize();
                int arrayIndex = i + offset / bitSize;
                int bits = MapStructEntry(prefix, structEntry, dataElements[arrayIndex], offset % bitSize, 0);
                // Example: 32-bit elements with four 8-bit subelements, offset 8 and five child
                // entries; the first call maps entries 0 to 2 onto subelements 1 to 3 and returns
                // 3, then this loop maps entries 3 and 4 onto subelements 1 and 2 of the next
                // element with offset (8 + 3) % 32 = 11.
                while (bits < structEntry.StructEntries.Count)
                {
                    bits += MapStructEntry(prefix, structEntry, dataElements[++arrayIndex], (offset + bits) % bitSize, bits);
                }
            }
        }

        private int MapStructEntry(string prefix, SlotStructEntry structEntry, IDataElement parameter, int offset, int entryOffset)
        {
            // A named entry also names each following element its children continue on.
            if (!string.IsNullOrEmpty(structEntry.Name))
            {
                AddVariableMapping(parameter.IoMapping.VariableMappings, $"{prefix}{structEntry.Name}");
            }

            var structEntries = structEntry.StructEntries.Skip(entryOffset).ToArray();
            for (int i = 0; i < structEntries.Length; i++)
            {
                int bitSize = (int)parameter.SubElements[0].GetBitSize();
                // Once the subelements are used up, returns the number of entries mapped so far.
                if (i + offset / bitSize >= parameter.SubElements.Count)
                {
                    return i;
                }

                // Nested entries always start at their first child, and their returned count is
                // not used.
                MapStructEntry(prefix, structEntries[i], parameter.SubElements[i + offset / bitSize], offset % bitSize, 0);
            }

            return structEntries.Length;
        }

        private void AddVariableMapping(IVariableMappingCollection variableMappingCollection, string variableName)
        {
            // Reuses the first existing mapping instead of adding a second one.
            if (variableMappingCollection.Count == 0)
            {
                variableMappingCollection.AddMapping(variableName, false);
                return;
            }

            variableMappingCollection[0].Variable = variableName;
        }
    }
}
