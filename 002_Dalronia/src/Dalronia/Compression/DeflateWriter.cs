/*
 * Encodes buffered literal and match symbols as deflate blocks, choosing for each block whichever
 * of stored, fixed-code or dynamic-code output is estimated smallest. A compressor calls
 * AddLiteral and AddMatch, which record the symbol and raise the literal and distance tree
 * frequencies. It calls FlushBlock when either returns true or the input ends. FlushBlock builds
 * the three nested HuffmanTree instances, compares bit costs, and emits the block header, trees
 * and symbols through Output. It then calls Reset so the buffer and frequencies start empty for
 * the next block. The static constructor precomputes the fixed codes, stored bit-reversed like
 * every generated code.
 */
using System;
using System.Runtime.CompilerServices;

namespace Dalronia.Compression {
    public class DeflateWriter {
        /// <summary>
        /// Reverses all 16 bits of value using the nibble table, which also swaps the four nibbles;
        /// the input must fit in 16 bits because the top nibble is taken unmasked. ReverseBits(1)
        /// gives 0x8000, and a left-aligned code such as 0x3000 (8-bit code 0x30) comes back as
        /// 0x000C, the same code reversed into the low bits.
        /// </summary>
        public static short ReverseBits(int value) {
            return (short)(BitReverseNibble[value & 15] << 12 | BitReverseNibble[value >> 4 & 15] << 8 | (BitReverseNibble[value >> 8 & 15] << 4 | BitReverseNibble[value >> 12]));
        }

        /// <summary>
        /// Builds the fixed deflate literal/length and distance codes. Each code is shifted to the
        /// top of 16 bits before ReverseBits so its reversed form lands in the low bits. Field
        /// initializers such as LiteralCount run before this body, so the array sizes are already
        /// set.
        /// </summary>
        static DeflateWriter() {
            BitReverseNibble = new byte[]{0, 8, 4, 12, 2, 10, 6, 14, 1, 9, 5, 13, 3, 11, 7, 15};
            staticLiteralCodes = new short[LiteralCount];
            staticLiteralLengths = new byte[LiteralCount];
            int index = 0;
            // Symbols 0-143 use 8-bit codes starting at 0x30; symbol 0 becomes 0x3000, reversed to
            // 0x000C.
            while (index < 144) {
                staticLiteralCodes[index] = ReverseBits(48 + index << 8);
                staticLiteralLengths[index++] = 8;
            }
            // Symbols 144-255 use 9-bit codes starting at 0x190 (256 + 144).
            while (index < 256) {
                staticLiteralCodes[index] = ReverseBits(256 + index << 7);
                staticLiteralLengths[index++] = 9;
            }
            // Symbols 256-279 use 7-bit codes starting at 0.
            while (index < 280) {
                staticLiteralCodes[index] = ReverseBits(-256 + index << 9);
                staticLiteralLengths[index++] = 7;
            }
            // The remaining symbols up to LiteralCount use 8-bit codes starting at 0xC0 (280 -
            // 88).
            while (index < LiteralCount) {
                staticLiteralCodes[index] = ReverseBits(-88 + index << 8);
                staticLiteralLengths[index++] = 8;
            }
            staticDistanceCodes = new short[DistanceCount];
            staticDistanceLengths = new byte[DistanceCount];
            index = 0;
            // Every distance symbol's code is its own index as a 5-bit code.
            while (index < DistanceCount) {
                staticDistanceCodes[index] = ReverseBits(index << 11);
                staticDistanceLengths[index] = 5;
                index++;
            }
        }

        /// <summary>
        /// Trees are sized for 286 literal/length symbols with at least 257 sent, 30 distance
        /// symbols with at least 1 sent, and 19 code-length symbols with at least 4 sent. Code
        /// lengths are capped at 15, 15 and 7 bits. The two buffers hold one entry per pending
        /// symbol.
        /// </summary>
        public DeflateWriter(n24CD output) {
            this.Output = output;
            literalTree = new HuffmanTree(this, LiteralCount, 257, 15);
            distanceTree = new HuffmanTree(this, DistanceCount, 1, 15);
            codeLengthTree = new HuffmanTree(this, BitLengthCount, 4, 7);
            distances = new short[BufferSize];
            literals = new byte[BufferSize];
        }

