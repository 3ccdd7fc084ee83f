/*
 * Serializes CFF structures: the header, INDEX structures, and DICT data whose operands use the
 * number forms that CffReader decodes. Some offsets are known only after later data is placed:
 * charset, encoding, charstrings, private dict and subrs. These are first written as fixed
 * five-byte zero placeholders, and WriteDict records their positions in offsetLocations. Once the
 * referenced data is written, WriteOffset and PatchPrivateOffsets seek back into dest, fill the
 * placeholders and restore the position, so dest must be seekable and WriteDict must run before
 * the patch calls.
 */
namespace Dalronia.Fonts {
    using Dalronia.Fonts;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    internal class CffWriter
    {
        private Stream dest;
        /// <summary>
        /// Operators whose DICT values are stream offsets; these are filled in later rather than
        /// copied from the source dictionary.
        /// </summary>
        private static ArrayList backOpers;
        /// <summary>
        /// Maps an operator to the stream position of its first placeholder's four value bytes,
        /// just after the 0x1D prefix.
        /// </summary>
        private Hashtable offsetLocations = new Hashtable();

        static CffWriter()
        {
            backOpers = new ArrayList();
            backOpers.Add(CffTables.CffOperator.Charset);
            backOpers.Add(CffTables.CffOperator.Encoding);
            backOpers.Add(CffTables.CffOperator.CharStrings);
            backOpers.Add(CffTables.CffOperator.Private);
            backOpers.Add(CffTables.CffOperator.Subrs);
        }

        public CffWriter(Stream stream)
        {
            this.dest = stream;
        }

        /// <summary>
        /// Writes the low size bytes of value big-endian and drops any higher bytes: size 2 with
        /// value 258 gives 0x01 0x02.
        /// </summary>
        private void WriteOffsetBytes(int size, long value)
        {
            byte[] buffer = new byte[size];
            for (int i = 0; i < size; i++)
            {
                buffer[i] = (byte) (value % 0x100L);
                value /= 0x100L;
            }
            for (int j = size - 1; j >= 0; j--)
            {
                this.dest.WriteByte(buffer[j]);
            }
        }

        /// <summary>
        /// Reverses CffReader.ReadOperator: the key's high byte is written first, and only an
        /// escape (12) is followed by the low byte. So 3102 writes 12, 30, and 4352 writes 17.
        /// </summary>
        private void WriteOperator(CffTables.CffOperator oper)
        {
            int num = (int) oper;
            byte firstByte = (byte) (num / 0x100);
            if (firstByte != 12)
            {
                this.dest.WriteByte(firstByte);
            }
            else
            {
                this.dest.WriteByte(12);
                this.dest.WriteByte((byte) (num % 0x100));
            }
        }

        private void WriteNumber(double value)
        {
            // Integral values use the shortest integer form; any other value falls to the
            // real-number form.
            if (System.Math.Round(value) == value)
            {
                if ((value >= -107.0) && (value <= 107.0))
                {
                    // Example: 0 writes 139.
                    this.dest.WriteByte((byte) (value + 139.0));
                }
                else if ((value >= 108.0) && (value <= 1131.0))
                {
                    // Example: 500 gives 392/256 + 247 = 248.53, cut to 248, then 392 mod 256 =
                    // 136; the reader turns 248, 136 back into 256 + 136 + 108 = 500.
                    this.dest.WriteByte((byte) (((value - 108.0) / 256.0) + 247.0));
                    this.dest.WriteByte((byte) ((value - 108.0) % 256.0));
                }
                else if ((value <= -108.0) && (value >= -1131.0))
                {
                    // Mirror of the positive case: -500 writes 252, 136.
                    this.dest.WriteByte((byte) (((-value - 108.0) / 256.0) + 251.0));
                    this.dest.WriteByte((byte) ((-value - 108.0) % 256.0));
                }
                else if ((value >= -32768.0) && (value <= 32767.0))
                {
                    // Values in the 16-bit range use prefix 28 with two bytes; larger ones use
                    // prefix 29 with four bytes.
                    this.dest.WriteByte(0x1c);
                    BigEndianWriter.WriteInt16(this.dest, (int) value);
                }
                else
                {
                    this.dest.WriteByte(0x1d);
                    BigEndianWriter.WriteInt32(this.dest, (int) value);
                }
            }
            else
            {
                // Real form: the value's text, with '.' forced as the decimal separator, becomes
                // nibbles. Each character gives one nibble, except that 'E' and its sign share one
                // nibble (11 for E+, 12 for E-).
                this.dest.WriteByte(30);
                System.Globalization.NumberFormatInfo iNvariantInfo = new System.Globalization.NumberFormatInfo();
                iNvariantInfo.NumberDecimalSeparator = ".";
                string str = value.ToString(iNvariantInfo);
                int length = str.Length;
                // Each character yields at most one nibble and the sign after 'E' yields none, so
                // length + 5 leaves room for the two terminator nibbles.
                byte[] buffer = new byte[length + 5];
                int num = 0;
                for (int i = 0; i < length; i++)
                {
                    switch (str[i])
                    {
                        case '.':
                            buffer[num] = 10;
                            num++;
                            break;

                        case '-':
                            buffer[num] = 14;
                            num++;
                            break;

                        case 'E':
                            // Skips the sign character after 'E', so 1.5E-05 becomes 1, point, 5,
                            // 12, 0, 5.
                            i++;
                            if (str[i] == '+')
                            {
                                buffer[num] = 11;
                            }
                            else
                            {
                                buffer[num] = 12;
                            }
                            num++;
                            break;

                        default:
                            buffer[num] = (byte) (str[i] - '0');
                            num++;
                            break;
                    }
                }
                // The terminator must fill a whole byte: with an even nibble count it takes a full
                // byte (FF), and with an odd count it pads the last byte (xF).
                if ((num % 2) == 0)
                {
                    buffer[num] = 15;
                    buffer[num + 1] = 15;
                    num += 2;
                }
                else
                {
                    buffer[num] = 15;
                    num++;
                }
                // Packs nibble pairs high nibble first: 2.5 gives nibbles 2, 10, 5, 15, written as
                // 0x2A 0x5F.
                byte[] array = new byte[num / 2];
                for (int j = 0; j < num; j += 2)
                {
                    array[j / 2] = (byte) ((buffer[j] << 4) | buffer[j + 1]);
                }
                this.dest.Write(array, 0, array.Length);
            }
        }

        /// <summary>
        /// CFF header: major version 1, minor version 0, header size 4, absolute offset size 2.
        /// </summary>
        public void WriteHeader()
        {
            byte[] buffer = new byte[] { 1, 0, 4, 2 };
            this.dest.Write(buffer, 0, 4);
        }

        /// <summary>
        /// Writes the count, the offset size, count+1 offsets starting at 1, then every stream's
        /// bytes in order; an empty list writes only the two count bytes.
        /// </summary>
        public void WriteIndex(StreamList streams)
        {
            uint count = (uint) streams.Count;
            BigEndianWriter.WriteUInt16(this.dest, count);
            if (count != 0)
            {
                long[] numArray = new long[count + 1];
                numArray[0] = 1L;
                for (int i = 1; i < (int) (count + 1); i++)
                {
                    // Offsets are running sums of the lengths: lengths 3 and 2 give offsets 1, 4,
                    // 6.
                    numArray[i] = numArray[i - 1] + streams[i - 1].Length;
                }
                // The offset size depends on the last offset: below 256 uses 1 byte, below 65536
                // uses 2, and anything larger uses 4.
                byte indexOffSize = (byte) ((numArray[(int) count] < 0x100) ? 1 : ((numArray[(int) count] < 0x10000L) ? 2 : 4));
                this.dest.WriteByte(indexOffSize);
                for (int j = 0; j < (count + 1); j++)
                {
                    this.WriteOffsetBytes(indexOffSize, numArray[j]);
                }
                for (int k = 0; k < count; k++)
                {
                    byte[] buffer = new byte[streams[k].Length];
                    // Each stream is rewound and read with a single Read call into a buffer of its
                    // full length.
                    streams[k].Seek(0L, SeekOrigin.Begin);
                    streams[k].Read(buffer, 0, buffer.Length);
                    this.dest.Write(buffer, 0, buffer.Length);
                }
            }
        }

        /// <summary>
        /// Writes each entry as operands then operator, in the order the dictionary enumerates
        /// them.
        /// </summary>
        public void WriteDict(NumericTableMap dict)
        {
            foreach (KeyValuePair<CffTables.CffOperator, List<double>> pair in dict)
            {
                // Offset operators get a 29-prefixed zero. Its fixed five-byte width keeps the
                // dict length unchanged when the real value is patched in, and the operands stored
                // for these operators are not written.
                if (CffWriter.backOpers.Contains(pair.Key))
                {
                    this.dest.WriteByte(0x1d);
                    this.offsetLocations[pair.Key] = (int) this.dest.Position;
                    BigEndianWriter.WriteInt32(this.dest, 0);
                    // Private carries two values, size then offset, so it gets a second
                    // placeholder right after the first.
                    if (pair.Key == CffTables.CffOperator.Private)
                    {
                        this.dest.WriteByte(0x1d);
                        BigEndianWriter.WriteInt32(this.dest, 0);
                    }
                }
                else
                {
                    foreach (double num in pair.Value)
                    {
                        double d = num;
                        this.WriteNumber(d);
                    }
                }
                this.WriteOperator(pair.Key);
            }
        }

        /// <summary>
        /// Does nothing for an operator that WriteDict did not record; otherwise it overwrites the
        /// four placeholder bytes and returns to the saved position.
        /// </summary>
        public void WriteOffset(CffTables.CffOperator oper, int offset)
        {
            if (this.offsetLocations[oper] != null)
            {
                int position = (int) this.offsetLocations[oper];
                long savedPosition = this.dest.Position;
                this.dest.Seek((long) position, SeekOrigin.Begin);
                BigEndianWriter.WriteInt32(this.dest, offset);
                this.dest.Seek(savedPosition, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Fills both Private placeholders from the recorded start: the size goes in the first four
        /// bytes, then the 29 prefix is rewritten, then the offset goes in the second four bytes.
        /// </summary>
        public void PatchPrivateOffsets(int size, int offset)
        {
            if (this.offsetLocations[CffTables.CffOperator.Private] != null)
            {
                int position = (int) this.offsetLocations[CffTables.CffOperator.Private];
                long savedPosition = this.dest.Position;
                this.dest.Seek((long) position, SeekOrigin.Begin);
                BigEndianWriter.WriteInt32(this.dest, size);
                this.dest.WriteByte(0x1d);
                BigEndianWriter.WriteInt32(this.dest, offset);
                this.dest.Seek(savedPosition, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Builds a new table with every recorded position moved by delta, so 20 becomes 120 for a
        /// delta of 100.
        /// </summary>
        public void ShiftOffsets(int delta)
        {
            Hashtable hashtable = new Hashtable();
            foreach (DictionaryEntry entry in this.offsetLocations)
            {
                hashtable[entry.Key] = ((int) entry.Value) + delta;
            }
            this.offsetLocations = hashtable;
        }

        /// <summary>
        /// Returns the live table, so changes made through it affect later patching.
        /// </summary>
        public Hashtable Offsets
        {
            get
            {
                return this.offsetLocations;
            }
            set
            {
                this.offsetLocations = value;
            }
        }
    }
}
