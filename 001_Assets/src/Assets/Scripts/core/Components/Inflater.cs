/*
 * Decompresses a stream of stored blocks and of Huffman-coded blocks of literals and
 * back-references. InflateReader.Read alternates between ReadBlockHeader, which picks a block type
 * and its trees, and ReadBlockData, which emits bytes until the block is exhausted and blockType
 * returns to -1. BitReader serves bits least-significant first. OutputWindow keeps recent output
 * for back-references, so every emitted byte also goes into the window.
 */
using UnityEngine;

internal sealed class Inflater
{
    /// <summary>
    /// Stops when Read returns 0, which happens only after the final block is drained.
    /// </summary>
    public static void Decompress(System.IO.Stream input, System.IO.Stream output)
    {
        var buffer = new byte[4096];
        var reader = new InflateReader(input);
        int read;
        while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
        {
            output.Write(buffer, 0, read);
        }
    }

    public sealed class InflateReader
    {
        private const int StoredBlock = 13;
        private const int FixedBlock = 2;
        private const int DynamicBlock = 8;

        private BitReader bitReader;
        private HuffmanTrees trees;
        /// <summary>
        /// Once set, the next header read returns false and decoding ends.
        /// </summary>
        private bool isFinalBlock;
        private int storedRemaining;
        private long blockStart;
        private long lastPosition;
        private bool finished;
        /// <summary>
        /// Remainder of a back-reference that was cut off because the caller's buffer filled; it is
        /// resumed first on the next read.
        /// </summary>
        private int copyLength;
        /// <summary>
        /// Stored blocks set this at their header so the Huffman branch stays idle for them.
        /// </summary>
        private bool endOfBlock;
        private OutputWindow window = new OutputWindow(32769);
        private int blockType = -1;
        private int copyDistance = -1;

        public InflateReader(System.IO.Stream input)
        {
            bitReader = new BitReader(input);
        }

