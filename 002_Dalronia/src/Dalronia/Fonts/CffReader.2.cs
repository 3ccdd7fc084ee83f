/*
 * Parses the binary structures of a CFF font program: DICT data, where operand numbers come before
 * the operator they belong to, and INDEX structures, which list a run of byte blocks by offset.
 * Both public readers store their stream in the shared static src and then call the private
 * helpers, which all read from src at its current position. The helpers therefore work on the
 * stream of the latest ReadDict or ReadIndex call. ReadDict needs a seekable stream because
 * IsOperator peeks one byte and steps back. ReadIndex leaves the stream just past the INDEX so the
 * next structure can be read.
 */
namespace Dalronia.Fonts {
    using Dalronia.IO;
    using Dalronia.Fonts;
    using System;
    using System.Collections.Generic;
    using System.IO;

    internal static class CffReader
    {
        private static Stream src;

        /// <summary>
        /// Returns the operator as a key. Its high byte is the first byte read, and its low byte is
        /// the second byte of a two-byte (escape 12) operator or zero otherwise: byte 17 gives
        /// 4352, and bytes 12 then 30 give 3102.
        /// </summary>
        private static int ReadOperator()
        {
            int num = src.ReadByte();
            if (num == 12)
            {
                return ((num * 0x100) + src.ReadByte());
            }
            return (num * 0x100);
        }

        private static double ReadOperand()
        {
            byte num = (byte) src.ReadByte();
            // A single byte from 32 to 246 stands for its value minus 139, so 0x8B is 0 and 0x20
            // is -107.
            if ((num >= 0x20) && (num <= 0xf6))
            {
                return (double) (num - 0x8b);
            }
            // Two-byte positive form: bytes 0xF7 0x00 give 108, and 0xFA 0xFF give 768 + 255 + 108
            // = 1131.
            if ((num >= 0xf7) && (num <= 250))
            {
                return (double) ((((num - 0xf7) * 0x100) + src.ReadByte()) + 0x6c);
            }
            // Negative mirror of the two-byte form: 0xFB 0x00 gives -108.
            if ((num >= 0xfb) && (num <= 0xfe))
            {
                return (double) (((-(num - 0xfb) * 0x100) - src.ReadByte()) - 0x6c);
            }
            // Prefix 28 takes a signed big-endian 16-bit value; the short cast restores the sign,
            // so 0xFF 0xFF gives -1.
            if (num == 0x1c)
            {
                return (double) (short) ((src.ReadByte() << 8) | src.ReadByte());
            }
            // Prefix 29 takes a big-endian 32-bit value.
            if (num == 0x1d)
            {
                return (double) ((((src.ReadByte() << 0x18) | (src.ReadByte() << 0x10)) | (src.ReadByte() << 8)) | src.ReadByte());
            }
            // Any other lead byte is rejected.
            if (num != 30)
            {
                throw new Exception("Unknown CFF operand");
            }
            // Prefix 30 starts a real number packed two nibbles per byte, high nibble first: 0-9
            // are digits, 10 a decimal point, 11 an exponent, 12 a negative exponent, 14 a minus
            // sign and 15 the end. Digits go to whichever part is active, and reading stops after
            // the byte that holds nibble 15.
            bool flag = false;
            byte[] buffer = new byte[2];
            int sign = 1;
            bool inFraction = false;
            bool inExponent = false;
            bool inNegativeExponent = false;
            double d = 0.0;
            double fraction = 0.0;
            double exponent = 0.0;
            double negativeExponent = 0.0;
            double fractionDigits = 0.0;
            while (!flag)
            {
                num = (byte) src.ReadByte();
                buffer[1] = (byte) (num & 15);
                buffer[0] = (byte) ((num & 240) / 0x10);
                for (int i = 0; i < 2; i++)
                {
                    if ((buffer[i] >= 0) && (buffer[i] <= 9))
                    {
                        if (inExponent)
                        {
                            exponent *= 10.0;
                            exponent += (double) buffer[i];
                        }
                        else if (inNegativeExponent)
                        {
                            negativeExponent *= 10.0;
                            negativeExponent += (double) buffer[i];
                        }
                        else if (inFraction)
                        {
                            fraction *= 10.0;
                            fraction += (double) buffer[i];
                            fractionDigits += 1.0;
                        }
                        else
                        {
                            d *= 10.0;
                            d += (double) buffer[i];
                        }
                        continue;
                    }
                    switch (buffer[i])
                    {
                        case 10:
                            inFraction = true;
                            continue;

                        case 11:
                            inExponent = true;
                            continue;

                        case 12:
                            inNegativeExponent = true;
                            continue;

                        case 14:
                            sign = -1;
                            continue;

                        case 15:
                            flag = true;
                            continue;
                    }
                }
            }
            // Combines the parts as sign × (integer + fraction / 10^digits) × 10^(exponent −
            // negative exponent); bytes 0x1A 0x2C 0x3F give 1, point, 2, E-, 3, end, so 1.2 ×
            // 10^-3 = 0.0012.
            return (sign * ((d + (fraction / System.Math.Pow(10.0, fractionDigits))) * System.Math.Pow(10.0, exponent - negativeExponent)));
        }

