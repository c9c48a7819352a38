/*
 * Collects member text for structure types (DUTs) under a type name, then writes each type into
 * the project as a TYPE ... STRUCT ... END_STRUCT END_TYPE declaration. The AddDutContent
 * overloads and AddBfiDutContent fill a dictionary keyed by type name, where each name holds a
 * list of distinct text fragments. Slot lists become one member line per slot, and a slot's own
 * struct definition is queued under that struct's name. Generate joins the non-empty fragments of
 * every queued name, then either creates a new DUT node under the given folder or replaces the
 * declaration text of an existing DUT with that name. The queue is not emptied by Generate, so it
 * persists until ResetCache clears it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using TelriRa.CoDeSysPlugin.Connection;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.CoDeSysPlugin.Services.Objects;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.VarDeclObject;

namespace TelriRa.CoDeSysPlugin.CodesysObjects
{
    /// <summary>
    /// Exported through MEF under the IDutObjectGenerator contract, so consumers get it by
    /// importing that interface.
    /// </summary>
    [Export(typeof(IDutObjectGenerator))]
    public class DutObjectGenerator : IDutObjectGenerator
    {
        private readonly ICodesysObjectManager m_CodesysObjectManager;
        private readonly IObjectCreator m_ObjectCreator;
        /// <summary>
        /// Maps each type name to its member-text fragments. AddDutContent skips a fragment equal
        /// to one already stored, so the same text added twice appears only once.
        /// </summary>
        private readonly Dictionary<string, List<string>> m_DutObjects;
        /// <summary>
        /// Member lines for the plain BFI struct: two WORD arrays with indices 0 to 3, which is
        /// four elements each.
        /// </summary>
        private const string BfiStructureVariablesToDut =
            "ControlData : ARRAY[0..3] OF WORD;\r\n" +
            "StatusData : ARRAY[0..3] OF WORD;\r\n";
        /// <summary>
        /// Member lines for the Modbus serial BFI struct. The leading CRLF, the tab padding and the
        /// trailing comments are copied as they are into the declaration text.
        /// </summary>
        private const string BfiModbusSerialStructureVariablesToDut =
            "\r\n" +
            "iStatusWord: INT:=0;\t\t\t\t\t\t\t\t\t\t// Bit status read continously from BFI.\r\n" +
            "iOutputFrequency: INT:=0;\t\t\t\t\t\t\t\t    // Output frequency to motor in Hz with sign and 1 decimals. 200=20.0 Hz. [-5000 to 5000].\r\n" +
            "iMotorCurrent: INT:=0;\t\t\t\t\t\t\t\t\t\t// Output motor current with one decimal, 200=20,0 A.\r\n" +
            "xWriteDigStatus:BOOL;\t\t\t\t\t\t\t\t\t\t// Trigg Write commando bits to BFI\r\n" +
            "iCommandWord:INT;\t\t\t\t\t\t\t\t\t\t\t// Command word to be written to BFI\r\n" +
            "xWriteFreqSetpoint:BOOL;\t\t\t\t\t\t\t\t    // Trigg Write a frequency setpoint to BFI.\r\n" +
            "iSetFrequency:INT;\t\t\t\t\t\t\t\t\t\t\t// Set frequency in Hz with sign and 1 decimals. 200=20.0 Hz. [-5000 to 5000].\r\n" +
            "iParameterNumberToWrite: INT;\t\t\t\t\t\t        // Parameter number to be written to BFI-E2/E3/P2/H2/H3. \r\n" +
            "iParameterValueToWrite: INT;\t\t\t\t\t\t\t    // Parameter value to be written to BFI-E2/E3/P2/H2/H3. \r\n" +
            "xWriteParameterNumberE2:BOOL;\t\t\t\t\t        \t// Trigg Parameter number to BFI-P2/H2/H3 to be read or written.\r\n" +
            "xWriteParameterNumberP2H2H3: BOOL;\t\t\t\t            // Trigg Parameter number to BFI-P2/H2/H3 to be read or written.\r\n" +
            "xWriteParameterValueE2: BOOL;\t\t\t\t        \t\t// Trigg Write a parametervalue to BFI-E2/E3.\t\r\n" +
            "xWriteParameterValueP2H2H3: BOOL;\t\t\t        \t\t// Trigg Write a parametervalue to BFI-P2/H2/H3.\t\r\n" +
            "xReadParameterE2: BOOL;\t\t\t\t\t\t        \t\t// Trigg Read a parametervalue from BFI-E2/E3.\r\n" +
            "xReadParameterP2H2H3: BOOL;\t\t\t\t\t        \t\t// Trigg Read a parametervalue from BFI-P2/H2/H3.\r\n" +
            "iParameterValueH2H3P2Read: INT;\t\t\t\t        \t\t// Parameter value read from BFI-P2/H2/H3.\r\n" +
            "iParameterValueE2Read: ARRAY [1..50] OF INT;\t            // Parameter value read from BFI-E2/E3.\r\n" +
            "xReadTypeOfBFI:BOOL;\t\t\t\t\t\t\t\t\t\t// Trigg Read type od BFI.\r\n" +
            "iTypeOfBFI:INT;\t\t\t\t\t\t\t\t\t\t\t\t// Type of BFI\r\n" +
            "iVersionOfBFI:INT;\t\t\t\t\t\t\t\t\t\t\t// Type of BFI;\r\n";

        /// <summary>
        /// MEF constructor injection supplies both services, which GenerateDut uses later. The
        /// queue starts empty.
        /// </summary>
        [ImportingConstructor]
        public DutObjectGenerator(ICodesysObjectManager codesysObjectManager, IObjectCreator objectCreator)
        {
            m_CodesysObjectManager = codesysObjectManager;
            m_ObjectCreator = objectCreator;
            m_DutObjects = new Dictionary<string, List<string>>();
        }

        public void AddDutContent(string name, string content)
        {
            // Creates the list the first time a name is used, so a name registered only with an
            // empty fragment is still generated, as an empty struct.
            if (!m_DutObjects.ContainsKey(name))
            {
                m_DutObjects.Add(name, new List<string>());
            }

            // Contains compares whole strings, so only exact duplicates are dropped. Fragments
            // that differ only in spacing or line endings are both kept.
            if (!m_DutObjects[name].Contains(content))
            {
                m_DutObjects[name].Add(content);
            }
        }

        /// <summary>
        /// Builds a single fragment with one line per slot, in slot order. For example, slot "In1"
        /// with StructName "TIn" gives "In1: TIn;". Slot "Raw" with no StructName and NumberOfPins
        /// 3 gives "Raw: ARRAY[0..3] OF WORD;", which holds four words because the upper bound is
        /// inclusive.
        /// </summary>
        public void AddDutContent(string name, IEnumerable<Slot> slots)
        {
            var content = string.Empty;
            foreach (var slot in slots)
            {
                if (!string.IsNullOrEmpty(slot.StructName))
                {
                    content = content + slot.Name + ": " + slot.StructName + ";\n";
                }
                else
                {
                    content += string.Format("{0}: ARRAY[0..{1}] OF WORD;\n", slot.Name, slot.NumberOfPins);
                }

                // A slot that names a struct and carries its definition also queues that struct's
                // entries under the struct name. A named struct without a definition only gets its
                // member line here.
                if (slot.StructDefinition != null && !string.IsNullOrEmpty(slot.StructName))
                {
                    AddDutContent(slot.StructName, slot.StructDefinition.StructEntries);
                }
            }

            // The whole slot list is stored as one fragment, so a second call with the same slots
            // produces identical text and is dropped as a duplicate.
            AddDutContent(name, content);
        }

        /// <summary>
        /// Flattens the entries, including nested entries at any depth, into tab-indented member
        /// lines and stores them as one fragment.
        /// </summary>
        public void AddDutContent(string name, IEnumerable<SlotStructEntry> slotStructEntries)
        {
            var stringBuilder = new StringBuilder();
            BuildStructContents(stringBuilder, slotStructEntries);

            AddDutContent(name, stringBuilder.ToString());
        }

        /// <summary>
        /// Picks fixed member text by comparing the name with the known BFI struct names. The
        /// all-BFIs name is registered with no members, and any other name is ignored.
        /// </summary>
        public void AddBfiDutContent(string bfiDutName)
        {
            if (bfiDutName == CoDeSysProjectConstants.BfiStructName)
            {
                AddDutContent(bfiDutName, BfiStructureVariablesToDut);
            }
            else if (bfiDutName == CoDeSysProjectConstants.BfiModbusSerialStructName)
            {
                AddDutContent(bfiDutName, BfiModbusSerialStructureVariablesToDut);
            }
            else if (bfiDutName == CoDeSysProjectConstants.AllBfisStructName)
            {
                // Registers the name so that Generate still emits the type. The empty fragment
                // itself is filtered out there.
                AddDutContent(bfiDutName, string.Empty);
            }
        }

        public void Generate(IPSNode portalFolder)
        {
            foreach (var keyValuePair in m_DutObjects)
            {
                // Empty fragments are removed before joining, so they add no blank lines. For
                // example, fragments "a;" and "b;" join to "a;" CRLF "b;".
                var structContent = string.Join("\r\n", keyValuePair.Value.Where(x => !string.IsNullOrEmpty(x)));
                // If no fragments remain, the body is one empty line between STRUCT and
                // END_STRUCT.
                var dutText = string.Format(
                    "TYPE {0} :\r\nSTRUCT\r\n{1}\r\nEND_STRUCT\r\nEND_TYPE",
                    keyValuePair.Key,
                    structContent);

                GenerateDut(portalFolder, keyValuePair.Key, dutText);
            }
        }

        /// <summary>
        /// Clears every queued name and fragment. Without this call, earlier additions are emitted
        /// again by the next Generate.
        /// </summary>
        public void ResetCache()
        {
            m_DutObjects.Clear();
        }

        /// <summary>
        /// Looks the DUT up by name, where Guid.Empty means no DUT exists. In that case a new
        /// struct is created and added under the folder with a fresh Guid. An existing DUT keeps
        /// its Guid, and only its declaration text is replaced.
        /// </summary>
        private void GenerateDut(IPSNode portalFolderNode, string name, string dutContent)
        {
            var guid = m_CodesysObjectManager.GetObjectGuid<_3S.CoDeSys.DUTObject.IDUTObject>(name);
            if (guid == Guid.Empty)
            {
                var dut = m_ObjectCreator.CreateDutStruct(dutContent);
                portalFolderNode.AddNode(Guid.NewGuid(), dut, name, -1);
            }
            else
            {
                // The using block disposes the edit object right after the text is set. The cast
                // throws InvalidCastException if the DUT's interface is not an ITextVarDeclObject.
                using (var editObject = m_CodesysObjectManager.EditObject<_3S.CoDeSys.DUTObject.IDUTObject>(guid))
                {
                    ((ITextVarDeclObject)editObject.Object.Interface).TextDocument.Text = dutContent;
                }
            }
        }

        /// <summary>
        /// Walks the entries depth-first, so an entry's own line comes before its children's lines.
        /// An entry with an empty name adds only its children, and a non-empty Comment is written
        /// as a "//" line above its member.
        /// </summary>
        private void BuildStructContents(StringBuilder stringBuilder, IEnumerable<SlotStructEntry> slotStructEntries)
        {
            foreach (var structEntry in slotStructEntries)
            {
                if (!string.IsNullOrEmpty(structEntry.Name))
                {
                    if (!string.IsNullOrEmpty(structEntry.Comment))
                    {
                        stringBuilder.AppendLine("\t// " + structEntry.Comment);
                    }

                    stringBuilder.AppendLine("\t" + structEntry.Name + ": " + structEntry.DataType + ";");
                }

                BuildStructContents(stringBuilder, structEntry.StructEntries);
            }
        }
    }
}
