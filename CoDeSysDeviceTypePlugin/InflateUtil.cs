/*
 * Decompresses a bit-packed stream of Huffman-coded blocks with LZ77-style back-references into a
 * target stream. Inflate pulls 4096-byte chunks from an InflateReader and writes them out until a
 * read returns zero. InflateReader reads each block header through BitReader, then serves bytes
 * from a stored block, a fixed-tree block or a dynamic-tree block. When the caller's buffer fills,
 * it pauses mid-block or mid-match and resumes on the next Read. Every byte produced also goes
 * into an OutputWindow, the circular history that back-references copy from.
 */
using System;
using System.IO;


internal sealed class InflateUtil
{
    /// <summary>
    /// Neither stream is closed or flushed here; the loop stops on the first zero-length read,
    /// which InflateReader returns only after the final block is exhausted.
    /// </summary>
    public static void Inflate(Stream source, Stream target)
    {
        byte[] buffer = new byte[4096];
        InflateReader stream = new InflateReader(source);
        int num;
        while ((num = stream.Read(buffer, 0, buffer.Length)) > 0)
        {
            target.Write(buffer, 0, num);
        }
    }

    public sealed class InflateReader
    {
        private const int StoredBlock = 1;
        private const int FixedBlock = 9;
        private const int DynamicBlock = 14;
        /// <summary>
        /// Stored-block lengths are read as 16 bits and XORed with this value before use.
        /// </summary>
        private const int StoredLengthMask = 0x3D0C;
        private const int EndOfBlock = 256;
        private const int MaxLengthSymbol = 285;

        private BitReader bitReader;
        private HuffmanTree huffmanTree;
        private bool deflateLast;
        private int deflateLen;
        private long deflatePosition;
        private long endOfInflatedData;
        private bool end;
        /// <summary>
        /// Bytes of the current back-reference still owed to the caller; a match can span several
        /// Read calls, and CopyFromWindow resumes it from this and copyDistance.
        /// </summary>
        private int copyLength;
        /// <summary>
        /// For Huffman blocks, true once the end-of-block symbol has been decoded; the next
        /// ReadBlockData then returns 0, which makes Read fetch a new header.
        /// </summary>
        private bool blockEnded;
        private OutputWindow outputWindow = new OutputWindow(0x8001);
        /// <summary>
        /// Negative means "no block open", so Read must parse a header before decoding.
        /// </summary>
        private int blockType = -1;
        private int copyDistance = -1;

        public InflateReader(Stream input)
        {
            bitReader = new BitReader(input);
        }

        /// <summary>
        /// Fills up to count bytes across as many blocks as needed. A block that yields 0 bytes is
        /// finished, so blockType is reset and the next header is read. Returns fewer than count
        /// only after the last block; once end is set, every later call returns 0.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || end)
            {
                return 0;
            }
            int total = 0;
            while (total < count)
            {
                while (blockType < 0 && !end)
                {
                    // ReadHeader returns false only when the previous header carried the
                    // last-block flag.
                    end = !ReadHeader();
                }
                if (end)
                {
                    break;
                }
                int read = ReadBlockData(buffer, offset + total, count - total);
                if (read > 0)
                {
                    total += read;
                }
                else
                {
                    blockType = -1;
                }
            }
            return total;
        }

        /// <summary>
        /// Header layout: one last-block bit, then a 4-bit type. For a stored block, the remaining
        /// bits of the current byte are dropped before the 16-bit length is read, so the payload
        /// can be copied byte-wise.
        /// </summary>
        private bool ReadHeader()
        {
            if (deflateLast)
            {
                return false;
            }
            deflatePosition = bitReader.position;
            deflateLast = bitReader.ReadBits(1) > 0;
            blockType = bitReader.ReadBits(4);
            if (blockType == StoredBlock)
            {
                bitReader.AlignToByte();
                deflateLen = bitReader.ReadBits(16) ^ StoredLengthMask;
                huffmanTree = null;
                blockEnded = true;
            }
            else if (blockType == FixedBlock)
            {
                deflateLen = 0;
                huffmanTree = HuffmanTables.FixedTree;
                blockEnded = false;
            }
            else if (blockType == DynamicBlock)
            {
                CodeEntry[] literalCodes;
                CodeEntry[] distanceCodes;
                ReadDynamicCodes(bitReader, out literalCodes, out distanceCodes);
                deflateLen = 0;
                huffmanTree = HuffmanTables.CreateTree(literalCodes, distanceCodes);
                blockEnded = false;
            }
            endOfInflatedData = bitReader.position;
            return true;
        }

