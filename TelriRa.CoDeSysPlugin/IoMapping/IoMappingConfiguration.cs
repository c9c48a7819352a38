/*
 * Plain data model for I/O mappings: a configuration holds input and output mapping lists, each
 * mapping holds word mappings, and each word mapping holds bit mappings that carry a variable
 * name. The constructors create every collection, so none starts null.
 */
using System.Collections.Generic;

namespace TelriRa.CoDeSysPlugin.IoMapping
{

    internal class BitIoMapping
    {
        public string VariableName { get; set; }
    }

    internal class IoMapping
    {
        public IoMapping()
        {
            WordIoMappings = new List<WordIoMapping>();
        }

        public List<WordIoMapping> WordIoMappings { get; private set; }

        public string VariableName { get; set; }
    }

    internal class IoMappingConfiguration
    {
        public IoMappingConfiguration()
        {
            InputIoMappings = new List<IoMapping>();
            OutputIoMappings = new List<IoMapping>();
        }

        public List<IoMapping> InputIoMappings { get; private set; }

        public List<IoMapping> OutputIoMappings { get; private set; }
    }

    internal class WordIoMapping
    {
        public WordIoMapping()
        {
            // Sixteen entries, one per bit of a 16-bit word, are all created up front, so an index
            // from 0 to 15 never yields null.
            BitIoMappings = new BitIoMapping[16];
            for (int i = 0; i < 16; i++)
            {
                BitIoMappings[i] = new BitIoMapping();
            }
        }

        public BitIoMapping[] BitIoMappings { get; private set; }

        public string VariableName { get; set; }
    }
}
