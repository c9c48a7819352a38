/*
 * Streams decompressed bytes from compressed input. Decompress pulls 4096-byte chunks from an
 * Inflater and writes them to the output until a read returns zero. Inflater reads block headers
 * and symbols through a BitReader that hands out bits least significant first. It keeps each
 * produced byte in a 32769-byte OutputWindow ring so later back-references can copy earlier
 * output. Huffman blocks decode literal bytes, an end symbol and length/distance pairs, while
 * stored blocks are copied straight from the stream after aligning to a byte. Inflater state
 * persists between Read calls, so a block or a back-reference can be split across reads.
 */
using System;
using System.IO;

internal sealed class Decompressor
{
    /// <summary>
    /// Reads until no more output comes; neither stream is closed or flushed here.
    /// </summary>
    public static void Decompress(Stream input, Stream output)
    {
        byte[] buffer = new byte[4096];
        Inflater inflater = new Inflater(input);
        int read;
        while ((read = inflater.Read(buffer, 0, buffer.Length)) > 0)
        {
            output.Write(buffer, 0, read);
        }
    }

    /// <summary>
    /// blockType is -1 between blocks, so the next Read parses a header; pendingLength and
    /// pendingDistance carry a back-reference that did not fit the caller's buffer over to the next
    /// call.
    /// </summary>
    public sealed class Inflater
    {
        private BitReader reader;
        private HuffmanTrees trees;
        private bool lastBlock;
        /// <summary>
        /// Bytes still to copy from the current stored block.
        /// </summary>
        private int storedRemaining;
        /// <summary>
        /// blockStart and blockEnd hold bit positions from reader.Position, taken at the header
        /// start and after each header or data read.
        /// </summary>
        private long blockStart;
        private long blockEnd;
        private bool endOfStream;
        private int pendingLength;
        /// <summary>
        /// True once a Huffman block's end symbol has been decoded; stored blocks set it at once
        /// because their end is tracked by storedRemaining.
        /// </summary>
        private bool blockFinished;
        private OutputWindow window = new OutputWindow(32769);
        private int blockType = -1;
        private int pendingDistance = -1;

        public Inflater(Stream input)
        {
            reader = new BitReader(input);
        }

        /// <summary>
        /// Fills up to count bytes, crossing block boundaries as needed; once the final block is
        /// used up it stops early and later calls return 0.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || endOfStream)
            {
                return 0;
            }