        /// <summary>
        /// Empties the symbol buffer and the extra-bit tally and clears all three trees'
        /// frequencies and codes; every block-writing path ends by calling it.
        /// </summary>
        public void Reset() {
            bufferIndex = 0;
            extraBits = 0;
            literalTree.Reset();
            distanceTree.Reset();
            codeLengthTree.Reset();
        }

        /// <summary>
        /// Maps a match length minus 3 (0-255) to its length symbol: each halving while the value
        /// is 8 or more adds 4 to the base 257. For 10 (a length of 13), one halving gives 261 + 5
        /// = 266; 255 is special-cased to 285.
        /// </summary>
        private int GetLengthCode(int length) {
            if (length == 255) {
                return 285;
            }
            int code = 257;
            while (length >= 8) {
                code += 4;
                length >>= 1;
            }
            return code + length;
        }

        /// <summary>
        /// Maps a zero-based distance to its distance symbol: each halving while the value is 4 or
        /// more adds 2. For 4 (distance 5), one halving gives 2 + 2 = 4.
        /// </summary>
        private int GetDistanceCode(int distance) {
            int code = 0;
            while (distance >= 4) {
                code += 2;
                distance >>= 1;
            }
            return code + distance;
        }

        /// <summary>
        /// Emits the dynamic-block tree description. FlushBlock must already have built all three
        /// trees and counted the code-length runs, since GenerateCodes reads the CodeLengths and
        /// LengthCounts those steps fill.
        /// </summary>
        public void WriteDynamicTrees(int blockTreeCodes) {
            codeLengthTree.GenerateCodes();
            literalTree.GenerateCodes();
            distanceTree.GenerateCodes();
            // The three header counts are sent minus their minimums (257, 1, 4) in 5, 5 and 4
            // bits, as the deflate format defines.
            Output.n24EC(literalTree.ActiveCodeCount - 257, 5);
            Output.n24EC(distanceTree.ActiveCodeCount - 1, 5);
            Output.n24EC(blockTreeCodes - 4, 4);
            // Each code-length symbol's length is sent in 3 bits in BitLengthOrder, stopping after
            // blockTreeCodes entries so the trailing ranks are not sent.
            for (int rank = 0; rank < blockTreeCodes; rank++) {
                Output.n24EC(codeLengthTree.CodeLengths[BitLengthOrder[rank]], 3);
            }
            // The literal tree's lengths must precede the distance tree's; both are run-length
            // coded with codeLengthTree.
            literalTree.WriteCodeLengths(codeLengthTree);
            distanceTree.WriteCodeLengths(codeLengthTree);
        }

        /// <summary>
        /// Replays the buffered entries through the current trees' codes and ends with the
        /// end-of-block symbol; codes must have been assigned, fixed or generated, before this
        /// runs.
        /// </summary>
        public void WriteSymbols() {
            for (int i = 0; i < bufferIndex; i++) {
                int literal = literals[i] & 255;
                int distance = distances[i];
                // A stored distance of 0 marks a literal; otherwise the post-decrement turns the
                // 1-based distance into the zero-based value GetDistanceCode expects.
                if (distance-- != 0) {
                    int lengthCode = GetLengthCode(literal);
                    literalTree.WriteSymbol(lengthCode);
                    // Length symbols 265-284 carry (symbol - 261) / 4 extra bits, so 266 carries 1
                    // bit, and for the stored value 10 that bit is 0. The guard excludes 285 and
                    // every symbol below 265.
                    int bits = (lengthCode - 261) / 4;
                    if (bits > 0 && bits <= 5) {
                        Output.n24EC(literal & (1 << bits) - 1, bits);
                    }
                    int distanceCode = GetDistanceCode(distance);
                    distanceTree.WriteSymbol(distanceCode);
                    // Distance symbols 4 and up carry symbol / 2 - 1 extra bits, taken from the
                    // low bits of the zero-based distance.
                    bits = distanceCode / 2 - 1;
                    if (bits > 0) {
                        Output.n24EC(distance & (1 << bits) - 1, bits);
                    }
                } else {
                    literalTree.WriteSymbol(literal);
                }
            }
            literalTree.WriteSymbol(EndOfBlock);
        }

        /// <summary>
        /// Writes a stored block: a 3-bit header holding only the final-block flag, then n24ED, the
        /// length and its one's complement, and the bytes themselves, then resets like the other
        /// block paths.
        /// </summary>
        public void WriteStored(byte[] stored, int storedOffset, int storedLength, bool lastBlock) {
            Output.n24EC(lastBlock ? 1 : 0, 3);
            Output.n24ED();
            Output.n258C(storedLength);
            Output.n258C(~storedLength);
            Output.n258D(stored, storedOffset, storedLength);
            Reset();
        }