        /// <summary>
        /// Returns the number of bytes written at offset. A stored block copies straight from the
        /// stream. A Huffman block first finishes any pending match, then decodes symbols until
        /// count is used up or end-of-block is seen. Symbols below 256 are literal bytes, and 257
        /// to 285 start a length/distance copy.
        /// </summary>
        private int ReadBlockData(byte[] buffer, int offset, int count)
        {
            int start = offset;
            if (blockType == StoredBlock)
            {
                if (deflateLen > 0)
                {
                    int num = Math.Min(count, deflateLen);
                    bitReader.ReadBytes(buffer, offset, num);
                    outputWindow.WriteBytes(buffer, offset, num);
                    deflateLen -= num;
                    count -= num;
                    offset += num;
                }
            }
            else if (!blockEnded)
            {
                if (copyLength > 0)
                {
                    CopyFromWindow(buffer, ref offset, ref count);
                }
                while (count > 0)
                {
                    int symbol = DecodeSymbol(bitReader, huffmanTree.LiteralRoot);
                    blockEnded = symbol == EndOfBlock;
                    if (blockEnded)
                    {
                        break;
                    }
                    if (symbol < EndOfBlock)
                    {
                        buffer[offset++] = (byte)symbol;
                        outputWindow.WriteByte((byte)symbol);
                        count--;
                    }
                    else if (symbol <= MaxLengthSymbol)
                    {
                        int length = DecodeLength(bitReader, symbol);
                        int distance = DecodeDistance(bitReader, huffmanTree.DistanceRoot);
                        // The distance is checked only against the window capacity, the
                        // constructor argument of OutputWindow.
                        if (distance < 1 || distance > outputWindow.size)
                        {
                            throw new InvalidDataException("Invalid distance in compressed data.");
                        }
                        copyDistance = distance;
                        copyLength = length;
                        CopyFromWindow(buffer, ref offset, ref count);
                    }
                }
            }
            endOfInflatedData = bitReader.position;
            return offset - start;
        }

        /// <summary>
        /// Copies min(copyLength, count) bytes. When the match is longer than its distance, the
        /// source overlaps bytes being produced, so only distance bytes are fetched and then
        /// repeated. Example: distance 2, length 5, history ending "ab" gives chunk "ab", written
        /// as ab, ab, a, for "ababa".
        /// </summary>
        private void CopyFromWindow(byte[] buffer, ref int offset, ref int count)
        {
            int length = Math.Min(copyLength, count);
            byte[] chunk = outputWindow.ReadBack(copyDistance, Math.Min(length, copyDistance));
            count -= length;
            copyLength -= length;
            while (length > chunk.Length)
            {
                Array.Copy(chunk, 0, buffer, offset, chunk.Length);
                offset += chunk.Length;
                length -= chunk.Length;
                outputWindow.WriteBytes(chunk, 0, chunk.Length);
            }
            Array.Copy(chunk, 0, buffer, offset, length);
            offset += length;
            outputWindow.WriteBytes(chunk, 0, length);
        }

        /// <summary>
        /// Returns true if count bytes were consumed (or count was not positive), false if the data
        /// ended first.
        /// </summary>
        public bool Skip(int count)
        {
            byte[] buffer = new byte[1024];
            int read;
            while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
            {
                count -= read;
            }
            return count <= 0;
        }

        public void Drain()
        {
            byte[] buffer = new byte[1024];
            while (Read(buffer, 0, 1024) > 0)
            {
            }
        }

        /// <summary>
        /// Walks from the root: a 1 bit goes Right, a 0 bit goes Left, until a leaf gives the
        /// symbol.
        /// </summary>
        private static int DecodeSymbol(BitReader reader, HuffmanNode node)
        {
            while (node != null && !node.IsLeaf)
            {
                node = reader.ReadBits(1) > 0 ? node.Right : node.Left;
            }
            return node.Value;
        }