            int total = 0;
            while (total < count)
            {
                // A header read returns false once the last-block flag has already been seen,
                // which marks the end of the stream.
                while (blockType < 0 && !endOfStream)
                {
                    endOfStream = !ReadBlockHeader();
                }

                if (endOfStream)
                {
                    break;
                }

                // A block that yields zero bytes is used up, so resetting blockType to -1 makes
                // the next pass read a fresh header.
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
        /// Decodes and discards count bytes in steps of at most 1024; returns false if the data
        /// ended before all of them were skipped.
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

        /// <summary>
        /// Decodes and discards everything left in the stream.
        /// </summary>
        public void SkipToEnd()
        {
            byte[] buffer = new byte[1024];
            while (Read(buffer, 0, 1024) > 0)
            {
            }
        }

        /// <summary>
        /// Reads a 1-bit last-block flag and a 3-bit block type; types 4, 3 and 2 each reset
        /// storedRemaining, trees and blockFinished for the new block.
        /// </summary>
        private bool ReadBlockHeader()
        {
            if (lastBlock)
            {
                return false;
            }

            blockStart = reader.Position;
            lastBlock = reader.ReadBits(1) > 0;
            blockType = reader.ReadBits(3);

            if (blockType == 4)
            {
                // Stored data starts on a byte boundary, so the rest of the current byte is
                // dropped before the 16-bit length field is read.
                reader.AlignToByte();
                storedRemaining = reader.ReadBits(16) ^ 56035;
                trees = null;
                blockFinished = true;
            }
            else if (blockType == 3)
            {
                storedRemaining = 0;
                // Type 3 takes its trees from ri.fqv without reading any code lengths from the
                // stream.
                trees = ri.fqv;
                blockFinished = false;
            }
            else if (blockType == 2)
            {
                HuffmanCode[] literalCodes;
                HuffmanCode[] distanceCodes;
                // Type 2 reads its code lengths from the stream first, and the trees are then set
                // from them through ri.frb.
                ReadDynamicCodes(reader, out literalCodes, out distanceCodes);
                storedRemaining = 0;
                trees = ri.frb(literalCodes, distanceCodes);
                blockFinished = false;
            }

            blockEnd = reader.Position;
            return true;
        }

        /// <summary>
        /// Returns how many bytes were written into buffer from offset on; stored blocks copy
        /// straight from the stream, and Huffman blocks decode symbols until count is met or the
        /// end symbol appears.
        /// </summary>
        private int ReadBlockData(byte[] buffer, int offset, int count)
        {
            int start = offset;

            if (blockType == 4)
            {
                if (storedRemaining > 0)
                {
                    int length = Math.Min(count, storedRemaining);
                    reader.ReadBytes(buffer, offset, length);
                    // Stored bytes also go into the window, so a later back-reference can reach
                    // them.
                    window.Write(buffer, offset, length);
                    storedRemaining -= length;
                    offset += length;
                }
            }
            else if (!blockFinished)
            {
                // Finishes a back-reference that the previous call's full buffer cut short, before
                // any new symbol is read.
                if (pendingLength > 0)
                {
                    CopyPending(buffer, ref offset, ref count);
                }

                while (count > 0)
                {
                    int symbol = DecodeSymbol(reader, trees.Literals);
                    // Symbol 256 ends the block; after that, further calls return 0 for this
                    // block.
                    blockFinished = symbol == 256;
                    if (blockFinished)
                    {
                        break;
                    }

                    if (symbol < 256)
                    {
                        buffer[offset++] = (byte)symbol;
                        window.WriteByte((byte)symbol);
                        count--;
                    }
                    else if (symbol <= 285)
                    {
                        // Symbols 257 to 285 start a back-reference: a length, then a distance
                        // decoded with the distance tree, with the bytes copied from earlier
                        // output.
                        int length = DecodeLength(reader, symbol);
                        int distance = DecodeDistance(reader, trees.Distances);
                        pendingDistance = distance;
                        pendingLength = length;
                        CopyPending(buffer, ref offset, ref count);
                    }
                }
            }

            blockEnd = reader.Position;
            return offset - start;
        }

        /// <summary>
        /// Copies min(pendingLength, count) bytes from pendingDistance back in the window and
        /// leaves the rest for the next call. When the distance is shorter than the length, the
        /// source overlaps the output, so a chunk of distance bytes is repeated: distance 2 and
        /// length 5 after "ab" gives "ab", "ab", "a", which is "ababa".
        /// </summary>
        private void CopyPending(byte[] buffer, ref int offset, ref int count)
        {
            int length = Math.Min(pendingLength, count);
            byte[] chunk = window.CopyFromWindow(pendingDistance, Math.Min(length, pendingDistance));
            count -= length;
            pendingLength -= length;

            while (length > chunk.Length)
            {
                Array.Copy(chunk, 0, buffer, offset, chunk.Length);
                offset += chunk.Length;
                length -= chunk.Length;
                // Each chunk is also written to the window, so the window stays in step with the
                // output.
                window.Write(chunk, 0, chunk.Length);
            }

            Array.Copy(chunk, 0, buffer, offset, length);
            offset += length;
            window.Write(chunk, 0, length);
        }

        /// <summary>
        /// Walks down from the root one bit per level, taking One on 1 and Zero on 0, until it
        /// reaches a leaf, and returns that leaf's symbol.
        /// </summary>
        private static int DecodeSymbol(BitReader reader, HuffmanNode node)
        {
            while (node != null)
            {
                if (node.IsLeaf)
                {
                    break;
                }

                node = reader.ReadBits(1) > 0 ? node.One : node.Zero;
            }

            return node.Symbol;
        }

        /// <summary>
        /// The result is baseLength plus an extraBits-wide number read from the stream; when
        /// extraBits is zero, no bits are read.
        /// </summary>
        private static int DecodeLength(BitReader reader, int symbol)
        {
            int baseLength;
            int extraBits;
            ri.frb(symbol, out baseLength, out extraBits);
            if (extraBits > 0)
            {
                return baseLength + reader.ReadBits(extraBits);
            }

            return baseLength;
        }

        /// <summary>
        /// The distance symbol indexes ri.fqz and ri.fra, and any extra bits read are added to the
        /// value from the first table.
        /// </summary>
        private static int DecodeDistance(BitReader reader, HuffmanNode tree)
        {
            int symbol = DecodeSymbol(reader, tree);
            int baseDistance = ri.fqz[symbol];
            int extraBits = ri.fra[symbol];
            if (extraBits > 0)
            {
                return baseDistance + reader.ReadBits(extraBits);
            }

            return baseDistance;
        }

        /// <summary>
        /// The header gives 257 to 288 literal/length codes, 1 to 32 distance codes and 4 to 19
        /// code-length codes, read from fields of 5, 5 and 4 bits.
        /// </summary>
        private void ReadDynamicCodes(BitReader reader, out HuffmanCode[] literalCodes, out HuffmanCode[] distanceCodes)
        {
            int literalCount = reader.ReadBits(5) + 257;
            int distanceCount = reader.ReadBits(5) + 1;
            int codeLengthCount = reader.ReadBits(4) + 4;
            int[] order = ri.fqw;
            int[] codeLengthLengths = new int[19];

            // Each code-length code gets a 3-bit length stored at the slot that order names; slots
            // not reached stay 0.
            for (int i = 0; i < codeLengthCount; i++)
            {
                codeLengthLengths[order[i]] = reader.ReadBits(3);
            }

            HuffmanNode codeLengthTree = ri.gcc(ri.frb(codeLengthLengths));
            // Literal and distance lengths arrive as one run, so a repeat can cross from one set
            // into the other; the first literalCount values go to literals and the rest to
            // distances.
            int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);

            literalCodes = new HuffmanCode[literalCount];
            for (int i = 0; i < literalCount; i++)
            {
                literalCodes[i].Length = lengths[i];
            }

            ri.frb(literalCodes);

            distanceCodes = new HuffmanCode[distanceCount];
            for (int i = 0; i < distanceCount; i++)
            {
                distanceCodes[i].Length = lengths[i + literalCount];
            }

            ri.frb(distanceCodes);
        }