        /// <summary>
        /// Chooses and writes one block for the buffered symbols. stored, storedOffset and
        /// storedLength describe the input bytes those symbols came from; a negative storedOffset
        /// rules out a stored block.
        /// </summary>
        public void FlushBlock(byte[] stored, int storedOffset, int storedLength, bool lastBlock) {
            // The end-of-block symbol is always emitted once, so it must be counted before the
            // tree is built.
            literalTree.Frequencies[EndOfBlock]++;
            literalTree.BuildTree();
            distanceTree.BuildTree();
            // Code-length runs can only be counted after both trees have lengths, and the
            // code-length tree is built from those counts.
            literalTree.CountCodeLengthRuns(codeLengthTree);
            distanceTree.CountCodeLengthRuns(codeLengthTree);
            codeLengthTree.BuildTree();
            // Searches BitLengthOrder ranks 18 down to 5 for the highest one whose code length is
            // nonzero and sends every rank up to and including it; if none is found, 4 entries are
            // sent.
            int blockTreeCodes = 4;
            for (int i = 18; i > blockTreeCodes; i--) {
                if (codeLengthTree.CodeLengths[BitLengthOrder[i]] > 0) {
                    blockTreeCodes = i + 1;
                }
            }
            // Dynamic cost in bits: 14 header bits for the three counts, 3 bits per code-length
            // entry, the encoded trees and symbols, and the match extra bits. The 3-bit block
            // header is not counted.
            int optimalLength = 14 + blockTreeCodes * 3 + codeLengthTree.ComputeBitCost() + literalTree.ComputeBitCost() + distanceTree.ComputeBitCost() + extraBits;
            // Fixed-code cost uses the same frequencies, including the end-of-block count, with
            // the static lengths.
            int staticLength = extraBits;
            for (int i = 0; i < LiteralCount; i++) {
                staticLength += literalTree.Frequencies[i] * staticLiteralLengths[i];
            }
            for (int i = 0; i < DistanceCount; i++) {
                staticLength += distanceTree.Frequencies[i] * staticDistanceLengths[i];
            }
            // Ties go to fixed codes: optimalLength then equals staticLength, and the later test
            // selects the fixed path.
            if (optimalLength >= staticLength) {
                optimalLength = staticLength;
            }
            // A stored block wins when its bytes plus 4 for the length fields are fewer than the
            // coded size in whole bytes. For example, 100 input bytes beat 900 coded bits, because
            // 104 < 112.
            if (storedOffset >= 0 && storedLength + 4 < optimalLength >> 3) {
                WriteStored(stored, storedOffset, storedLength, lastBlock);
                return;
            }
            if (optimalLength == staticLength) {
                // Header 2 or 3 marks a fixed-code block, with the low bit as the final-block
                // flag.
                Output.n24EC(2 + (lastBlock ? 1 : 0), 3);
                // The shared static arrays are lent to the trees; Reset afterwards only drops the
                // references.
                literalTree.AssignCodes(staticLiteralCodes, staticLiteralLengths);
                distanceTree.AssignCodes(staticDistanceCodes, staticDistanceLengths);
                WriteSymbols();
                Reset();
                return;
            }
            // Header 4 or 5 marks a dynamic-code block.
            Output.n24EC(4 + (lastBlock ? 1 : 0), 3);
            WriteDynamicTrees(blockTreeCodes);
            WriteSymbols();
            Reset();
        }

        /// <summary>
        /// Reports full once 16 or fewer slots remain, so callers can flush before the 16384-entry
        /// buffers run out.
        /// </summary>
        public bool IsFull() {
            return bufferIndex + 16 >= BufferSize;
        }

        /// <summary>
        /// Buffers one literal (0-255, since it indexes the frequencies and is stored as a byte)
        /// with distance 0, and returns true when the block should be flushed.
        /// </summary>
        public bool AddLiteral(int literal) {
            distances[bufferIndex] = 0;
            byte[] buffer = literals;
            int index;
            bufferIndex = (index = bufferIndex) + 1;
            buffer[index] = (byte)literal;
            literalTree.Frequencies[literal]++;
            return IsFull();
        }

