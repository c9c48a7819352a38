// The Huffman tables and trees that InflateUtil decodes with, after RFC 1951.
using System.Linq;

internal static class HuffmanTables
{
    /// <summary>The order in which the code-length code lengths are stored.</summary>
    internal static readonly int[] CodeLengthOrder = { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

    /// <summary>Base distance and extra bits of each distance code.</summary>
    internal static readonly int[] DistanceBase = { 1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193, 257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577 };
    internal static readonly int[] DistanceExtraBits = { 0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13 };

    /// <summary>The fixed literal/length and distance trees.</summary>
    internal static readonly HuffmanTree FixedTree = CreateTree(
        CreateCodes(Enumerable.Range(0, 288).Select(i => i < 144 ? 8 : i < 256 ? 9 : i < 280 ? 7 : 8).ToArray()),
        CreateCodes(Enumerable.Repeat(5, 30).ToArray()));

    /// <summary>Base length and extra bits of a length symbol (257..285).</summary>
    internal static void GetLengthBase(int symbol, out int baseLength, out int extraBits)
    {
        int n = symbol - 257;
        // Symbol 265: n = 8, extraBits = 1, base = ((4 + 0) << 1) + 3 = 11. Symbol 284: n = 27,
        // extraBits = 5, base = (7 << 5) + 3 = 227. Symbol 285 is 258 with no extra bits.
        extraBits = n < 8 || n == 28 ? 0 : n / 4 - 1;
        baseLength = n < 8 ? n + 3 : n == 28 ? 258 : ((4 + n % 4) << extraBits) + 3;
    }

    /// <summary>Entries with the given code lengths and their canonical codes.</summary>
    internal static CodeEntry[] CreateCodes(int[] lengths)
    {
        // Code holds the length only until AssignCodes puts the canonical code into Symbol.
        var codes = lengths.Select(length => new CodeEntry { Code = length }).ToArray();
        AssignCodes(codes);
        return codes;
    }

    /// <summary>Gives each entry (its length in Code) its canonical code (in Symbol).</summary>
    internal static void AssignCodes(CodeEntry[] codes)
    {
        int code = 0;
        // Codes of equal length are consecutive in index order, and the shift starts the next
        // length. For lengths {2,1,3,3}, index 1 gets 0, index 0 gets 10, and indexes 2 and 3 get
        // 110 and 111. Zero-length entries get no code.
        for (int length = 1; length <= 15; length++, code <<= 1)
        {
            for (int i = 0; i < codes.Length; i++)
            {
                if (codes[i].Code == length)
                {
                    codes[i].Symbol = code++;
                }
            }
        }
    }

    internal static HuffmanTree CreateTree(CodeEntry[] literals, CodeEntry[] distances) => new HuffmanTree { LiteralRoot = CreateDecodingTree(literals), DistanceRoot = CreateDecodingTree(distances) };

    /// <summary>The decoding tree of the entries: bit 0 goes left, 1 right; a leaf holds the entry's index.</summary>
    internal static HuffmanNode CreateDecodingTree(CodeEntry[] codes)
    {
        var root = new HuffmanNode();
        for (int i = 0; i < codes.Length; i++)
        {
            var node = root;
            // Starts at the code's most significant bit, which is the order its bits are read from
            // the stream.
            for (int bit = codes[i].Code - 1; bit >= 0; bit--)
            {
                bool one = (codes[i].Symbol >> bit & 1) != 0;
                var next = (one ? node.Right : node.Left) ?? new HuffmanNode();
                if (one) node.Right = next; else node.Left = next;
                node = next;
            }
            // A zero-length entry walks no bits and still points at the root; this check keeps the
            // root from becoming a leaf.
            if (codes[i].Code > 0)
            {
                node.IsLeaf = true;
                node.Value = (ushort)i;
            }
        }
        return root;
    }
}