        /// <summary>
        /// Symbols 0 to 15 are lengths as they are; 16 repeats the previous length 3 to 6 times, 17
        /// writes 3 to 10 zeros and 18 writes 11 to 138 zeros, with the zeros coming from the
        /// array's default values.
        /// </summary>
        private static int[] ReadCodeLengths(BitReader reader, HuffmanNode tree, int count)
        {
            int[] lengths = new int[count];
            int index = 0;

            while (index < count)
            {
                int symbol = DecodeSymbol(reader, tree);
                if (symbol < 16)
                {
                    lengths[index] = symbol;
                }
                else if (symbol == 16)
                {
                    int repeat = reader.ReadBits(2) + 3;
                    for (int i = 0; i < repeat; i++)
                    {
                        lengths[index + i] = lengths[index - 1];
                    }

                    // index moves by repeat - 1 here and by one more at the loop end; for example,
                    // repeat 4 at index 10 fills slots 10 to 13, and the next index is 14.
                    index += repeat - 1;
                }
                else if (symbol == 17)
                {
                    int zeros = reader.ReadBits(3) + 3;
                    index += zeros - 1;
                }
                else if (symbol == 18)
                {
                    int zeros = reader.ReadBits(7) + 11;
                    index += zeros - 1;
                }

                index++;
            }

            return lengths;
        }
    }

    /// <summary>
    /// New bytes are placed above the bits still unread in buffer; consumed counts the bits already
    /// used from the bottom, and available counts the bits loaded.
    /// </summary>
    private sealed class BitReader
    {
        private uint buffer;
        private int consumed;
        private int available;
        private Stream stream;
        /// <summary>
        /// Running bit count of everything taken, including bits dropped by AlignToByte and bytes
        /// read by ReadBytes.
        /// </summary>
        internal long Position;