        /// <summary>
        /// Buffers a match with a distance of at least 1 and a length of 3-258, storing length - 3
        /// in the byte buffer. For length 13 at distance 5, it counts length symbol 266 and
        /// distance symbol 4 and adds 1 + 1 extra bits. Returns true when the block should be
        /// flushed.
        /// </summary>
        public bool AddMatch(int distance, int length) {
            distances[bufferIndex] = (short)distance;
            byte[] buffer = literals;
            int lengthCode;
            int distanceCode;
            int index;
            bufferIndex = (index = bufferIndex) + 1;
            buffer[index] = (byte)(length - 3);
            lengthCode = GetLengthCode(length - 3);
            literalTree.Frequencies[lengthCode]++;
            if (lengthCode >= 265 && lengthCode < 285) {
                extraBits += (lengthCode - 261) / 4;
            }
            distanceCode = GetDistanceCode(distance - 1);
            distanceTree.Frequencies[distanceCode]++;
            if (distanceCode >= 4) {
                extraBits += distanceCode / 2 - 1;
            }
            return IsFull();
        }

        /// <summary>
        /// Receives all block output; the nested trees write through it as well.
        /// </summary>
        public n24CD Output;

        private HuffmanTree literalTree;

        private HuffmanTree distanceTree;

        private HuffmanTree codeLengthTree;

        /// <summary>
        /// Per-entry match distance, 1-based, with 0 meaning the entry is a literal.
        /// </summary>
        private short[] distances;

        /// <summary>
        /// Per-entry literal byte, or the match length minus 3 when the matching distance is
        /// nonzero.
        /// </summary>
        private byte[] literals;

        private int bufferIndex;

        /// <summary>
        /// Running total of length and distance extra bits in the buffered block, used only by the
        /// cost estimates.
        /// </summary>
        private int extraBits;

        private static short[] staticLiteralCodes;

        private static byte[] staticLiteralLengths;

        private static short[] staticDistanceCodes;

        private static byte[] staticDistanceLengths;

        private static int BufferSize = 16384;

        private static int LiteralCount = 286;

        private static int DistanceCount = 30;

        private static int BitLengthCount = 19;

        /// <summary>
        /// Code-length symbols 16, 17 and 18 repeat the previous nonzero length 3-6 times, or a
        /// zero length 3-10 or 11-138 times.
        /// </summary>
        private static int Repeat3To6 = 16;

        private static int Repeat3To10 = 17;

        private static int Repeat11To138 = 18;

        private static int EndOfBlock = 256;

        /// <summary>
        /// Transmission order of the code-length symbols' lengths; only a prefix of this order is
        /// sent.
        /// </summary>
        private static int[] BitLengthOrder = new int[]{16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15};

        private static byte[] BitReverseNibble;

        /// <summary>
        /// Holds frequencies, lengths and codes for one alphabet. For each block, frequencies
        /// accumulate, BuildTree sets CodeLengths and LengthCounts, and GenerateCodes or
        /// AssignCodes sets Codes before WriteSymbol is used. Reset then clears everything.
        /// </summary>
        public class HuffmanTree {
            public HuffmanTree(DeflateWriter owner, int elementCount, int minimumCodes, int maxBits) {
                this.owner = owner;
                this.MinimumCodeCount = minimumCodes;
                this.MaxBits = maxBits;
                this.Frequencies = new short[elementCount];
                // LengthCounts[n] counts the symbols whose code length is n + 1.
                this.LengthCounts = new int[maxBits];
            }

            public void Reset() {
                for (int i = 0; i < this.Frequencies.Length; i++) {
                    this.Frequencies[i] = 0;
                }
                this.Codes = null;
                this.CodeLengths = null;
            }

            /// <summary>
            /// Masking keeps a negative short code from sign-extending into the upper bits.
            /// </summary>
            public void WriteSymbol(int code) {
                this.owner.Output.n24EC(this.Codes[code] & 65535, this.CodeLengths[code]);
            }

            /// <summary>
            /// Throws if any frequency is nonzero.
            /// </summary>
            public void EnsureEmpty() {
                bool empty = true;
                for (int i = 0; i < this.Frequencies.Length; i++) {
                    if (this.Frequencies[i] != 0) {
                        empty = false;
                    }
                }
                if (!empty) {
                    throw new Exception();
                }
            }