        /// <summary>
        /// Returns fewer than count bytes only once decoding has finished.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || finished)
            {
                return 0;
            }
            int total = 0;
            while (total < count)
            {
                while (blockType < 0 && !finished)
                {
                    finished = !ReadBlockHeader();
                }
                if (finished)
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
                    // Zero means the block is exhausted, so the next pass reads a new header.
                    blockType = -1;
                }
            }
            return total;
        }

        private bool ReadBlockHeader()
        {
            if (isFinalBlock)
            {
                return false;
            }
            blockStart = bitReader.position;
            isFinalBlock = bitReader.ReadBits(1) > 0;
            blockType = bitReader.ReadBits(4);
            if (blockType == StoredBlock)
            {
                // Stored data starts on a byte boundary, so the rest of the current byte is
                // dropped before the 16-bit length, which is XORed with a fixed constant.
                bitReader.AlignToByte();
                storedRemaining = bitReader.ReadBits(16) ^ 22082;
                trees = null;
                endOfBlock = true;
            }
            else if (blockType == FixedBlock)
            {
                trees = baf.okk;
                storedRemaining = 0;
                endOfBlock = false;
            }
            else if (blockType == DynamicBlock)
            {
                baj[] literalCodes;
                baj[] distanceCodes;
                ReadDynamicTrees(bitReader, out literalCodes, out distanceCodes);
                storedRemaining = 0;
                trees = baf.oku(literalCodes, distanceCodes);
                endOfBlock = false;
            }
            lastPosition = bitReader.position;
            return true;
        }

        private int ReadBlockData(byte[] buffer, int offset, int count)
        {
            int start = offset;
            if (blockType == StoredBlock)
            {
                if (storedRemaining > 0)
                {
                    int length = System.Math.Min(count, storedRemaining);
                    bitReader.ReadBytes(buffer, offset, length);
                    // The bytes are mirrored into the window so later blocks can refer back to
                    // them.
                    window.Write(buffer, offset, length);
                    storedRemaining -= length;
                    count -= length;
                    offset += length;
                }
            }
            else if (!endOfBlock)
            {
                if (copyLength > 0)
                {
                    CopyPending(buffer, ref offset, ref count);
                }
                while (count > 0)
                {
                    int symbol = DecodeSymbol(bitReader, trees.literals);
                    // Symbol 256 ends the block with no output; symbols above 285 emit nothing and
                    // decoding continues.
                    endOfBlock = symbol == 256;
                    if (endOfBlock)
                    {
                        break;
                    }
                    if (symbol < 256)
                    {
                        buffer[offset++] = (byte)symbol;
                        window.WriteByte((byte)symbol);
                        count -= 1;
                    }
                    else if (symbol <= 285)
                    {
                        // The length's extra bits come before the distance code in the stream, so
                        // these calls must keep this order.
                        int length = DecodeLength(bitReader, symbol);
                        int distance = DecodeDistance(bitReader, trees.distances);
                        copyDistance = distance;
                        copyLength = length;
                        CopyPending(buffer, ref offset, ref count);
                    }
                }
            }
            lastPosition = bitReader.position;
            return offset - start;
        }

        /// <summary>
        /// Emits min(copyLength, count) bytes starting copyDistance back. A distance shorter than
        /// the length overlaps the output, so only distance bytes are fetched and then repeated:
        /// with the window ending in ab, distance 2 and length 5, it writes ab, ab, then a. Each
        /// piece also enters the window, so a copy resumed later at the same distance continues the
        /// pattern.
        /// </summary>
        private void CopyPending(byte[] buffer, ref int offset, ref int count)
        {
            int length = System.Math.Min(copyLength, count);
            byte[] chunk = window.GetBytes(copyDistance, System.Math.Min(length, copyDistance));
            count -= length;
            copyLength -= length;
            while (length > chunk.Length)
            {
                System.Array.Copy(chunk, 0, buffer, offset, chunk.Length);
                offset += chunk.Length;
                length -= chunk.Length;
                window.Write(chunk, 0, chunk.Length);
            }
            System.Array.Copy(chunk, 0, buffer, offset, length);
            offset += length;
            window.Write(chunk, 0, length);
        }

        /// <summary>
        /// Discards the data through Read so the window still advances; false means the data ended
        /// before count bytes were produced.
        /// </summary>
        public bool Skip(int count)
        {
            byte[] buffer = new byte[1024];
            int read;
            while (count > 0 && (read = Read(buffer, 0, System.Math.Min(1024, count))) > 0)
            {
                count -= read;
            }
            return count <= 0;
        }

        public void SkipToEnd()
        {
            byte[] buffer = new byte[1024];
            while (Read(buffer, 0, 1024) > 0)
            {
            }
        }

        /// <summary>
        /// Walks from the root one bit per step, 1 to the one branch and 0 to the zero branch,
        /// until it reaches a leaf.
        /// </summary>
        private static int DecodeSymbol(BitReader reader, HuffmanNode node)
        {
            while (node != null && !node.isLeaf)
            {
                node = reader.ReadBits(1) > 0 ? node.one : node.zero;
            }
            return node.symbol;
        }

        /// <summary>
        /// Example: with base 11 from baf.okx and one extra bit that reads 1, the length is 12.
        /// </summary>
        private static int DecodeLength(BitReader reader, int symbol)
        {
            int baseLength;
            int extraBits;
            baf.okx(symbol, out baseLength, out extraBits);
            return (extraBits <= 0) ? baseLength : (baseLength + reader.ReadBits(extraBits));
        }

        /// <summary>
        /// Example: with base 5 from baf.oko and two extra bits per baf.okp that read 3, the
        /// distance is 8.
        /// </summary>
        private static int DecodeDistance(BitReader reader, HuffmanNode tree)
        {
            int symbol = DecodeSymbol(reader, tree);
            int baseDistance = baf.oko[symbol];
            int extraBits = baf.okp[symbol];
            if (extraBits <= 0)
            {
                return baseDistance;
            }
            int extra = reader.ReadBits(extraBits);
            return baseDistance + extra;
        }

        /// <summary>
        /// Reads the literal count (5 bits plus 257), the distance count (5 bits plus 1) and the
        /// code-length count (4 bits plus 4). It then reads 3-bit lengths in baf.okl order, and
        /// unread ones stay 0. Both length sets decode as one run, so a repeat may cross between
        /// them; fields of 29 and 29 give 286 plus 30 lengths.
        /// </summary>
        private void ReadDynamicTrees(BitReader reader, out baj[] literalCodes, out baj[] distanceCodes)
        {
            int literalCount = reader.ReadBits(5) + 257;
            int distanceCount = reader.ReadBits(5) + 1;
            int codeLengthCount = reader.ReadBits(4) + 4;
            int[] order = baf.okl;
            int[] codeLengths = new int[19];
            for (int i = 0; i < codeLengthCount; i++)
            {
                codeLengths[order[i]] = reader.ReadBits(3);
            }
            baj[] codeLengthCodes = baf.oks(codeLengths);
            HuffmanNode codeLengthTree = baf.okv(codeLengthCodes);
            int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);
            literalCodes = new baj[literalCount];
            for (int i = 0; i < literalCount; i++)
            {
                literalCodes[i].olr = lengths[i];
            }
            baf.okt(literalCodes);
            distanceCodes = new baj[distanceCount];
            for (int i = 0; i < distanceCount; i++)
            {
                distanceCodes[i].olr = lengths[i + literalCount];
            }
            baf.okt(distanceCodes);
        }

        /// <summary>
        /// Symbols 0 to 15 are lengths. 16 repeats the previous length 3 to 6 times, 17 leaves 3 to
        /// 10 zeros and 18 leaves 11 to 138 zeros, which are already 0 in the new array. Runs
        /// advance index by one less than their length because the shared index++ adds the last
        /// step, so 17 with extra bits 4 skips 7 entries.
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

    private sealed class BitReader
    {
        private uint bitBuffer;
        private int bitOffset;
        private int bitCount;
        private System.IO.Stream stream;
        internal long position;

        internal BitReader(System.IO.Stream input)
        {
            stream = input;
        }

        /// <summary>
        /// Loads only enough whole bytes to cover count, placing each above the buffered bits, so
        /// fewer than 8 unread bits remain afterwards. With 3 unread bits, ReadBits(3) loads
        /// nothing and ReadBits(12) loads two bytes. At end of stream ReadByte gives -1 and the
        /// checked cast throws OverflowException.
        /// </summary>
        internal int ReadBits(int count)
        {
            position += count;
            int needed = count - (bitCount - bitOffset);
            while (needed > 0)
            {
                bitBuffer |= checked((uint)stream.ReadByte()) << bitCount;
                bitCount += 8;
                needed -= 8;
            }
            int result = (int)(bitBuffer >> bitOffset) & ((1 << count) - 1);
            bitOffset += count;
            if (bitCount == bitOffset)
            {
                bitOffset = bitCount = 0;
                bitBuffer = 0;
            }
            else if (bitOffset >= 8)
            {
                bitBuffer >>= bitOffset;
                bitCount -= bitOffset;
                bitOffset = 0;
            }
            return result;
        }

        /// <summary>
        /// The remainder is less than one byte, so the next ReadBytes starts right after the last
        /// byte loaded; position counts the skipped bits.
        /// </summary>
        internal void AlignToByte()
        {
            if (bitCount != bitOffset)
            {
                position += bitCount - bitOffset;
            }
            bitCount = bitOffset = 0;
            bitBuffer = 0;
        }

        /// <summary>
        /// Bypasses the bit buffer, so it stays in step only after AlignToByte.
        /// </summary>
        internal void ReadBytes(byte[] buffer, int offset, int count)
        {
            int read = stream.Read(buffer, offset, count);
            position += read << 3;
        }
    }

    /// <summary>
    /// Ring buffer of the last size output bytes; pos is the next write slot.
    /// </summary>
    private sealed class OutputWindow
    {
        private byte[] buffer;
        private int pos;
        internal int size;
        internal long total;

        internal OutputWindow(int windowSize)
        {
            size = windowSize;
            buffer = new byte[windowSize];
        }

        internal void WriteByte(byte value)
        {
            buffer[pos++] = value;
            if (pos >= size)
            {
                pos = 0;
            }
            total++;
        }

        /// <summary>
        /// Data wraps past the end: with size 10, pos 8 and count 5, two bytes go in slots 8 and 9,
        /// three go in 0 to 2, and pos becomes 3.
        /// </summary>
        internal void Write(byte[] data, int offset, int count)
        {
            total += count;
            if (count >= size)
            {
                System.Array.Copy(data, offset + count - size, buffer, 0, size);
                pos = 0;
                return;
            }
            if (pos + count > size)
            {
                int first = size - pos;
                int rest = pos + count - size;
                System.Array.Copy(data, offset, buffer, pos, first);
                System.Array.Copy(data, offset + first, buffer, 0, rest);
                pos = rest;
                return;
            }
            System.Array.Copy(data, offset, buffer, pos, count);
            pos += count;
            if (pos == size)
            {
                pos = 0;
            }
        }

        /// <summary>
        /// Reads from distance behind pos, wrapping to the buffer's end: with size 10, pos 3,
        /// distance 5 and length 4, it reads slots 8, 9, 0 and 1.
        /// </summary>
        internal byte[] GetBytes(int distance, int length)
        {
            byte[] result = new byte[length];
            if (pos < distance)
            {
                int wrapped = distance - pos;
                if (wrapped < length)
                {
                    System.Array.Copy(buffer, size - wrapped, result, 0, wrapped);
                    System.Array.Copy(buffer, 0, result, wrapped, length - wrapped);
                }
                else
                {
                    System.Array.Copy(buffer, size - wrapped, result, 0, length);
                }
            }
            else
            {
                System.Array.Copy(buffer, pos - distance, result, 0, length);
            }
            return result;
        }
    }
}