        internal BitReader(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Loads whole bytes only while bits are short, so fewer than 8 unread bits remain after
        /// each call. Example: with one loaded byte 0xB6, ReadBits(3) returns 6 and leaves 5 bits.
        /// </summary>
        internal int ReadBits(int count)
        {
            Position += count;
            int needed = count - (available - consumed);
            while (needed > 0)
            {
                // At end of input ReadByte returns -1, and the checked cast to uint throws
                // OverflowException.
                buffer |= checked((uint)stream.ReadByte()) << available;
                available += 8;
                needed -= 8;
            }

            int result = (int)(buffer >> consumed) & ((1 << count) - 1);
            consumed += count;

            if (available == consumed)
            {
                available = consumed = 0;
                buffer = 0u;
                return result;
            }

            // Shifting out used bits once a byte's worth has been consumed keeps the loaded bits
            // within the 32-bit buffer.
            if (consumed >= 8)
            {
                buffer >>= consumed;
                available -= consumed;
                consumed = 0;
            }

            return result;
        }

        /// <summary>
        /// Drops the rest of the current partial byte while still counting it in Position, so the
        /// next read starts on a byte boundary.
        /// </summary>
        internal void AlignToByte()
        {
            if (available != consumed)
            {
                Position += available - consumed;
            }

            available = consumed = 0;
            buffer = 0u;
        }

        /// <summary>
        /// Reads straight from the stream and bypasses buffer, so it has to follow AlignToByte; it
        /// stops without error if the stream ends.
        /// </summary>
        internal void ReadBytes(byte[] target, int offset, int count)
        {
            int read;
            while (count > 0 && (read = stream.Read(target, offset, count)) > 0)
            {
                Position += read << 3;
                offset += read;
                count -= read;
            }
        }
    }

    /// <summary>
    /// Ring buffer of the last Size bytes produced; position is the next write slot, and
    /// TotalWritten counts every byte ever written.
    /// </summary>
    private sealed class OutputWindow
    {
        private byte[] buffer;
        private int position;
        internal int Size;
        internal long TotalWritten;

        internal OutputWindow(int size)
        {
            Size = size;
            buffer = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            buffer[position++] = value;
            if (position >= Size)
            {
                position = 0;
            }

            TotalWritten++;
        }

        /// <summary>
        /// A write of Size bytes or more keeps only the last Size bytes. Otherwise it wraps: with
        /// Size 32769 and position 32000, 1000 bytes fill 769 slots at the end and 231 at the
        /// start, leaving position at 231.
        /// </summary>
        internal void Write(byte[] data, int offset, int count)
        {
            TotalWritten += count;

            if (count >= Size)
            {
                Array.Copy(data, offset + count - Size, buffer, 0, Size);
                position = 0;
                return;
            }

            if (position + count > Size)
            {
                int firstPart = Size - position;
                int secondPart = position + count - Size;
                Array.Copy(data, offset, buffer, position, firstPart);
                Array.Copy(data, offset + firstPart, buffer, 0, secondPart);
                position = secondPart;
                return;
            }

            Array.Copy(data, offset, buffer, position, count);
            position += count;
            if (position == Size)
            {
                position = 0;
            }
        }

        /// <summary>
        /// Returns length bytes starting distance bytes before position, wrapping to the buffer end
        /// when needed: with position 10 and distance 30, tail is 20, and a length of 25 takes 20
        /// bytes from the end and 5 from the start.
        /// </summary>
        internal byte[] CopyFromWindow(int distance, int length)
        {
            byte[] result = new byte[length];

            if (position >= distance)
            {
                Array.Copy(buffer, position - distance, result, 0, length);
                return result;
            }

            int tail = distance - position;
            if (tail < length)
            {
                Array.Copy(buffer, Size - tail, result, 0, tail);
                Array.Copy(buffer, 0, result, tail, length - tail);
            }
            else
            {
                Array.Copy(buffer, Size - tail, result, 0, length);
            }

            return result;
        }
    }
}