            public void AssignCodes(short[] codes, byte[] lengths) {
                this.Codes = codes;
                this.CodeLengths = lengths;
            }

            /// <summary>
            /// Assigns canonical codes from CodeLengths and LengthCounts: nextCode[n] is the first
            /// code of length n + 1, kept left-aligned in 16 bits. With two symbols of length 1,
            /// nextCode[0] is 0, so the first symbol gets ReverseBits(0) = 0 and the second gets
            /// ReverseBits(0x8000) = 1.
            /// </summary>
            public void GenerateCodes() {
                int[] nextCode = new int[this.MaxBits];
                int code = 0;
                this.Codes = new short[this.Frequencies.Length];
                for (int bits = 0; bits < this.MaxBits; bits++) {
                    nextCode[bits] = code;
                    // Each code of length bits + 1 takes up 1 << (15 - bits) of the left-aligned
                    // space.
                    code += this.LengthCounts[bits] << 15 - bits;
                }
                // Only the first ActiveCodeCount symbols are visited, in symbol order, so codes of
                // equal length rise with symbol value.
                for (int i = 0; i < this.ActiveCodeCount; i++) {
                    int length = this.CodeLengths[i];
                    if (length > 0) {
                        this.Codes[i] = DeflateWriter.ReverseBits(nextCode[length - 1]);
                        nextCode[length - 1] += 1 << 16 - length;
                    }
                }
            }

