/*
 * Builds a two-level decoding table from Huffman code lengths and decodes one symbol at a time
 * from an InputBuffer. The static constructor makes the fixed DEFLATE literal/length and distance
 * tables. BuildTree checks that the lengths form a complete code, reserves subtables for codes
 * longer than 9 bits, and then fills both levels. GetSymbol peeks 9 bits for a first-level entry,
 * follows it into a subtable for longer codes, and drops only the bits the matched code uses.
 */
using System;
using Dalronia;

namespace Dalronia.Compression
{
    // Huffman tree used for inflation
    internal class HuffmanTree
    {
        private static int MaxBitLength = 15;

        /// <summary>
        /// A non-negative entry is (symbol &lt;&lt; 4) | length. A negative entry in the first 512
        /// slots holds a subtable start in its upper bits and that subtable's code length in its
        /// low 4 bits.
        /// </summary>
        private short[] tree;

        static HuffmanTree()
        {
            try
            {
                // Fixed literal/length lengths are 144 codes of 8 bits, 112 of 9, 24 of 7 and 8
                // more of 8, which together fill exactly the code space that BuildTree checks.
                byte[] lengths = new byte[288];
                int pos = 0;

                while (pos < 144)
                {
                    lengths[pos++] = 8;
                }
                while (pos < 256)
                {
                    lengths[pos++] = 9;
                }
                while (pos < 280)
                {
                    lengths[pos++] = 7;
                }
                while (pos < 288)
                {
                    lengths[pos++] = 8;
                }

                LiteralTree = new HuffmanTree(lengths);

                lengths = new byte[32];
                pos = 0;
                while (pos < 32)
                {
                    lengths[pos++] = 5;
                }
                DistanceTree = new HuffmanTree(lengths);
            }
            catch (Exception)
            {
                // This throw comes from the static constructor, so the runtime reports it as a
                // TypeInitializationException on first use of HuffmanTree.
                throw new ApplicationException("InflaterHuffmanTree: static tree length illegal");
            }
        }


        public static HuffmanTree LiteralTree;
        public static HuffmanTree DistanceTree;


        // Constructs a Huffman tree from the array of code lengths.
        public HuffmanTree(byte[] codeLengths)
        {
            BuildTree(codeLengths);
        }

        private void BuildTree(byte[] codeLengths)
        {
            int[] blCount = new int[MaxBitLength + 1];
            int[] nextCode = new int[MaxBitLength + 1];
            int i;

            // Length 0 marks an unused symbol. A length above MaxBitLength indexes past blCount
            // and throws.
            for (i = 0; i < codeLengths.Length; i++)
            {
                byte len = codeLengths[i];
                if (len > 0)
                {
                    blCount[len]++;
                }
            }

            int code = 0;
            int treeSize = 512;

            // A code of length i takes 1 << (16 - i) units of a 65536-unit space; for the fixed
            // literal table that is 24*512 + 152*256 + 112*128 = 65536.
            for (i = 1; i <= MaxBitLength; i++)
            {
                nextCode[i] = code;
                code += blCount[i] << (16 - i);
                if (i >= 10)
                {
                    int start = nextCode[i] & 130944;
                    int end = code & 130944;
                    treeSize += (end - start) >> (16 - i);
                }
            }

            // A total other than 65536 means the lengths leave gaps or oversubscribe the space,
            // and the table is rejected.
            if (code != 65536)
            {
                throw new Exception("Code lengths don't add up properly.");
            }

            tree = new short[treeSize];
            int treePtr = 512;
            // Subtables are allocated from the longest length down, so each start is a multiple of
            // its size; that lets GetSymbol join start and index with |.
            for (int bits = MaxBitLength; bits >= 10; bits--)
            {
                int end = code & 130944;
                code -= blCount[bits] << (16 - bits);
                int start = code & 130944;

                for (int i2 = start; i2 < end; i2 += 1 << 7)
                {
                    tree[BitReverser.n369D(i2)] = (short)((-treePtr << 4) | bits);
                    treePtr += 1 << (bits - 9);
                }
            }

            for (i = 0; i < codeLengths.Length; i++)
            {
                int len = codeLengths[i];
                if (len == 0)
                {
                    continue;
                }
                code = nextCode[len];
                int revcode = BitReverser.n369D(code);

                // A short code fills every first-level slot whose low len bits match; for example,
                // a 7-bit code fills 512 / 128 = 4 slots.
                if (len <= 9)
                {
                    do
                    {
                        tree[revcode] = (short)((i << 4) | len);
                        revcode += 1 << len;
                    } while (revcode < 512);
                }
                else
                {
                    // A longer code goes into the subtable reserved for its first-level slot,
                    // repeated across the entries its own bits leave free.
                    int subTree = (int)tree[revcode & 511];
                    int treeLen = 1 << (subTree & 15);
                    subTree = -(subTree >> 4);
                    do
                    {
                        tree[subTree | (revcode >> 9)] =
                        (short)((i << 4) | len);
                        revcode += 1 << len;
                    } while (revcode < treeLen);
                }
                // The next code of this length follows directly, so symbols of equal length get
                // consecutive codes in symbol order.
                nextCode[len] = code + (1 << (16 - len));
            }
        }


        public int GetSymbol(Dalronia.Compression.Buffers.InputBuffer input)
        {
            int lookahead, symbol;
            if ((lookahead = input.PeekBits(9)) >= 0)
            {
                if ((symbol = tree[lookahead]) >= 0)
                {
                    input.DropBits(symbol & 15);
                    return symbol >> 4;
                }

                int start = -(symbol >> 4);
                int bits = symbol & 15;

                if ((lookahead = input.PeekBits(bits)) >= 0)
                {
                    symbol = tree[start | (lookahead >> 9)];
                    input.DropBits(symbol & 15);
                    return symbol >> 4;
                }
                else
                {
                    // Near the end of input the full subtable width may be missing. The symbol
                    // still decodes if its own length fits in the bits present; otherwise -1 is
                    // returned with no bits dropped, so the caller can add input and retry.
                    int bitsAvail = input.AvailableBits;
                    lookahead = input.PeekBits(bitsAvail);
                    symbol = tree[start | (lookahead >> 9)];

                    if ((symbol & 15) <= bitsAvail)
                    {
                        input.DropBits(symbol & 15);
                        return symbol >> 4;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            else
            {
                int bitsAvail = input.AvailableBits;
                lookahead = input.PeekBits(bitsAvail);
                symbol = tree[lookahead];

                // A negative entry here would need more than 9 bits, so it counts as too little
                // input.
                if (symbol >= 0 && (symbol & 15) <= bitsAvail)
                {
                    input.DropBits(symbol & 15);
                    return symbol >> 4;
                }
                else
                {
                    return -1;
                }
            }
        }
    }
}