        /// <summary>
        /// Reads from the current position to the end of the stream and collects operands until an
        /// operator byte arrives. That list is then stored under the operator, and a fresh list is
        /// started. Operands left at the end with no operator after them are dropped.
        /// </summary>
        public static NumericTableMap ReadDict(Stream stream)
        {
            CffReader.src = stream;
            NumericTableMap dict = new NumericTableMap();
            int position = (int) CffReader.src.Position;
            int length = (int) (CffReader.src.Length - position);
            List<double> operandStack = new List<double>();
            while ((length + position) > CffReader.src.Position)
            {
                if (CffReader.IsOperator())
                {
                    dict[(CffTables.CffOperator) CffReader.ReadOperator()] = operandStack;
                    operandStack = new List<double>();
                }
                else
                {
                    operandStack.Add(CffReader.ReadOperand());
                }
            }
            return dict;
        }

        /// <summary>
        /// Reads an INDEX: a big-endian count, an offset size, count+1 offsets, then the data. Each
        /// entry is returned as a SubStream over src at that entry's start and length. An empty
        /// INDEX is just the two count bytes.
        /// </summary>
        public static StreamList ReadIndex(Stream stream)
        {
            CffReader.src = stream;
            StreamList streams = new StreamList();
            int position = (int) CffReader.src.Position;
            int count = (int) BigEndianReader.ReadUInt16(CffReader.src);
            if (count == 0)
            {
                return streams;
            }
            // Offset sizes 0 to 4 pass this check; size 0 makes every offset 0.
            int offSize = CffReader.src.ReadByte();
            if ((offSize < 0) || (offSize > 4))
            {
                throw new Exception("Unknown CFF offsets format");
            }
            long[] numArray = new long[count + 1];
            for (int i = 0; i < (count + 1); i++)
            {
                numArray[i] = CffReader.ReadOffset(offSize);
            }
            for (int j = 0; j < count; j++)
            {
                // Offsets count from the byte before the data, so offset 1 is the first data byte,
                // and adding them to position + 2 + (count+1)*offSize covers the offSize byte.
                // Example: count 2, offSize 1 and offsets 1, 4, 6 give entries at position+6 (3
                // bytes) and position+9 (2 bytes).
                streams.Add(Dalronia.IO.SubStream.Create(CffReader.src, (int) ((position + 2) + ((count + 1) * offSize)) + ((int) numArray[j]), (int) (numArray[j + 1] - numArray[j])));
            }
            // The last offset marks the end of the data, position+11 in the example; if that lies
            // past the stream, the position is set to the stream's length instead.
            long endPosition = (position + numArray[count]) + 2L + ((count + 1) * offSize);
            if (endPosition < CffReader.src.Length)
            {
                CffReader.src.Seek(endPosition, SeekOrigin.Begin);
            }
            else
            {
                CffReader.src.Position = CffReader.src.Length;
            }
            return streams;
        }

        /// <summary>
        /// Peeks at the next byte without consuming it; bytes below 28 are operators, and 28 and up
        /// start operands.
        /// </summary>
        private static bool IsOperator()
        {
            byte num = (byte) src.ReadByte();
            src.Seek(-1L, SeekOrigin.Current);
            return (num < 0x1c);
        }

        /// <summary>
        /// Reads size bytes as an unsigned big-endian number: 0x01 0x02 gives 258.
        /// </summary>
        private static long ReadOffset(int size)
        {
            long num = 0L;
            for (int i = 0; i < size; i++)
            {
                num = (CffReader.src.ReadByte() + (0x100L * num));
            }
            return num;
        }
    }
}