            /// <summary>
            /// Turns the finished tree into code lengths. children holds two ints per node: a leaf
            /// is [symbol, -1] and an internal node is [child, child]. Leaves come first, the root
            /// is the last node, and a parent always has a higher index than its children, so one
            /// descending pass sees each parent before its children.
            /// </summary>
            private void BuildLengths(int[] children) {
                this.CodeLengths = new byte[this.Frequencies.Length];
                int nodeCount = children.Length / 2;
                // A full binary tree with n leaves has 2n - 1 nodes, so 5 nodes mean 3 leaves.
                int leafCount = (nodeCount + 1) / 2;
                int overflow = 0;
                for (int i = 0; i < this.MaxBits; i++) {
                    this.LengthCounts[i] = 0;
                }
                int[] lengths = new int[nodeCount];
                lengths[nodeCount - 1] = 0;
                for (int i = nodeCount - 1; i >= 0; i--) {
                    if (children[2 * i + 1] != -1) {
                        int bitLength = lengths[i] + 1;
                        // Depths beyond MaxBits are clamped and counted so the length counts can
                        // be rebalanced afterwards.
                        if (bitLength > this.MaxBits) {
                            bitLength = this.MaxBits;
                            overflow++;
                        }
                        lengths[children[2 * i]] = (lengths[children[2 * i + 1]] = bitLength);
                    } else {
                        int bitLength = lengths[i];
                        this.LengthCounts[bitLength - 1]++;
                        this.CodeLengths[children[2 * i]] = (byte)lengths[i];
                    }
                }
                // Rebalances after clamping: each step moves one code from a shorter length to the
                // next longer one and lowers overflow by 1 << (MaxBits - 1 - new length). Any
                // remainder is shifted from MaxBits - 1 to MaxBits.
                if (overflow != 0) {
                    int incrementLength = this.MaxBits - 1;
                    for (;;) {
                        if (this.LengthCounts[--incrementLength] != 0) {
                            do {
                                this.LengthCounts[incrementLength]--;
                                this.LengthCounts[++incrementLength]++;
                                overflow -= 1 << this.MaxBits - 1 - incrementLength;
                            } while (overflow > 0 && incrementLength < this.MaxBits - 1);
                            if (overflow <= 0) {
                                break;
                            }
                        }
                    }
                    this.LengthCounts[this.MaxBits - 1] += overflow;
                    this.LengthCounts[this.MaxBits - 2] -= overflow;
                    // Reassigns the adjusted lengths by scanning the child references of internal
                    // nodes in creation order. That order starts with the lightest nodes, and each
                    // leaf found gets the longest length whose count is not yet used up.
                    int nodeIndex = 2 * leafCount;
                    for (int bits = this.MaxBits; bits != 0; bits--) {
                        int remaining = this.LengthCounts[bits - 1];
                        while (remaining > 0) {
                            int childIndex = 2 * children[nodeIndex++];
                            if (children[childIndex + 1] == -1) {
                                this.CodeLengths[children[childIndex]] = (byte)bits;
                                remaining--;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Builds a Huffman tree from Frequencies and stores the lengths through BuildLengths.
            /// Symbols with a nonzero frequency go into a min-heap ordered by frequency, and
            /// maxCode ends as the highest such symbol.
            /// </summary>
            public void BuildTree() {
                int count = this.Frequencies.Length;
                int[] heap = new int[count];
                int heapLength = 0;
                int maxCode = 0;
                for (int i = 0; i < count; i++) {
                    int frequency = this.Frequencies[i];
                    if (frequency != 0) {
                        int position;
                        int parent;
                        for (position = heapLength++; position > 0 && this.Frequencies[heap[parent = (position - 1) / 2]] > frequency; position = parent) {
                            heap[position] = heap[parent];
                        }
                        heap[position] = i;
                        maxCode = i;
                    }
                }
                // A tree needs at least two leaves. Padding adds symbol 0 when maxCode is 2 or
                // more, and otherwise the symbol just above maxCode; padded leaves have frequency
                // 0.
                while (heapLength < 2) {
                    int slot;
                    int node = ((maxCode >= 2) ? 0 : (++maxCode));
                    heapLength = (slot = heapLength) + 1;
                    heap[slot] = node;
                }
                // At least MinimumCodeCount lengths are always sent, even when the higher symbols
                // are unused.
                this.ActiveCodeCount = Math.Max(maxCode + 1, this.MinimumCodeCount);
                int leafCount = heapLength;
                int[] children = new int[4 * heapLength - 2];
                int[] values = new int[2 * heapLength - 1];
                int nodeCount = leafCount;
                for (int i = 0; i < heapLength; i++) {
                    int leaf = heap[i];
                    children[2 * i] = leaf;
                    children[2 * i + 1] = -1;
                    // A node weight keeps the frequency above the low 8 bits and the subtree depth
                    // in them, so at equal frequencies the shallower subtree sorts first. Leaves
                    // start at depth 0.
                    values[i] = this.Frequencies[leaf] << 8;
                    // From here on the heap holds node indices, not symbols.
                    heap[i] = i;
                }
                // Each pass removes the two lightest nodes and replaces them with a new parent,
                // until only the root is left.
                do {
                    int first = heap[0];
                    // The last heap entry fills the vacated top: the hole is pushed down along the
                    // smaller children, then the entry sifts back up.
                    int last = heap[heapLength = heapLength - 1];
                    int parentPosition = 0;
                    int path = 1;
                    while (path < heapLength) {
                        if (path + 1 < heapLength && values[heap[path]] > values[heap[path + 1]]) {
                            path++;
                        }
                        heap[parentPosition] = heap[path];
                        parentPosition = path;
                        path = parentPosition * 2 + 1;
                    }
                    int lastValue = values[last];
                    while ((path = parentPosition) > 0 && values[heap[parentPosition = (path - 1) / 2]] > lastValue) {
                        heap[path] = heap[parentPosition];
                    }
                    heap[path] = last;
                    int second = heap[0];
                    last = nodeCount++;
                    children[2 * last] = first;
                    children[2 * last + 1] = second;
                    // The combined weight is the summed frequency with depth max + 1: leaves of
                    // frequency 3 and 5 give 0x300 + 0x500 - 0 + 1 = 0x801.
                    int minimumDepth = Math.Min(values[first] & 255, values[second] & 255);
                    values[last] = (lastValue = values[first] + values[second] - minimumDepth + 1);
                    // The new parent replaces the second node at the heap top and is sifted into
                    // place the same way.
                    parentPosition = 0;
                    path = 1;
                    while (path < heapLength) {
                        if (path + 1 < heapLength && values[heap[path]] > values[heap[path + 1]]) {
                            path++;
                        }
                        heap[parentPosition] = heap[path];
                        parentPosition = path;
                        path = parentPosition * 2 + 1;
                    }
                    while ((path = parentPosition) > 0 && values[heap[parentPosition = (path - 1) / 2]] > lastValue) {
                        heap[path] = heap[parentPosition];
                    }
                    heap[path] = last;
                } while (heapLength > 1);
                // The root must be the last node created; any other result throws.
                if (heap[0] != children.Length / 2 - 1) {
                    throw new Exception("Weird!");
                }
                this.BuildLengths(children);
            }

            /// <summary>
            /// Bits needed for the buffered symbols under the current CodeLengths; BuildTree must
            /// have run first.
            /// </summary>
            public int ComputeBitCost() {
                int length = 0;
                for (int i = 0; i < this.Frequencies.Length; i++) {
                    length += this.Frequencies[i] * this.CodeLengths[i];
                }
                return length;
            }

            /// <summary>
            /// Counts into lengthTree's frequencies exactly the code-length symbols that
            /// WriteCodeLengths will emit, so both methods must keep the same run rules. A nonzero
            /// length that differs from the previous one is sent once before its repeats are
            /// counted. Nonzero repeats group up to 6 and zero runs up to 138, and runs under 3 are
            /// sent one by one.
            /// </summary>
            public void CountCodeLengthRuns(HuffmanTree lengthTree) {
                int currentLength = -1;
                int index = 0;
                while (index < this.ActiveCodeCount) {
                    int count = 1;
                    int nextLength = this.CodeLengths[index];
                    int maxCount;
                    int minCount;
                    if (nextLength == 0) {
                        maxCount = 138;
                        minCount = 3;
                    } else {
                        maxCount = 6;
                        minCount = 3;
                        // A new nonzero length is counted once here and its run count restarts at
                        // 0; zero runs keep a count of 1 because no lead symbol is sent.
                        if (currentLength != nextLength) {
                            lengthTree.Frequencies[nextLength]++;
                            count = 0;
                        }
                    }
                    currentLength = nextLength;
                    index++;
                    while (index < this.ActiveCodeCount && currentLength == this.CodeLengths[index]) {
                        index++;
                        if (++count >= maxCount) {
                            break;
                        }
                    }
                    // Runs of 1 or 2 add their length's own count directly.
                    if (count < minCount) {
                        lengthTree.Frequencies[currentLength] += (short)count;
                    } else if (currentLength != 0) {
                        lengthTree.Frequencies[DeflateWriter.Repeat3To6]++;
                    } else if (count <= 10) {
                        lengthTree.Frequencies[DeflateWriter.Repeat3To10]++;
                    } else {
                        lengthTree.Frequencies[DeflateWriter.Repeat11To138]++;
                    }
                }
            }

            /// <summary>
            /// Writes this tree's first ActiveCodeCount lengths using lengthTree's codes. Five
            /// lengths of 5 come out as 5 followed by symbol 16 with 4 - 3 = 1 in 2 bits; twelve
            /// zeros come out as symbol 18 with 12 - 11 = 1 in 7 bits.
            /// </summary>
            public void WriteCodeLengths(HuffmanTree lengthTree) {
                int currentLength = -1;
                int index = 0;
                while (index < this.ActiveCodeCount) {
                    int count = 1;
                    int nextLength = this.CodeLengths[index];
                    int maxCount;
                    int minCount;
                    if (nextLength == 0) {
                        maxCount = 138;
                        minCount = 3;
                    } else {
                        maxCount = 6;
                        minCount = 3;
                        if (currentLength != nextLength) {
                            lengthTree.WriteSymbol(nextLength);
                            count = 0;
                        }
                    }
                    currentLength = nextLength;
                    index++;
                    while (index < this.ActiveCodeCount && currentLength == this.CodeLengths[index]) {
                        index++;
                        if (++count >= maxCount) {
                            break;
                        }
                    }
                    if (count < minCount) {
                        while (count-- > 0) {
                            lengthTree.WriteSymbol(currentLength);
                        }
                    } else if (currentLength != 0) {
                        lengthTree.WriteSymbol(DeflateWriter.Repeat3To6);
                        // The extra bits hold the repeat count minus the symbol's minimum: 2 bits
                        // for 16, 3 for 17 and 7 for 18.
                        this.owner.Output.n24EC(count - 3, 2);
                    } else if (count <= 10) {
                        lengthTree.WriteSymbol(DeflateWriter.Repeat3To10);
                        this.owner.Output.n24EC(count - 3, 3);
                    } else {
                        lengthTree.WriteSymbol(DeflateWriter.Repeat11To138);
                        this.owner.Output.n24EC(count - 11, 7);
                    }
                }
            }

            public short[] Frequencies;

            public short[] Codes;

            public byte[] CodeLengths;

            public int[] LengthCounts;

            public int MinimumCodeCount;

            public int ActiveCodeCount;

            public int MaxBits;

            private DeflateWriter owner;
        }
    }
}
