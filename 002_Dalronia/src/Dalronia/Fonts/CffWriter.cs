/*
 * Writes CFF structures to a seekable stream: the header, INDEX blocks and a top DICT, with a
 * two-step scheme for offsets not yet known. WriteTopDict writes a zero 32-bit placeholder for
 * each offset operator and records where its value sits; once the target data is written,
 * PatchOffset or PatchPrivateDict seeks back, overwrites it and returns to the current position.
 * ShiftOffsets and the OffsetTable property adjust or replace those recorded positions, which must
 * match where the placeholders really are when patching.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Dalronia.IO;
using System.Collections;

namespace Dalronia.Fonts
{
    class CffWriter
    {
        /// <summary>
        /// Maps each offset operator written by WriteTopDict to the stream position of its
        /// placeholder value, just after the 29 prefix byte.
        /// </summary>
        private Hashtable offsetTable = new Hashtable();
        private Stream data;

        /// <summary>
        /// Operators whose operands are written as patchable placeholders; Private also gets a
        /// second placeholder.
        /// </summary>
        private static ArrayList offsetOperators;

        static CffWriter()
        {
            offsetOperators = new ArrayList();
            offsetOperators.Add(CffOperators.DictOperator.Charset);
            offsetOperators.Add(CffOperators.DictOperator.Encoding);
            offsetOperators.Add(CffOperators.DictOperator.CharStrings);
            offsetOperators.Add(CffOperators.DictOperator.Private);
            offsetOperators.Add(CffOperators.DictOperator.FDArray);
        }

        public CffWriter(Stream data)
        {
            this.data = data;
        }

        void WriteOffset(int size, long value)
        {
            // Low bytes are collected first and written in reverse to give big-endian order; e.g.
            // size 2 and 258 write 01 02, and higher bytes that don't fit are dropped.
            byte[] bytes = new byte[size];
            for (int i = 0; i < size; i++)
            {
                bytes[i] = (byte)(value % 256);
                value /= 256;
            }
            for (int i = size - 1; i >= 0; i--)
                data.WriteByte(bytes[i]);
        }

        void WriteOperator(CffOperators.DictOperator op)
        {
            // Inverse of the reader's encoding: the key is the high byte of the enum value, and
            // only escape key 12 is followed by the low byte; e.g. 3079 writes 12 7 and 4352
            // writes 17.
            int num = (int)op;
            byte first = (byte)(num / 256);

            if (first != 12)
                data.WriteByte(first);
            else
            {
                data.WriteByte(12);
                data.WriteByte((byte)(num % 256));
            }
        }

        void WriteOperand(double value)
        {
            // Whole numbers take the shortest integer form; e.g. 100 writes 239, 1000 writes 250
            // 124, -1000 writes 254 124 and 5000 writes 28 then two bytes.
            if (Math.Round(value) == value)
            {
                if (value >= -107 && value <= 107)
                {
                    data.WriteByte((byte)(value + 139));
                }
                else if (value >= 108 && value <= 1131)
                {
                    data.WriteByte((byte)((value - 108) / 256.0 + 247));
                    data.WriteByte((byte)((value - 108) % 256.0));
                }
                else if (value <= -108 && value >= -1131)
                {
                    data.WriteByte((byte)((-value - 108) / 256.0 + 251));
                    data.WriteByte((byte)((-value - 108) % 256.0));
                }
                else if (value >= -32768 && value <= 32767)
                {
                    data.WriteByte(28);
                    FontWriter.WriteInt16(data, (int)value);
                }
                else
                {
                    data.WriteByte(29);
                    FontWriter.WriteInt32(data, (int)value);
                }
            }
            else
            {
                data.WriteByte(30);

                // A fixed "." separator keeps the text free of culture-specific decimal marks,
                // since each character is mapped to a nibble.
                System.Globalization.NumberFormatInfo parser = new System.Globalization.NumberFormatInfo();
                parser.NumberDecimalSeparator = ".";
                string text = value.ToString(parser);
                int length = text.Length;

                // The extra five slots leave room for the terminator and pad nibble.
                byte[] nibbles = new byte[length + 5];
                int index = 0;

                for (int i = 0; i < length; i++)
                {
                    switch (text[i])
                    {
                        case '.':
                            nibbles[index] = 0xA;
                            index++;
                            break;
                        // The sign after E is consumed here and turned into B for a positive or C
                        // for a negative exponent, so it is not written again as a minus nibble.
                        case 'E':
                            i++;
                            if (text[i] == '+')
                            {
                                nibbles[index] = 0xB;
                            }
                            else
                            {
                                nibbles[index] = 0xC;
                            }
                            index++;
                            break;
                        case '-':
                            nibbles[index] = 0xE;
                            index++;
                            break;
                        default:
                            nibbles[index] = (byte)((byte)text[i] - 48);
                            index++;
                            break;
                    }
                }
                // F must share a byte: with an even count F and a pad 0 start a new byte, with an
                // odd count F fills the last low nibble; e.g. 2.5 gives 2 A 5 F, packed as 2A 5F,
                // and -0.5 gives E0 A5 F0.
                if (index % 2 == 0)
                {
                    //end of double
                    nibbles[index] = 0xF;
                    nibbles[index + 1] = 0x0;
                    index += 2;
                }
                else
                {
                    nibbles[index] = 0xF;
                    index++;
                }
                byte[] packed = new byte[index / 2];
                for (int i = 0; i < index; i += 2)
                {
                    packed[i / 2] = (byte)((nibbles[i] << 4) | nibbles[i + 1]);
                }
                data.Write(packed, 0, packed.Length);
            }
        }

        public void WriteHeader()
        {
            // Major version 1, minor 0, header size 4 and offset size 2.
            byte[] header = new byte[] { 1, 0, 4, 2 };
            data.Write(header, 0, 4);
        }
        public void WriteIndex(DataStreamList streams)
        {
            // Mirrors ReadIndex: a 16-bit count, then only if it is non-zero an offset size, count
            // + 1 offsets counted from 1 and the concatenated data.
            uint count = (uint)streams.Count;
            FontWriter.WriteUInt16(data, count);
            if (count == 0)
                return;
            long[] offsets = new long[count + 1];
            offsets[0] = 1;
            for (int i = 1; i < count + 1; i++)
                offsets[i] = offsets[i - 1] + streams[i - 1].Length;
            byte offsetSize;
            // The smallest size that holds the last offset wins, with 3 bytes never chosen; e.g.
            // streams of 100 and 200 bytes give offsets 1, 101 and 301, so size 2.
            if (offsets[count] < 0x100)
                offsetSize = 1;
            else if (offsets[count] < 0x10000)
                offsetSize = 2;
            else
                offsetSize = 4;
            data.WriteByte(offsetSize);
            for (int i = 0; i < count + 1; i++)
                WriteOffset(offsetSize, offsets[i]);
            for (int i = 0; i < count; i++)
            {
                byte[] buffer = new byte[streams[i].Length];
                // Each source is rewound first so it is copied from its start wherever its
                // position was left.
                streams[i].Seek(0, SeekOrigin.Begin);
                streams[i].Read(buffer, 0, buffer.Length);
                data.Write(buffer, 0, buffer.Length);
            }
        }

        public void WriteTopDict(OperatorDictionary dict)
        {
            // Operators are written in the dictionary's enumeration order, each after its
            // operands.
            foreach (KeyValuePair<CffOperators.DictOperator, List<double>> kvp in dict)
            {
                if (offsetOperators.Contains(kvp.Key))
                {
                    // Stored operands are ignored for offset operators; a 29-prefixed zero always
                    // takes five bytes, so patching can overwrite it in place without moving later
                    // data.
                    data.WriteByte(29);
                    offsetTable[kvp.Key] = (int)data.Position;
                    FontWriter.WriteInt32(data, 0);

                    // Private holds a size and an offset; only the first placeholder's position is
                    // recorded, and PatchPrivateDict relies on the second following it directly.
                    if (kvp.Key == CffOperators.DictOperator.Private)
                    {
                        data.WriteByte(29);
                        FontWriter.WriteInt32(data, 0);
                    }
                }
                else
                {
                    foreach (double operand in kvp.Value)
                        WriteOperand(operand);
                }

                WriteOperator(kvp.Key);
            }
        }

        public void PatchOffset(CffOperators.DictOperator op, int position)
        {
            // Returns silently when op was not written by WriteTopDict; restoring the position
            // afterwards lets patching happen in the middle of other writes.
            if (offsetTable[op] == null) return;
            int pos = (int)offsetTable[op];
            long current = data.Position;
            data.Seek(pos, SeekOrigin.Begin);
            FontWriter.WriteInt32(data, position);
            data.Seek(current, SeekOrigin.Begin);
        }
        public void PatchPrivateDict(int width, int position)
        {
            if (offsetTable[CffOperators.DictOperator.Private] == null) return;
            int pos = (int)offsetTable[CffOperators.DictOperator.Private];
            // Writes the size into the first placeholder, then rewrites the 29 prefix and the
            // offset of the second in one pass.
            long current = data.Position;
            data.Seek(pos, SeekOrigin.Begin);
            FontWriter.WriteInt32(data, width);
            data.WriteByte(29);
            FontWriter.WriteInt32(data, position);
            data.Seek(current, SeekOrigin.Begin);
        }

        public void ShiftOffsets(int size)
        {
            // Adds size to every recorded position; e.g. 10 becomes 110 after a shift of 100.
            Hashtable shifted = new Hashtable();
            foreach (DictionaryEntry de in offsetTable)
                shifted[de.Key] = (int)de.Value + size;
            offsetTable = shifted;
        }
        public Hashtable OffsetTable
        {
            get
            {
                return offsetTable;
            }
            // Replaces the table outright, so later patches seek to the positions it holds.
            set
            {
                offsetTable = value;
            }
        }
    }
}