        /// <summary>
        /// The symbol's base length plus the number held in its extra bits, which are read right
        /// after the symbol.
        /// </summary>
        private static int DecodeLength(BitReader reader, int symbol)
        {
            int baseLength;
            int extraBits;
            HuffmanTables.GetLengthBase(symbol, out baseLength, out extraBits);
            if (extraBits > 0)
            {
                return baseLength + reader.ReadBits(extraBits);
            }
            return baseLength;
        }

        private static int DecodeDistance(BitReader reader, HuffmanNode root)
        {
            int code = DecodeSymbol(reader, root);
            int baseDistance = HuffmanTables.DistanceBase[code];
            int extraBits = HuffmanTables.DistanceExtraBits[code];
            if (extraBits > 0)
            {
                return baseDistance + reader.ReadBits(extraBits);
            }
            return baseDistance;
        }

        /// <summary>
        /// Reads the dynamic header. A 5-bit count plus 257 gives the literal/length count, a 5-bit
        /// count plus 1 the distance count, and a 4-bit count plus 4 the code-length-code count.
        /// Those 3-bit lengths arrive in CodeLengthOrder's permuted slots; unsent slots stay 0.
        /// Both tables' lengths are then decoded as one run and split, with each length stored in
        /// an entry's Code before AssignCodes.
        /// </summary>
        private void ReadDynamicCodes(BitReader reader, out CodeEntry[] literalCodes, out CodeEntry[] distanceCodes)
        {
            int literalCount = reader.ReadBits(5) + 257;
            int distanceCount = reader.ReadBits(5) + 1;
            int codeLengthCount = reader.ReadBits(4) + 4;
            int[] order = HuffmanTables.CodeLengthOrder;
            int[] codeLengths = new int[19];
            for (int i = 0; i < codeLengthCount; i++)
            {
                codeLengths[order[i]] = reader.ReadBits(3);
            }
            HuffmanNode codeLengthTree = HuffmanTables.CreateDecodingTree(HuffmanTables.CreateCodes(codeLengths));
            int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);
            literalCodes = new CodeEntry[literalCount];
            for (int i = 0; i < literalCount; i++)
            {
                literalCodes[i].Code = lengths[i];
            }
            HuffmanTables.AssignCodes(literalCodes);
            distanceCodes = new CodeEntry[distanceCount];
            for (int i = 0; i < distanceCount; i++)
            {
                distanceCodes[i].Code = lengths[i + literalCount];
            }
            HuffmanTables.AssignCodes(distanceCodes);
        }

        /// <summary>
        /// Symbols 0 to 15 are literal lengths. Symbol 16 repeats the previous length 3 to 6 times
        /// (2 extra bits plus 3). 17 skips 3 to 10 zeros (3 bits plus 3), and 18 skips 11 to 138 (7
        /// bits plus 11). Skipping works because new int arrays start zeroed. Example: 16 with
        /// extra bits 2 copies the previous length into the next five slots.
        /// </summary>
        private static int[] ReadCodeLengths(BitReader reader, HuffmanNode codeLengthTree, int count)
        {
            int[] lengths = new int[count];
            int index = 0;
            while (index < count)
            {
                int symbol = DecodeSymbol(reader, codeLengthTree);
                if (symbol < 16)
                {
                    lengths[index] = symbol;
                }
                else if (symbol == 16)
                {
                    int repeat = reader.ReadBits(2) + 3;
                    if (index == 0 || index + repeat > count)
                    {
                        throw new InvalidDataException("Invalid code length repeat in compressed data.");
                    }
                    for (int j = 0; j < repeat; j++)
                    {
                        lengths[index + j] = lengths[index - 1];
                    }
                    // The loop's index++ supplies the last step of the repeat.
                    index += repeat - 1;
                }
                else if (symbol == 17)
                {
                    int repeat = reader.ReadBits(3) + 3;
                    index += repeat - 1;
                }
                else if (symbol == 18)
                {
                    int repeat = reader.ReadBits(7) + 11;
                    index += repeat - 1;
                }
                index++;
            }
            return lengths;
        }
    }

    /// <summary>
    /// Buffers input bits least-significant first. After each ReadBits, fewer than 8 unread bits
    /// remain buffered, so AlignToByte drops at most a partial byte. position counts bits consumed.
    /// </summary>
    private sealed class BitReader
    {
        private uint bitBuffer;
        private int bitOffset;
        private int bitCount;
        private Stream stream;
        internal long position;

        internal BitReader(Stream input)
        {
            stream = input;
        }

        internal int ReadBits(int count)
        {
            position += count;
            // Bits still needed beyond those buffered; each pass appends one input byte above the
            // buffered bits.
            int needed = count - (bitCount - bitOffset);
            while (needed > 0)
            {
                // At end of stream ReadByte gives -1, and the checked cast to uint throws
                // OverflowException.
                bitBuffer = bitBuffer | (checked((uint)stream.ReadByte()) << bitCount);
                bitCount += 8;
                needed -= 8;
            }
            int result = (int)(bitBuffer >> bitOffset) & ((1 << count) - 1);
            bitOffset += count;
            if (bitCount == bitOffset)
            {
                bitCount = bitOffset = 0;
                bitBuffer = 0u;
                return result;
            }
            // Shifting consumed bits out keeps bitOffset below 8, so the buffer stays within 32
            // bits for reads of up to 16 bits.
            if (bitOffset >= 8)
            {
                bitBuffer >>= bitOffset;
                bitCount -= bitOffset;
                bitOffset = 0;
            }
            return result;
        }

        internal void AlignToByte()
        {
            if (bitCount != bitOffset)
            {
                position += bitCount - bitOffset;
            }
            bitCount = bitOffset = 0;
            bitBuffer = 0u;
        }

        /// <summary>
        /// Reads directly from the stream, so it is correct only after AlignToByte has emptied the
        /// bit buffer. It stops early if the stream ends, leaving the rest of the range unwritten.
        /// </summary>
        internal void ReadBytes(byte[] buffer, int offset, int count)
        {
            int read;
            while (count > 0 && (read = stream.Read(buffer, offset, count)) > 0)
            {
                position += read << 3;
                offset += read;
                count -= read;
            }
        }
    }

    /// <summary>
    /// Circular buffer of the most recent output; writePosition is the next slot to fill and wraps
    /// to 0 at size.
    /// </summary>
    private sealed class OutputWindow
    {
        private byte[] window;
        private int writePosition;
        internal int size;
        internal long totalWritten;

        internal OutputWindow(int windowSize)
        {
            size = windowSize;
            window = new byte[windowSize];
        }

        internal void WriteByte(byte value)
        {
            window[writePosition++] = value;
            if (writePosition >= size)
            {
                writePosition = 0;
            }
            totalWritten++;
        }

        internal void WriteBytes(byte[] data, int offset, int count)
        {
            totalWritten += count;
            // A write at least as long as the window keeps only its last size bytes and restarts
            // at slot 0.
            if (count >= size)
            {
                Array.Copy(data, offset + count - size, window, 0, size);
                writePosition = 0;
                return;
            }
            if (writePosition + count > size)
            {
                int first = size - writePosition;
                int rest = writePosition + count - size;
                Array.Copy(data, offset, window, writePosition, first);
                Array.Copy(data, offset + first, window, 0, rest);
                writePosition = rest;
                return;
            }
            Array.Copy(data, offset, window, writePosition, count);
            writePosition += count;
            if (writePosition == size)
            {
                writePosition = 0;
            }
        }

        /// <summary>
        /// Returns length bytes starting distance bytes behind writePosition. Callers pass length
        /// no greater than distance, so the read never runs past the newest byte. Example: size 10,
        /// writePosition 3, distance 5, length 4 gives first = 2, copying slots 8 and 9, then slots
        /// 0 and 1.
        /// </summary>
        internal byte[] ReadBack(int distance, int length)
        {
            byte[] result = new byte[length];
            if (writePosition >= distance)
            {
                Array.Copy(window, writePosition - distance, result, 0, length);
                return result;
            }
            int first = distance - writePosition;
            if (first < length)
            {
                Array.Copy(window, size - first, result, 0, first);
                Array.Copy(window, 0, result, first, length - first);
            }
            else
            {
                Array.Copy(window, size - first, result, 0, length);
            }
            return result;
        }
    }
}
